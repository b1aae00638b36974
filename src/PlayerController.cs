/*
 * Drives a player's character. Init ties it to its PlayerInput and registers it with the marker
 * and avatar UI. Each frame it decides whether the FOV cone and lines show. While the weapon is
 * drawn, its logic targets and fires at the nearest marked character in line of sight. Move
 * commands place a destination marker, a view override briefly flashes the FOV cone, and
 * InquireRecruitMoney waits on the offer box drawn in OnGUI.
 */
using System.Collections;
using UnityEngine;

namespace Boomtown
{
    public class PlayerController : CharacterController
    {
        public PlayerController()
        {
        }
        public void Init( PlayerInput owner, int index, bool possessed )
        {
            // The index set here is what GetIndex returns and what GetColor uses to pick this
            // player's color; m_owner is what OnDeath notifies.
            m_owner             = owner;
            m_index             = index;
            Game.UI.MarkerManager.AddPlayer(this);
            Game.UI.AvatarManager.AddPlayer( index, possessed );
            IsPlayerController = true;
        }
        public int GetIndex()
        {
            return m_index;
        }
        protected override void Update()
        {
            base.Update();
            if ( m_character != null )
            {
                // The FOV lines show only while a view override is in effect.
                m_character.EnableFOVLines( m_character.HasViewOverride() );
            }
        }
        /// <summary>
        /// The checks run in order. Show-all mode or a perk's FOV shows the cone whenever the
        /// character is visible. Tactics mode shows it for the selected character unless a perk is
        /// in use. Otherwise it shows only during a FOV flash.
        /// </summary>
        protected override void UpdateUI()
        {
            if ( m_character == null )
            {
                return;
            }
            if ( Game.PlayerInput.ShouldShowAllFOV() )
            {
                m_character.EnableFOV( m_character.Visible );
            }
            else if ( m_character.HasPerkFOV )
            {
                m_character.EnableFOV( m_character.Visible );
            }
            else if (Game.PlayerInput.IsInTacticsMode())
            {
                m_character.EnableFOV(!m_character.IsUsingPerk && m_selected);
            }
            else
            {
                m_character.EnableFOV( m_forceFOVCone );
            }
        }
        protected override void UpdateLogic()
        {
            AcquireTarget();
            // The flag stays true from SetViewOverride until the next UpdateLogic clears it.
            if (IsViewOverrideSetThisFrame)
            {
                IsViewOverrideSetThisFrame = false;
            }
        }

        /// <summary>
        /// While the weapon is drawn, targets and fires at the nearest living marked character in
        /// line of sight; otherwise the target is cleared, unless it is an interaction's.
        /// </summary>
        void AcquireTarget()
        {
            if ( IsWeaponDrawnOrBeingDrawn )
            {
                // Squared distances are compared, which picks the same nearest character without
                // square roots. StartFiring is called on every update that finds a target.
                float     closestDistance = float.MaxValue;
                Character closest         = null;
                foreach ( Character character in Game.CharacterVisibility.WhoAreInLOS( m_character ) )
                {
                    if ( !character.IsDead && Game.PlayerInput.IsMarked( character ) )
                    {
                        float dist = Vector3.SqrMagnitude( character.GetPosition() - GetPosition() );
                        if ( dist < closestDistance )
                        {
                            closestDistance = dist;
                            closest         = character;
                        }
                    }
                }
                if ( closest != null )
                {
                    Game.Log( Game.DebugCategory.Combat, this, "Selected target: " + closest.m_name.GetFullName() );
                    SetTarget( closest );
                    m_character.StartFiring();
                }
                else
                {
                    ClearTarget();
                }
            }
            // Holstered, an unmarked target is the one being talked to (Interact) and is kept.
            else if ( GetTarget() == null || Game.PlayerInput.IsMarked( GetTarget() ) )
            {
                ClearTarget();
            }
        }


