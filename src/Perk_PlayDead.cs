/*
 * Active perk that toggles the owner between playing dead and getting back up.
 * CanUseWhilePlayingDead lets it fire while the owner is lying down.
 */
using UnityEngine;

namespace Boomtown
{

    public sealed class Perk_PlayDead : Perk
    {
        public static string Name = "Play Dead";
        public Perk_PlayDead( Character owner ) : base( owner )
        {
            m_active = true;
        }
        public static Perk Create( Character owner )
        {
            return new Perk_PlayDead( owner );
        }
        protected override void Activate_Internal()
        {
            if ( m_owner.IsPlayingDead )
            {
                m_owner.ReturnToLife();
            }
            else
            {
                // Only this branch clears m_used and renames the pipe to "Get Back Up". The next
                // activation, made while playing dead, therefore takes the ReturnToLife branch.
                m_owner.PlayDead();
                m_used = false;
                m_pipe.UpdateName( "Get Back Up" );
            }
        }
        protected override bool CanUseWhilePlayingDead
        {
            get { return true; }
        }
        public override void ShowEffect()
        {
        }
        public override void HideEffect()
        {
        }
    }

} // namespace Boomtown
