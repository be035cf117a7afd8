/*
 * Lets the player enter a display name and checks it locally for length and for matches in
 * bad-word lists. It then submits the name through UserData.UpdateDisplayName with input locked.
 * The two flags in the reply choose between dismissing, a bad-wording message and a
 * connection-retry message; input is unlocked again in both error cases.
 */
using UnityEngine;
using System;

namespace Popup
{
	public class InputNamePopup : PopupDialog
	{
		#region inspector paramter
		[SerializeField] private UILabel l_name;
		[SerializeField] private UILabel l_feedback;
		#endregion
		
		private UIInput input
		{
			// The UIInput is looked up on the label's object on every access.
			get { return this.l_name.GetComponent<UIInput>(); }
		}
		
		#region button method
		private void ButtonSuccss(GameObject go)
		{
			// The name is trimmed before any check, so surrounding spaces count neither toward the
			// length nor against a word match.
			string displayName = this.l_name.text.Trim();
			
			if (this.CanUpload(displayName))
			{
				this.InputEnable(false);
				this.l_feedback.text = GameData.GetTranslate("processing...");
				
				LocalData.UserData.UpdateDisplayName(displayName, delegate(bool canChange, bool canConnect) {
					if (canChange && canConnect)
					{
						this.Dismiss();
					}
					else if (!canChange && canConnect)
					{
						this.l_feedback.text = GameData.GetTranslate("please do not input bad wording");
						this.InputEnable(true);
					}
					else
					{
						this.l_feedback.text = GameData.GetTranslate("please retry in a better connection");
						this.InputEnable(true);
					}
				});
			}
		}
		
		private void ButtonCancel(GameObject go)
		{
			this.Dismiss();
		}
		#endregion
		
		/// <summary>
		/// Inactive children are included, so every button's collider is toggled, including
		/// cancel's.
		/// </summary>
		private void InputEnable(bool enabled)
		{
			this.input.enabled = enabled;
			UIButtonMessage[] btns = this.GetComponentsInChildren<UIButtonMessage>(true);
			Array.ForEach<UIButtonMessage>(btns, delegate(UIButtonMessage button) {button.collider.enabled = enabled;});
		}
		
		private bool CanUpload(string name)
		{
			// A valid name has 1 to 15 characters after trimming; the feedback text takes 15 as
			// its format argument.
			if (name.Length < 1 || name.Length > 15)
			{
				this.l_feedback.text = string.Format(GameData.GetTranslate("display name length"), 15);
				return false;
			}
			
			// Loads badwords_0, badwords_1 and so on, stopping at the first missing file or after
			// 100 files. Each line is trimmed and compared to the whole name, so only an exact,
			// case-sensitive match rejects it.
			for (int i = 0; i < 100; i++)
			{
				TextAsset badWords = Resources.Load<TextAsset>("Language/badwords_" + i);

				if (badWords == null)
				{
					break;
				}

				string[] words = badWords.text.Split ('\n');
				
				foreach (string word in words)
				{
					if (word.Trim() == name)
					{
						this.l_feedback.text = GameData.GetTranslate("please do not input bad wording");
						return false;
					}
				}
			}
			
			return true;
		}
		#region func of popup
		
		public void InputEnd()
		{
		}
		
		public static InputNamePopup Create(GameObject parent, DialogDidDismissDelegate dismissCallback)
		{
			GameObject prefPopup = Resources.Load<GameObject>("UI/Popup/popup_inputName");
			GameObject go = NGUITools.AddChild(parent, prefPopup);
			InputNamePopup popup = go.GetComponent<InputNamePopup>();
			// The feedback label is cleared so no text from the prefab shows when the popup opens.
			popup.l_feedback.text = string.Empty;
			popup.dismissCallback += dismissCallback;
			NormalizeDepths(popup);
			return popup;
		}
		
		#endregion
	}
}
