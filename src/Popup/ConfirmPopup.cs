/*
 * Builds a yes/no popup from the popup_confirm prefab under a parent, sets its message, and routes
 * both button handlers to one callback with true or false.
 */
using UnityEngine;

namespace Popup
{
    public class ConfirmPopup : PopupDialog
    {
        public delegate void ButtonSelectDelegate(ConfirmPopup dialog, bool result);

        [UnityEngine.SerializeField]
        private UILabel l_text;
        /// <summary>
        /// Starts as an empty delegate so the handlers can invoke it even if no callback was added;
        /// Create appends the caller's handler to it.
        /// </summary>
        private ButtonSelectDelegate buttonCallback = (dialog, result) => {};

        public void ButtonSuccss(GameObject gO)
        {
            buttonCallback(this, true);
        }
        void ButtonCancel(GameObject gO)
        {
            buttonCallback(this, false);
        }
        public static ConfirmPopup Create(GameObject parent, string text, ButtonSelectDelegate buttonCallback, DialogDidDismissDelegate dismissCallback)
        {
            GameObject prefab = Resources.Load<GameObject>("UI/Popup/popup_confirm");
            var go = NGUITools.AddChild(parent, prefab);
            ConfirmPopup popup = go.GetComponent<ConfirmPopup>();
            popup.l_text.text = text;
            popup.buttonCallback += buttonCallback;
            popup.dismissCallback += dismissCallback;
            NormalizeDepths(popup);
            return popup;
        }
    }
}