        /// <summary>
        /// With auto-targeting on, while in combat and with a valid target, the character looks at
        /// the target's center flattened to y = 0.
        /// </summary>
        protected override void UpdateVision()
        {
            if ( Game.Settings.m_autoTarget && m_character.IsInCombat && HasValidTarget() )
            {
                Character target = GetTarget();
                Vector3 p        = target.GetCenter();
                p.y              = 0;
                m_character.SetViewTarget( p );
            }
        }
        /// <summary>
        /// An index beyond the end of SpriteRef.PlayerColors falls back to black; with two colors,
        /// index 2 gets black.
        /// </summary>
        public Color GetColor()
        {
            Color returnVal = Color.black;
            int index       = GetIndex();
            if ( SpriteRef.PlayerColors.Length > index )
            {
                returnVal = SpriteRef.PlayerColors[ index ];
            }
            return returnVal;
        }
        protected override void Think()
        {
            base.Think();
            if ( m_character == null )
            {
                return;
            }
        }
        /// <summary>
        /// Clears the target and the UI marker, then tells the PlayerInput owner only when one was
        /// set.
        /// </summary>
        protected override void OnDeath()
        {
            base.OnDeath();
            SetTarget( null );
            Game.UI.MarkerManager.RemovePlayer( this );
            if ( m_owner != null )
            {
                m_owner.ControllerDied( this );
            }
        }
        /// <summary>
        /// Returns 0 when no character is attached.
        /// </summary>
        public int GetHealth()
        {
            int returnVal = 0;
            if ( m_character != null )
            {
                returnVal = m_character.GetHealth();
            }
            return returnVal;
        }
		public void MoveTo( Vector3 worldPos )
		{
			// ClearDestinationMarker is handed to the base move as its callback, and a MoveTo
			// marker is then placed at the target point.
			base.MoveTo( worldPos, ClearDestinationMarker, null, 0.1f );
            SetDestinationMarker( worldPos, Destination.MoveTo );
		}
		public void MoveToCover( CoverNode coverNode) 
		{
			// As in MoveTo, but the Cover marker is placed at the cover node's use position rather
			// than the node itself.
			base.MoveToCover( coverNode, ClearDestinationMarker);
            SetDestinationMarker( coverNode.GetUsePosition(), Destination.Cover );
		}
        /// <summary>
        /// Keeps the type of the last marker set; ClearDestinationMarker does not reset it.
        /// </summary>
        public Destination DestinationType { get; private set; }
        void SetDestinationMarker( Vector3 worldPos, Destination type )
        {
            DestinationType = type;
            Game.UI.MarkerManager.SetDestination( this, worldPos, type );
        }
        public void ClearDestinationMarker()
        {
            Game.UI.MarkerManager.ClearDestination(this);
        }
        public bool IsViewOverrideSetThisFrame { get; private set; }
        public void SetViewOverride( Vector3 position, bool flashFov = true )
        {
            // The target point is flattened to y = 0 before the character looks at it.
            position.y = 0;
            m_character.SetViewTarget( position );
            IsViewOverrideSetThisFrame = true;
            // The flash is skipped in tactics mode and show-all mode, where UpdateUI already
            // decides whether the cone shows.
            if (flashFov && !Game.PlayerInput.IsInTacticsMode() && !Game.PlayerInput.ShouldShowAllFOV())
            {
                FlashFOV();
            }
        }

