// Stand-in for UIWidgets' Dialog and DialogActions: a templated box with a title, a message and actions.

// There are no buttons to click here: the host presses one of the open dialog's buttons by its label with
// Dialog.Press(label), which runs the action and closes the dialog when the action returns true.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UIWidgets
{
    /// <summary>Button label to action; an action returning true closes the dialog.</summary>
    public class DialogActions : Dictionary<string, Func<bool>> { }

    public class Dialog : MonoBehaviour
    {
        static readonly List<Dialog> openDialogs = new List<Dialog>();

        /// <summary>The most recently shown dialog that is still open, or null.</summary>
        public static Dialog Current { get { return openDialogs.Count == 0 ? null : openDialogs[openDialogs.Count - 1]; } }

        public string Title { get; private set; }
        public string Message { get; private set; }
        public Sprite Icon { get; private set; }
        public bool Modal { get; private set; }
        public Color? BackgroundColor { get; private set; }
        public DialogActions Actions { get; private set; }
        public bool IsOpen { get { return openDialogs.Contains(this); } }

        /// <summary>A new, hidden copy of this dialog beside it, to be shown.</summary>
        public Dialog Template()
        {
            var copy = Instantiate(this, transform.parent);
            copy.gameObject.SetActive(false);
            return copy;
        }

        public void Show(string title = null, string message = null, DialogActions buttons = null, string focusButton = null,
            Vector3? position = null, Sprite icon = null, bool modal = false, Sprite modalSprite = null,
            Color? modalColor = null, Canvas canvas = null, Color? backgroundColor = null)
        {
            Title = title;
            Message = message;
            Actions = buttons ?? new DialogActions();
            Icon = icon;
            Modal = modal;
            BackgroundColor = backgroundColor;
            openDialogs.Remove(this);
            openDialogs.Add(this);
            gameObject.SetActive(true);
        }

        /// <summary>Runs the action of the button with this label; returns false when there is none.</summary>
        public bool PressButton(string label)
        {
            Func<bool> action;
            if (!IsOpen || Actions == null || !Actions.TryGetValue(label, out action)) return false;
            if (action == null || action()) Close();
            return true;
        }

        /// <summary>Presses a button of the current dialog (see Current).</summary>
        public static bool Press(string label)
        {
            return Current != null && Current.PressButton(label);
        }

        public void Close()
        {
            openDialogs.Remove(this);
            if (this != null) gameObject.SetActive(false);
        }

        void OnDestroy() { openDialogs.Remove(this); }
    }
}
