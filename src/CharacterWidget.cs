/*
 * Keeps a floating panel above one character in sync each frame. Init wires up names, colors,
 * weapon icons and event handlers, then leaves the widget inactive, so whoever creates it must
 * activate it afterwards. Update follows the owner's screen position, refreshes the data, and
 * turns the whole widget off once the owner is gone or dead. When the character cannot be seen,
 * the panel shrinks to a blip. Otherwise it shows cover, health, the inspector, the perk label,
 * action progress, the bounty, a threat emote and a vision icon, and kill and reload events flash
 * short fading popups on the same emote text.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace Boomtown {
	//--------------------------------------------------------------------------------------------------
	[RequireComponent( typeof( RectTransform ) )]
	public class CharacterWidget : MonoBehaviour {
		CharacterController m_owner;
	    Character m_character;
        RectTransform m_rectTransform;

        [SerializeField]
		GameObject m_healthBar;

        [SerializeField]
        Image m_healthColor;

        [SerializeField]
        Image m_healthBackground;

		[SerializeField]
		Slider m_healthFill;

		[SerializeField]
		Slider m_actionBar;

		[SerializeField]
		TMP_Text m_actionText;

        [SerializeField]
        TMP_Text m_emote;

        [SerializeField]
        Image m_vision;

        [SerializeField]
        Sprite m_staring;

        [SerializeField]
        Sprite m_blind;

        [SerializeField]
        Image m_coverIndicator;

        [SerializeField]
        TMP_Text m_coverage;

        [SerializeField]
        TMP_Text m_name;

        [SerializeField]
        Image m_colorKey;

        [SerializeField]
        GameObject m_bounty;

        [SerializeField]
        Button m_cancel;

        [SerializeField]
        GameObject m_blip;

        [SerializeField]
        Image m_blipIcon;

        [SerializeField]
        Image m_blipRing;

        [SerializeField]
        TMP_Text m_blipOccupation;

        [SerializeField]
        Image m_blipWeapon;

        [SerializeField]
        TMP_Text m_perkLabel;

        private Color m_blipRingFriendlyColor;
        private Color m_blipRingHostileColor;

        [SerializeField]
        private GameObject m_inspector;

        [SerializeField]
        private InspectorRefs m_inspectorRefs;

        /// <summary>
        /// Inspector references are grouped so they serialize as one block. Init gives every image
        /// in m_colored the same associated color.
        /// </summary>
        [System.Serializable]
        public class InspectorRefs
        {
            public Image[] m_colored;
            public TMP_Text m_occupation;
            public Image m_weapon;
            public TMP_Text m_ammoCount;
            public TMP_Text m_killCount;
        }

        //--------------------------------------------------------------------------------------------------
        public void Init( CharacterController owner )
	    {
		    // Both the owner and its character are cached here, and every later method reads them
		    // without checking the character for null.
		    m_owner = owner;
	        m_character = owner.GetCharacter();

            // Set name & color.
            var player = m_owner as PlayerController;
		    if ( player != null )
		    {
                // Set player name & listener.
			    m_name.text = (player.GetIndex() + 1) + " - " + m_character.m_name.GetShortName();
                m_character.OnNameChanged += () => { m_name.text = (player.GetIndex() + 1) + " - " + m_character.m_name.GetShortName(); };

                m_cancel.onClick.AddListener( Cancel );

                // Set color key.
			    m_colorKey.color = player.GetColor();

                // Register kill & reload listeners.
			    m_character.OnKill += ShowKill;
			    m_character.OnEmpty += ShowNeedReload;

			    // Kill and reload handlers are removed on death, so a dead character no longer
			    // triggers popups.
			    m_character.OnDeath += () =>
			    {
			        m_character.OnKill -= ShowKill;
			        m_character.OnEmpty -= ShowNeedReload;
			    };

                // Set UI display stuff.
                m_emote.enabled = false;
                m_emote.color = SpriteRef.FriendlyWorldColor;

                // This target marker is only the starting sprite, because UpdateData replaces it
                // with the blind or staring sprite whenever the vision icon is shown.
                m_vision.sprite = SpriteRef.TargetMarker;
		    }
            else
            {
                // Non-player characters show only their first name, with no color key and no kill
                // count. Their emote stays enabled because it carries the threat indicator.
                m_name.text = m_character.m_name.First;
                m_colorKey.enabled = false;
                m_inspectorRefs.m_killCount.enabled = false;

                m_emote.enabled = true;
            }

            // Don't show these unless they're true.
            m_coverIndicator.enabled = false;
            m_coverage.enabled = false;
            m_vision.enabled = false;

            m_rectTransform = GetComponent<RectTransform>();

            m_cancel.gameObject.SetActive( false );
            // The widget leaves Init inactive, and CharacterWidgetManager.Register activates it
            // right afterwards.
            gameObject.SetActive( false );
            m_actionBar.gameObject.SetActive( false );
            m_blip.SetActive( false );
            m_perkLabel.enabled = false;

            ShowBounty( false );
            m_inspector.SetActive( false );

            // Set the color of things.
            foreach ( var image in m_inspectorRefs.m_colored )
            {
                image.color = GetAssociatedColor();
            }

            // Figure out occupation.
		    string occupation = m_character.m_occupation.ToString();
            // The inspector shows the occupation in upper case, while the blip shows the same
            // string unchanged.
            m_inspectorRefs.m_occupation.text = occupation.ToUpper();
            m_blipOccupation.text = occupation;

            // Set weapon.
            if ( m_character.Weapon != null )
            {
                m_inspectorRefs.m_weapon.sprite = m_character.Weapon.Icon;
                m_blipWeapon.sprite = m_character.Weapon.Icon;
            }
            else
            {
                // If no weapon, disable weapon image.
                m_inspectorRefs.m_weapon.enabled = false;
                m_inspectorRefs.m_ammoCount.enabled = false;
                m_blipWeapon.enabled = false;
            }

		    // Receiving a weapon later re-enables the icons and ammo count that were hidden above,
		    // and puts the new icon in both the inspector and the blip.
		    m_character.OnReceiveWeapon += weapon =>
		    {
			    m_inspectorRefs.m_weapon.sprite = weapon.Icon;
			    m_inspectorRefs.m_weapon.enabled = true;
			    m_inspectorRefs.m_ammoCount.enabled = true;
                m_blipWeapon.sprite = weapon.Icon;
                m_blipWeapon.enabled = true;
		    };
	    }

		//--------------------------------------------------------------------------------------------------
		void Update()
		{
			// Once the owner is destroyed or dead, the widget switches itself off, which also
			// stops further Update calls until something activates it again.
			if ( m_owner == null || m_owner.IsDead )
			{
				gameObject.SetActive( false );
				return;
			}

			UpdatePosition();
			UpdateData();
		}

        //--------------------------------------------------------------------------------------------------
        private Color GetAssociatedColor()
        {
            // Friendly player-owned characters get the UI light color, other friendlies the world
            // light color, and all hostiles the hostile UI light color. The dark and emote
            // variants below use the same friendly/hostile split.
            if ( m_character.IsFriendly ) {
                return m_character.IsPlayerOwned() ? SpriteRef.FriendlyUILightColor : SpriteRef.FriendlyWorldLightColor;
            }

            return SpriteRef.HostileUILightColor;
        }

        //--------------------------------------------------------------------------------------------------
        private Color GetAssociatedDarkColor()
        {
            if ( m_character.IsFriendly ) {
                return m_character.IsPlayerOwned() ? SpriteRef.FriendlyUIDarkColor : SpriteRef.FriendlyNonPlayerDarkColor;
            }

            return SpriteRef.HostileUIDarkColor;
        }

        //--------------------------------------------------------------------------------------------------
        private Color GetAssociatedEmoteColor()
        {
            if ( m_character.IsFriendly ) {
                return SpriteRef.FriendlyWorldLightColor;
            }

            return SpriteRef.HostileWorldColor;
        }

	    //--------------------------------------------------------------------------------------------------
		private void UpdatePosition()
		{
			// Projects the owner's transform position, not its center, into screen pixels. The
			// depth component is dropped by the Vector2 conversion.
			Vector2 pos = Camera.main.WorldToScreenPoint( m_owner.transform.position );
			m_rectTransform.position = pos;
		}

		//--------------------------------------------------------------------------------------------------
		private void UpdateData()
		{
		    // Player-owned characters use their own Visible flag, and all others are judged by the
		    // shared visibility system. A hidden character keeps only the blip, which is refreshed
		    // here before returning.
		    if ( m_owner == null || !(m_character.IsPlayerOwned() ? m_character.Visible : Game.CharacterVisibility.AmIVisible( m_character )) )
		    {
                // If I'm not visible, hide.
		        m_healthBar.gameObject.SetActive( false );
		        m_actionBar.gameObject.SetActive( false );
                m_inspector.gameObject.SetActive( false );
                m_emote.enabled = false;
                m_vision.enabled = false;
                m_name.enabled = false;
                m_coverIndicator.enabled = false;
                m_coverage.enabled = false;
                m_colorKey.enabled = false;
                m_perkLabel.enabled = false;

                ShowBounty( false );
                UpdateBlips();
                return;
            }

            m_name.enabled = true;

            // A visible character never shows the blip, so it can only appear through the hidden
            // branch above.
            m_blip.gameObject.SetActive( false );

            // If I'm in cover, show indicator.
		    bool inCover = m_owner.IsInCover();
		    m_coverIndicator.enabled = inCover;
		    m_coverage.enabled = inCover;
		    if ( inCover )
		    {
		        // Coverage is measured from the current cover for this character and shown as its
		        // plain string value.
		        m_coverage.text = m_owner.GetCover().GetCoverage( m_character ).ToString();
		    }

            // If player-owned, show color key.
            bool isPlayerOwned = m_character.IsPlayerOwned();
		    m_colorKey.enabled = isPlayerOwned;

            // If I'm in combat, or something is not at full health; show health bar.
            if ( m_character.IsInCombat || !m_character.IsFullHealth )
			{
				m_healthBar.gameObject.SetActive( true );

				var health = m_character.GetHealth();

                // The slider is compared with current health so the tint effect starts only on a
                // change. For example, a drop from 80 to 60 sets the slider to 60 and starts a
                // half-second tint from white back to the associated color. Each timer tick
                // recolors using elapsed over 0.5, and the null check skips ticks that arrive
                // after the image is destroyed.
                if ( !Mathf.Approximately( health, m_healthFill.value ) )
				{
				    m_healthFill.value = m_character.GetHealth();

		            const float fxDuration = 0.5f;
		            Color fillColor = GetAssociatedColor();

                    Game.Time.SetTimer( fxDuration,
				   	    null,
					    elapsed => {
                            if ( m_healthColor != null )
                            {
                                m_healthColor.color = Color.Lerp( Color.white, fillColor, elapsed / fxDuration );
                            }
	                    },
					    false
				    );
                }

		        m_healthBackground.color = GetAssociatedDarkColor();
				// Max health is reapplied every frame while the bar is shown, so a changed maximum
				// rescales the slider.
				m_healthFill.maxValue = m_character.GetMaxHealth();
			}
			else
			{
				m_healthBar.gameObject.SetActive( false );
			}

            // If moused over, show inspector.
		    if ( m_owner.IsMouseOver )
		    {
		        // Place on top of other widgets.
		        transform.SetAsLastSibling();

                // SetAsLastSibling above draws this widget over the other widgets while it is
                // hovered. Ammo and kill count are refreshed only for player-owned characters, and
                // only while hovered.
                m_inspector.SetActive( true );

		        if ( isPlayerOwned )
		        {
		            if ( m_character.Weapon != null )
		            {
		                m_inspectorRefs.m_ammoCount.text = m_character.GetAmmo().ToString();
		            }

		            m_inspectorRefs.m_killCount.text = BuildKillCountString();
		        }
		    }
		    else
		    {
		        m_inspector.SetActive( false );
		    }

            // If player has a perk label, show it.
            if ( m_owner.HasPerkLabel )
            {
                m_perkLabel.text = m_owner.PerkLabel;
                m_perkLabel.color = SpriteRef.BribedColor;
                m_perkLabel.enabled = true;
            }
            else
            {
                m_perkLabel.enabled = false;
            }

            // If player, possibly show weapon status.
            if ( isPlayerOwned )
            {
                // The checks run in priority order, so a character that is drawing and reloading
                // at the same time shows DRAWING. With no action running, the bar hides. The
                // bounty marker below appears only when this character's global threat level is
                // Fatal.
                bool showStatus = false;
                
                // If drawing or holstering, show weapon status.
                if ( m_character.IsWeaponBeingDrawn )
                {
                    m_actionBar.value = m_character.GetDrawProgress();
                    m_actionText.text = "DRAWING";
                    showStatus = true;
                }
                else if ( m_character.IsWeaponBeingHolstered  )
                {
                    m_actionBar.value = m_character.GetHolsterProgress();
                    m_actionText.text = "HOLSTERING";
                    showStatus = true;
                }
                else if ( m_character.IsReloading )
                {
                    m_actionBar.value = m_character.Weapon.GetReloadProgress();
                    m_actionText.text = "RELOADING";
                    showStatus = true;
                }
                else if ( m_character.IsDrinkingElixir )
                {
                    m_actionBar.value = m_character.GetElixirProgress();
                    m_actionText.text = "DRINKING ELIXIR";
                    showStatus = true;
                }

                m_actionBar.gameObject.SetActive( showStatus );

                // Show bounty based on interest of the player.
                ShowBounty( Threat.GetGlobalThreatLevel( m_character ) == ThreatLevel.Fatal );
            }

            // If AI, show threat status.
            var player = m_owner as PlayerController;
		    // For AI, the emote is reset to white and empty text every frame, and at most one
		    // branch below fills it: blind, objective, infamy, defensive, or the normal threat
		    // ladder.
		    var ai = m_owner as AIController;

			if ( ai != null )
			{
                // Pick threat color.
                m_emote.color = Color.white;

                // Set threat level text.
                m_emote.text = string.Empty;

                // If blind, just show blind.
                if ( m_owner.GetCharacter().IsBlind )
                {
                    ShowBlind();
                }
                // If objective, just show that.
                else if ( m_character.IsObjective )
                {
                    m_emote.color = m_character.IsFriendly ? SpriteRef.FriendlyWorldColor : SpriteRef.HostileWorldColor;
                    m_emote.text = "Objective";
                }
                else
                {
                    // The worst threat level across this AI's threats drives every branch below.
                    var threatLevel = ai.Threat.GetWorstThreatLevel();

                    Motivation motivation;

                    var hasInfamy = ai.TryGetMotivation( Motivation.Type.Infamy, out motivation );
                    var hasDefensive = ai.HasMotivation( Motivation.Type.Defensive );

                    // Special indicator for infamy.
                    if ( hasInfamy )
                    {
                        // Infamy-driven AI shows !! only once its worst threat reaches the
                        // motivation's minimum response threat; below that the emote stays empty.
                        var infamy = motivation as Motivation_Infamy;
                        if ( threatLevel >= infamy.GetMinRespondThreat() )
                        {
                            m_emote.color = GetAssociatedEmoteColor();
                            m_emote.text = "!!";
                        }
                    }
                    // Special indicator for solely defensive AI.
                    else if ( hasDefensive )
                    {
                        // Defensive AI treats Dangerous the same as Fatal, so it never shows the
                        // countdown.
                        switch ( threatLevel )
                        {
                            case ThreatLevel.Fatal:
                            case ThreatLevel.Dangerous:
                                m_emote.text = "!!";
                                m_emote.color = GetAssociatedEmoteColor();
                                break;
                            case ThreatLevel.Suspicious:
                                m_emote.text = "?";
                                break;
                            case ThreatLevel.None:
                                m_emote.text = string.Empty;
                                break;
                        }
                    }
                    // Normal indicator.
                    else
                    {
                        switch ( threatLevel )
                        {
                            case ThreatLevel.Fatal:
                                m_emote.text = "!!";
                                m_emote.color = GetAssociatedEmoteColor();
                                break;
                            case ThreatLevel.Dangerous:
                                // When the threat uses a countdown, Dangerous appends it after the
                                // trailing space, so a countdown of 3 gives "?! 3".
                                m_emote.text = "?! ";
                                if ( ai.Threat.UsesCountdown ) {
                                    m_emote.text += ai.Threat.GetCountdown();
			                    }
                                break;
                            case ThreatLevel.Suspicious:
                                m_emote.text = "?";
                                break;
                            case ThreatLevel.None:
                                m_emote.text = string.Empty;
                                break;
                        }
                    }
                }

                // Reposition emote so it never overlaps with the health bar.
				Vector3 pos = m_emote.transform.localPosition;
				// The emote sits at 96 local units when the health bar is active and at 74 when it
				// is not.
				pos.y = m_healthBar.activeSelf ? 96.0f : 74.0f;
				m_emote.transform.localPosition = pos;

                m_emote.enabled = true;
            }
			else if ( player != null )
			{
                // Show cancel button for selected player controllers.
                bool isSelected = player.IsSelected;

                // Enable buttons when selected and not in the middle of an action.
                bool enableCancel = Game.PlayerInput.IsInTacticsMode()
                    && isSelected == true
                    && !m_character.IsBusy;

                // Enable cancel when there is an existing action.
                bool showCancel	= Game.PlayerInput.IsInTacticsMode()
                    && isSelected == true
                    && m_character.IsPerformingAction;

                // The cancel button follows showCancel: it appears in tactics mode for a selected
                // player character that is performing an action.
                m_cancel.gameObject.SetActive( showCancel );
			}

            // The vision icon copies the emote color, so this block must run after the emote
            // logic. For AI that is this frame's threat color; for player characters it is
            // whatever Init or the last kill or reload popup set. Blind takes priority over
            // staring, and staring needs a hostile target that is being aimed at.
            if ( m_character.IsBlind )
            {
                m_vision.color = m_emote.color;
                m_vision.sprite = m_blind;
                m_vision.enabled = true;
            }
            else if ( m_character.IsAimingAtTarget() && m_character.IsHostileTo( m_character.GetTarget() ) )
            {
                m_vision.color = m_emote.color;
                m_vision.sprite = m_staring;
                m_vision.enabled = true;
            }
            else
            {
                m_vision.enabled = false;
            }
		}

        //--------------------------------------------------------------------------------------------------
        private string BuildKillCountString()
        {
            // Reads this character's kill total from the game stats, so 1 gives "1 kill" while 0
            // or 2 use the plural.
            int killCount = Game.Stats[m_character].m_kills;

            string word = ( killCount == 1 ) ? " kill" : " kills";
            return killCount.ToString() + word;
        }

        //--------------------------------------------------------------------------------------------------
        private void ShowKill( Character player, Character victim )
		{
            m_emote.enabled = true;
            m_emote.color = SpriteRef.FriendlyWorldColor;
			m_emote.text = "+ KILL";
			// The popup shows at full alpha and fades out over two seconds; it is not disabled.
			m_emote.canvasRenderer.SetAlpha( 1.0f );
			m_emote.CrossFadeAlpha( 0.0f, 2.0f, false );
		}

	    //--------------------------------------------------------------------------------------------------
	    private void ShowNeedReload()
	    {
	        // The reload popup uses the same two-second fade as the kill popup, but in the hostile
	        // UI color.
	        m_emote.enabled = true;
            m_emote.color = SpriteRef.HostileUILightColor;
            m_emote.text = "NEED RELOAD";
            m_emote.canvasRenderer.SetAlpha( 1.0f );
            m_emote.CrossFadeAlpha( 0.0f, 2.0f, false );
	    }

        //--------------------------------------------------------------------------------------------------
        public void ShowBlind()
        {
            // Unlike the popups, this does not fade, and UpdateData calls it every frame while an
            // AI is blind.
            m_emote.enabled = true;
            m_emote.color = SpriteRef.HostileWorldColor;
            m_emote.text = "BLIND";
        }

        //--------------------------------------------------------------------------------------------------
        private void UpdateBlips()
        {
            // Because && binds tighter than ||, any friendly or objective character gets a blip.
            // Any other character needs blips enabled globally or to be perceived, and must also
            // have an owner, be alive and not be player-owned. Only the hidden branch of
            // UpdateData calls this.
            bool enableBlip = m_character != null && ( m_character.IsFriendly || m_character.IsObjective ) ||
                ( ( Game.CharacterVisibility.AreBlipsEnabled() || Game.CharacterVisibility.IsPerceived( m_character ) ) && 
                ( m_owner != null && m_character != null && !m_character.IsDead && !m_character.IsPlayerOwned() ) );

            m_blip.SetActive( enableBlip );

            if ( enableBlip )
            {
                // icon color
                if ( m_character.IsFriendly && m_character.IsObjective || m_character.ForceFriendlyObjective )
                {
                    m_blipIcon.color = SpriteRef.FriendlyWorldColor;
                    m_blipRing.color = SpriteRef.FriendlyWorldLightColor;
                }
                else if ( m_character.IsFriendly )
                {
                    m_blipIcon.color = SpriteRef.FriendlyWorldLightColor;
                    m_blipRing.color = SpriteRef.FriendlyWorldLightColor;
                }
                else if ( m_character.IsObjective )
                {
                    m_blipIcon.color = SpriteRef.HostileWorldColor;
                    m_blipRing.color = SpriteRef.HostileWorldLightColor;
                }

                // Toggle on extra info.
                bool showExtra = Game.PlayerInput.GetPlayers().Any(
                    ( Character player ) => { return !player.IsDead && player.Perceptive; }
                );
                // Occupation and weapon appear on blips only while at least one living player is
                // perceptive.
                m_blipOccupation.gameObject.SetActive( showExtra );
                m_blipWeapon.gameObject.SetActive( showExtra );
            }
        }

        //--------------------------------------------------------------------------------------------------
        private void LeaveCover()
	    {
	        m_owner.LeaveCover();
	    }

        //--------------------------------------------------------------------------------------------------
        private void Cancel()
        {
            // Init hooks this to the cancel button for player characters only.
            m_character.CancelAction();
        }

        //--------------------------------------------------------------------------------------------------
        private void ShowBounty( bool value )
        {
            m_bounty.SetActive( value );
        }
    }
}