        void FlashFOV()
        {
            // A running flash is cancelled first, so only one timer drives the color. Over the
            // 1-second flash the cone's alpha falls from 0.375 to 0, reaching 0.1875 at half time.
            // When the timer ends, the forced cone is switched off and the color override is
            // cleared.
            CancelFlashFOV();
            m_flashFOVTimer = Game.Time.SetTimer( m_flashDuration, ()=>
            {
                m_forceFOVCone = false;
                ClearFOVColorOverride();
            }, (elapsed)=>
            {
                Color color    = SpriteRef.FriendlyFOVColor;
                color.a        = Mathf.Lerp( 0.375f, 0, ( elapsed / m_flashDuration ) );
                SetFOVOverrideColor( color );
            });
            // Outside tactics and show-all modes, UpdateUI shows the cone from this flag, and
            // CancelFlashFOV checks it.
            m_forceFOVCone     = true;
        }
        public void CancelFlashFOV()
        {
            // Does nothing unless a flash is running, so a second call has no effect.
            if ( m_forceFOVCone )
            {
                Game.Time.CancelTimer( m_flashFOVTimer );
                ClearFOVColorOverride();
                m_forceFOVCone     = false;
            }
        }
        /// <summary>
        /// Id of the flash timer; it is cancelled through this id only while m_forceFOVCone is
        /// true.
        /// </summary>
        public uint  m_flashFOVTimer;
        public const float m_flashDuration = 1;
        public void DrawWeapon()
        {
            m_character.DrawWeapon();
        }
        public void HolsterWeapon()
        {
            // Holstering also stops firing and clears the character's own target. The controller's
            // target is left to AcquireTarget's holstered branch.
            m_character.HolsterWeapon();
            m_character.StopFiring();
            m_character.SetTarget( null );
        }
        public void ReloadWeapon()
        {
            m_character.ReloadWeapon();
        }
        protected override void TargetDied()
        {
            base.TargetDied();
            ClearTarget();
        }
        protected override void OnGUI()
        {
            base.OnGUI();
            // The point two character heights above the controller is converted to screen space,
            // and y is flipped because GUI coordinates grow downward.
            Vector2 screenPos = Camera.main.WorldToScreenPoint( transform.position + ( Vector3.up * Character.Height * 2 ) );
            screenPos.y       = Camera.main.pixelHeight - screenPos.y;
            if ( m_isInquiringMoney )
            {
                GUIStyle goalsStyle = new GUIStyle( GUI.skin.box );
                goalsStyle.fontSize = 24;
                goalsStyle.alignment = TextAnchor.MiddleCenter;
                float width = 200;
                float height = 100;
                // The 200×100 box is centered horizontally on that point, with its bottom edge at
                // the point.
                GUILayout.BeginArea( new Rect( screenPos.x - ( width * 0.5f ), screenPos.y - height, width, height ) );
                // The offer is the slider fraction of the character's money, rounded; 0.3 of $150
                // shows "Offer $45".
                int money = Mathf.RoundToInt( m_recruitMoneyFraction * m_character.GetMoney() );
                GUILayout.Box( "Offer $" + money, goalsStyle );
                m_recruitMoneyFraction  = GUILayout.HorizontalSlider( m_recruitMoneyFraction, 0, 1 );
                // Pressing Recruit ends the inquiry, and the Cancel button's result is stored on
                // each pass for InquireRecruitMoney to read.
                m_isInquiringMoney = !GUILayout.Button( "Recruit" );
                m_cancelledInteraction  = GUILayout.Button( "Cancel" );
                GUILayout.EndArea();
            }
        }
        bool   m_isInquiringMoney;
        bool   m_cancelledInteraction;
        /// <summary>
        /// Starts at 0 and keeps its value between inquiries, since InquireRecruitMoney does not
        /// reset it.
        /// </summary>
        float  m_recruitMoneyFraction = 0;
        /// <summary>
        /// A coroutine that yields null each frame while the offer box is open, then yields a
        /// RecruitResponse as its last value, which the caller reads from Current after the final
        /// step. Cancel marks the response as cancelled. Recruit or InterruptRecruitment instead
        /// produce the money offer computed at that moment.
        /// </summary>
        public IEnumerator InquireRecruitMoney()
        {
            m_isInquiringMoney = true;
            m_cancelledInteraction = false;
            while (m_isInquiringMoney && !m_cancelledInteraction)
            {
                yield return null;
            }
            RecruitResponse response = new RecruitResponse();
            if (m_cancelledInteraction)
            {
                response.m_cancelled = true;
                m_isInquiringMoney = false;
            }
            else
            {
                response.m_money = Mathf.RoundToInt(m_recruitMoneyFraction * m_character.GetMoney());
            }
            yield return response;
        }
        public void InterruptRecruitment()
        {
            // Ending the inquiry this way yields a response that is not cancelled and carries the
            // current offer.
            m_isInquiringMoney = false;
        }
        PlayerInput       m_owner;
        int               m_index;
    }

} // namespace Boomtown
