/*
 * Rename prompt for one character. Init loads the save's first and last name into two fields and
 * disables Confirm. OnNameEdit enables Confirm only while both fields have more than two
 * characters. Confirm writes the names back, broadcasts OnNameChange with the save so listening
 * panels refresh, and closes the prompt.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Boomtown
{
    public class NameChanger : MonoBehaviour
    {
        [SerializeField]
        private InputField m_first;
        [SerializeField]
        private InputField m_last;
        [SerializeField]
        private Button m_confirm;

        private CharacterSave m_save;

        public void Init(CharacterSave save)
        {
            m_save = save;
            // Confirm starts disabled even when the existing names would pass, until the first
            // edit.
            m_confirm.interactable = false;
            m_first.text = save.m_name.First;
            m_last.text = save.m_name.Last;
            // Focuses the first-name field, so typing starts there.
            m_first.Select();
        }

        public void Confirm()
        {
            m_save.m_name.First = m_first.text;
            m_save.m_name.Last = m_last.text;
            Game.Broadcast("OnNameChange", m_save);
            Frontend.Instance.ClosePrompt();
        }

        public void OnNameEdit()
        {
            // For example, "Al" (2 characters) keeps Confirm off and "Ann" (3 characters) turns it
            // on.
            m_confirm.interactable = (m_first.text.Length > 2 && m_last.text.Length > 2);
        }

        private void Update()
        {
            // Tab moves focus to the other name field. When neither field is focused, Tab does
            // nothing.
            if (Input.GetKeyDown(KeyCode.Tab))
            {
                if(m_first.isFocused)
                {
                    m_last.ActivateInputField();
                }
                else if (m_last.isFocused)
                {
                    m_first.ActivateInputField();
                }
            }
        }
    }
}
