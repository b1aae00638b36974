/*
 * Drives a save-file picker. Init fills the list view with the save names from the save system and
 * disables both buttons until a row is selected. OnSelect and OnDeselect switch Delete and Confirm
 * on and off together, and both actions read the list's current selected index. Confirm loads the
 * chosen save and moves to the world screen. Delete opens a dialog and removes the file and its
 * row only when the player answers Yes.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UIWidgets;

namespace Boomtown
{
    public class GameLoader : MonoBehaviour
    {
        [SerializeField]
        private Button m_delete;
        [SerializeField]
        private Button m_confirm;
        [SerializeField]
        private ListView m_list;

        public void Init()
        {
            // Clearing first keeps a repeated Init from adding the same saves next to the rows
            // from an earlier call.
            if (m_list.GetItemsCount() > 0)
            {
                m_list.Clear();
            }
            var saves = SaveSystem.GetSaves();
            foreach (string save in saves)
            {
                m_list.DataSource.Add(save);
            }
            m_delete.interactable = false;
            m_confirm.interactable = false;
        }

        public void OnSelect()
        {
            m_delete.interactable = true;
            m_confirm.interactable = true;
        }

        public void OnDeselect()
        {
            m_delete.interactable = false;
            m_confirm.interactable = false;
        }

        public void Confirm()
        {
            // The prompt closes before the load, and the screen changes only after LoadSave
            // returns.
            Frontend.Instance.ClosePrompt();
            Game.LoadSave(m_list.DataSource[m_list.SelectedIndex]);
            Frontend.Instance.GoToWorldScreen();
        }

        public void Delete()
        {
            Dialog dialog = Frontend.Instance.CreateDeletePrompt();
            // The name is captured now, so the Yes handler deletes the same file the message
            // names, even if the selection changes while the dialog is open.
            string filename = m_list.DataSource[m_list.SelectedIndex];
            dialog.Show("Delete Save File", string.Format("Are you sure you want to forget the {0}?", filename),
                new DialogActions()
                {
                        { "Yes", () =>
                        {
                            // The file is deleted before the row is removed, and the row is found
                            // by its name rather than its index.
                            SaveSystem.DeleteSaveGame(filename);
                            m_list.Remove(filename);
                            return true;
                        } },
                        { "No", () =>
                        {
                            Frontend.Instance.CloseDeletePrompt();
                            return true;
                        } }
                }, 
                icon: Frontend.Icons.Delete, backgroundColor : Frontend.Colors.ModalBackground);
        }
    }
}
