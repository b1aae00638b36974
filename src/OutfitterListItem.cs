/*
 * Represents a character row in the outfitting list and reports its toggle state to the outfitting
 * panel. Switching the toggle on calls OnSelect and switching it off calls OnDeselect, each with
 * the row's Index and the row itself. GetCharacter returns the save held by a CharacterInfo on the
 * same object, or null if there is none.
 */
using UnityEngine;
using System;
using UnityEngine.UI;
using TMPro;
using UIWidgets;

namespace Boomtown
{
    public class OutfitterListItem : ListViewIconsItemComponent
    {
        [SerializeField]
        OutfittingPanel m_outfitter;
        [SerializeField]
        Toggle m_toggle;

        protected override void Awake()
        {
            base.Awake();
            m_toggle.onValueChanged.AddListener(OnToggle);
        }

        public void ToggleOn()
        {
            // Setting isOn fires onValueChanged only when the value actually changes, so this
            // reaches OnSelect only if the row was off.
            m_toggle.isOn = true;
        }

        public CharacterSave GetCharacter()
        {
            var info = GetComponent<CharacterInfo>();
            if (info != null)
            {
                return info.Save;
            }
            return null;
        }

        void OnToggle(bool selected)
        {
            if (selected)
            {
                m_outfitter.OnSelect(Index, this);
            }
            else
            {
                m_outfitter.OnDeselect(Index, this);
            }
        }
    }
}
