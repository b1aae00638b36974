/*
 * Active perk that lets the owner bribe a hostile within three units and in line of sight. The
 * player primes it and picks a character, and the effect calls Bribe on that character's AI and
 * removes its mark.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Boomtown
{
    public sealed class Perk_Bribery : Perk
    {
        public static string Name = "Bribery";

        private const float MAX_DISTANCE = 3f;

        /// <summary>
        /// This is MAX_DISTANCE squared: the range finder draws 3 while FindTargets compares
        /// against 9, so change both together.
        /// </summary>
        private const float MAX_SQR_DISTANCE = 9f;

        public Perk_Bribery(Character owner) : base(owner)
        {
            m_active = true;
            m_targetMode = Perk.TargetMode.Character;
            m_targetSetSFX = Game.PerkAssets.Sounds.BribeGive;
        }

        public static Perk Create(Character owner)
        {
            return new Perk_Bribery(owner);
        }

        public override string Hint
        {
            get
            {
                return "select a hostile within range to bribe";
            }
        }

        public override string TargetLabel
        {
            get
            {
                return "BRIBE";
            }
        }

        public override void Update()
        {
            // Rebuilt on each Update, so the perk is usable only while at least one valid target
            // exists.
            m_usable = FindTargets().Count > 0;
        }

        protected override void Activate_Internal()
        {
            if (m_target != null)
            {
                m_target.AIController.Bribe();
                Game.PlayerInput.Unmark(m_target);
                m_owner.RangeFinder.FadeOut();
            }
        }

        public override void ShowEffect()
        {
            Color c = Game.PerkAssets.Colors.Bribery;
            // Color is a struct, so this changes a copy and leaves the shared asset color alone.
            c.a = 0.6f;
            m_owner.RangeFinder.Set(MAX_DISTANCE, c);
        }

        public override void HideEffect()
        {
            m_owner.RangeFinder.Disable();
        }

        public override HashSet<Character> FindTargets()
        {
            HashSet<Character> targets = new HashSet<Character>();
            foreach (Character target in Game.CharacterVisibility.WhoAreInLOS(m_owner))
            {
                // Friendly, objective, dead and firing characters are skipped.
                if (target.IsFriendly || target.IsObjective || target.IsDead || target.IsFiring)
                {
                    continue;
                }
                float sqrDistance = (target.GetPosition() - m_owner.GetPosition()).sqrMagnitude;
                // Strict less-than: a target 2.9 units away gives 8.41 and qualifies, while one
                // exactly 3 units away gives 9 and does not.
                if (sqrDistance < MAX_SQR_DISTANCE)
                {
                    targets.Add(target);
                }
            }
            return targets;
        }
    }
}
