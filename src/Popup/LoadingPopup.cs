/*
 * Shows a message popup with an OK button that dismisses it. When canCancel is false the button is
 * destroyed, so the popup closes only when other code calls Close.
 */
using UnityEngine;
using LocalData; 

namespace Popup
{
	public class LoadingPopup : PopupDialog
	{
		#region inspector property
		
		[SerializeField] private UILabel l_text;

		[SerializeField] private UIButtonMessage button;
		
		#endregion
		
		public void Close()
		{
			this.Dismiss();
		}
		
		#region button method
		
		private void ButtonOK(GameObject gO)
		{
			this.Dismiss();
		}
		
		#endregion
		
		#region func of popup
		
		
		public static LoadingPopup Create(GameObject parent, string text, bool canCancel, DialogDidDismissDelegate dismissCallback)
		{
			GameObject prefPopup = Resources.Load<GameObject>("UI/Popup/popup_loading");
			GameObject go = NGUITools.AddChild(parent, prefPopup);
			LoadingPopup popup = go.GetComponent<LoadingPopup>();
			popup.l_text.text = text;
			popup.dismissCallback += dismissCallback;
			if (!canCancel)
			{
				// The button is removed before the popup is shown, so the player never sees it.
				Destroy(popup.button.gameObject);
			}
			NormalizeDepths(popup);
			return popup;
		}
		
		/// <summary>
		/// This overload defaults to a cancellable popup.
		/// </summary>
		public static LoadingPopup Create(GameObject parent, string text, DialogDidDismissDelegate dismissCallback)
		{
			return LoadingPopup.Create(parent, text, true, dismissCallback);
		}
		
		#endregion
	}
}
