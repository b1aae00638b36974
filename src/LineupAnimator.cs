/*
 * Extends the frontend character animator for a lineup slot with a rank label, a button and a
 * highlight event. Init runs the base setup, then replaces the full name with the short name and
 * sets the rank text and colour. Highlight changes the name's style and colour and raises
 * OnHighlight, but only while the button exists and is interactable. Disable and Enable fade the
 * labels and flip that interactable state, so a disabled slot ignores highlights.
 */
using System;
using UnityEngine;
using UnityEngine.UI;


namespace Boomtown
{
    public class LineupAnimator : FrontendCharacterAnimator
    {
        [SerializeField]
        private Button m_button;
        [SerializeField]
        private Text m_rank;

        public event Action<LineupAnimator, bool> OnHighlight;

        public override void Init(CharacterSave save)
        {
            base.Init(save);
            m_name.text = save.m_name.GetShortName();
            m_rank.text = save.Assess.CurrentRank.ToString().ToUpper();
            m_rank.color = save.Assess.RankColor;
        }

        /// <summary>
        /// Receives the OnNameChange message that NameChanger broadcasts. The reference check
        /// ignores renames of other characters.
        /// </summary>
        private void OnNameChange(CharacterSave save)
        {
            if(m_save == save)
            {
                m_name.text = save.m_name.GetShortName();
            }
        }

        public void Highlight(bool value)
        {
            if (m_button != null && m_button.interactable)
            {
                m_name.fontStyle = value ? FontStyle.Bold : FontStyle.Normal;
                // The highlight colour depends on whether a game is being played or the frontend
                // is shown.
                Color highlightColor = !Game.IsPlaying ? Frontend.Colors.LightHighlightText : Boomtown.SpriteRef.CompletedUITextColor;
                // Unhighlighting returns to GetTextColor, not to a stored colour. The two true
                // arguments ignore the time scale and also fade alpha.
                m_name.CrossFadeColor((!value) ? GetTextColor() : highlightColor, 0.25f, true, true);
                if (OnHighlight != null)
                {
                    OnHighlight(this, value);
                }
            }
        }

        public void Disable()
        {
            m_button.interactable = false;
            // Disable fades only alpha. Enable fades the name back with useAlpha set, so its alpha
            // returns along with its colour.
            m_name.CrossFadeAlpha(0f, 0.5f, true);
            m_rank.CrossFadeAlpha(0f, 0.5f, true);
        }

        public void Enable()
        {
            m_button.interactable = true;
            m_name.CrossFadeColor(GetTextColor(), 0.5f, true, true);
            m_rank.CrossFadeAlpha(1f, 0.5f, true);
        }

        private Color GetTextColor()
        {
            if (Game.IsPlaying)
            {
                return Color.white;
            }

            // In the frontend, characters already in the gang or recruitable get the active
            // colour, and all others get the disabled colour.
            return (Game.Save.m_characters.Contains(m_save) || m_save.IsRecruitable) ? Frontend.Colors.LightActiveText :
                Frontend.Colors.LightDisabledText;
        }
    }
}
