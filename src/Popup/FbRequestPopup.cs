/*
 * Shows a scrolling list of rows, chosen by PopupType: friends to ask for hearts, or incoming
 * heart gifts and requests to accept. Create loads the prefab and sets the heading and type. When
 * the opening animation ends, AnimationFinish fetches friends or app requests, and their callbacks
 * fill the grid with HeartHandleButton rows. Each row reports selection changes to SelectedButton,
 * which keeps the select-all tick and the accept button in step. Accept gathers the selected rows
 * and either sends a heart request, or answers requests with gifts and spends gift requests on
 * hearts, dismissing once the network replies.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Text;
using Plugins.FBConnect;
using LocalData;

namespace Popup
{
	public class FbRequestPopup : PopupDialog
	{
		#region inspector property
		[SerializeField] private HeartHandleButton prefRequest;
		[SerializeField] private HeartHandleButton prefReceive;
		[SerializeField] private HeartHandleButton prefAsk;
		
		[SerializeField] private UILabel l_text;
		
		[SerializeField] private UIGrid grid;
		[SerializeField] private UIAnchor anchor;
		[SerializeField] private UIScrollView scrollView;
		
		[SerializeField] private GameObject goTick;
		[SerializeField] private GameObject goAccept;
		#endregion
		
		/// <summary>
		/// The state lives in the tick object's active flag, so the value and the visible tick
		/// cannot disagree.
		/// </summary>
		private bool selectedAll
		{
			get { return this.goTick.activeSelf; }
			set { this.goTick.SetActive(value);}
		}
		
		/// <summary>
		/// Set by Create before the popup animates; AnimationFinish and ButtonAccept both branch on
		/// it.
		/// </summary>
		private PopupType type;
		
		
		public enum PopupType
		{
			Ask,
			Message,
		}
		
		#region button method
		private void ButtonClose(GameObject gO)
		{
			this.Dismiss();
		}
		
		private void ButtonAccept(GameObject go)
		{
			Debug.Log("button accept");
			// Rows are read from the grid when the button is pressed, so only rows built by the
			// fetch callbacks are counted.
			HeartHandleButton[] buttons = this.grid.GetComponentsInChildren<HeartHandleButton>();
			HeartHandleButton[] selectedButtons = Array.FindAll<HeartHandleButton>(buttons, delegate(HeartHandleButton button) {return button.selected;});
			
			switch (this.type)
			{
			case PopupType.Ask:
				this.AskHeart(selectedButtons);
				break;
				
			case PopupType.Message:
				// In Message mode the selection is split by handle type, and a row of any other
				// type is dropped from both arrays.
				HeartHandleButton[] gifts = Array.FindAll<HeartHandleButton>(selectedButtons, delegate(HeartHandleButton button) {return button.heartHandle.type == FBHeartHandle.Type.GIFT;});
				HeartHandleButton[] requests = Array.FindAll<HeartHandleButton>(selectedButtons, delegate(HeartHandleButton button) {return button.heartHandle.type == FBHeartHandle.Type.REQUEST;});
				
				this.ReceiveHeart(gifts, requests);
				break;
			}
		}
		
		/// <summary>
		/// The tick is flipped first, and its new value is then pushed to every row, showing accept
		/// only when all rows are selected.
		/// </summary>
		private void ButtonSelectAll(GameObject go)
		{
			this.selectedAll = !this.selectedAll;

			HeartHandleButton[] buttons = this.grid.GetComponentsInChildren<HeartHandleButton>();
			
			if (this.selectedAll)
			{
				Array.ForEach<HeartHandleButton>(buttons, delegate(HeartHandleButton button) {button.selected = true;});
				this.goAccept.SetActive(true);
			}
			else
			{
				Array.ForEach<HeartHandleButton>(buttons, delegate(HeartHandleButton button) {button.selected = false;});
				this.goAccept.SetActive(false);
			}
		}
		#endregion
		
		/// <summary>
		/// create
		/// </summary>
		/// <param name="parent">Parent.</param>
		/// <param name="type">Type.</param>
		/// <param name="dismissCallback">Dismiss callback.</param>
		public static FbRequestPopup Create(GameObject parent, PopupType type, DialogDidDismissDelegate dismissCallback)
		{
			// The prefab's root must carry an FbRequestPopup component, because the result of
			// GetComponent is used straight away.
			GameObject prefPopup = Resources.Load<GameObject>("UI/Popup/popup_facebookrequest");
			GameObject go = NGUITools.AddChild(parent, prefPopup);
			FbRequestPopup popup = go.GetComponent<FbRequestPopup>();
			
			switch (type) 
			{
			case PopupType.Ask:
				popup.l_text.text = GameData.GetTranslate("No more lives! Ask your friends for help!");
				break;
				
			case PopupType.Message:
				popup.l_text.text = GameData.GetTranslate("Message");
				break;
			}
			
			popup.type = type;
			// The callback is added with +=, so any handlers already on the component stay
			// attached.
			popup.dismissCallback += dismissCallback;
			NormalizeDepths(popup);
			return popup;
		}
		
		#region func of popup

		public override void AnimationFinish()
		{
			base.AnimationFinish();

			// AnimationFinish also runs after the closing animation, so data is only fetched while
			// the popup is opening; tick and accept start hidden until rows are chosen.
			if (!this.dismiss)
			{
				this.selectedAll = false;
				this.goAccept.SetActive(false);

				switch (this.type)
				{
				case PopupType.Ask:
					FBInterface.GetFriendList(this.GetFriendList);
					break;
					
				case PopupType.Message:
					FBInterface.GetAppRequests(this.GetAppRequest);
					break;
				}
			}
		}
		
		private void GetAppRequest(FBAppRequest[] requests)
		{
			FBHeartHandle[] willBeDelete;
			FBHeartHandle[] legalHandles;

			// RedundanceProcress splits the converted handles into handles to show and handles to
			// delete.
			FBHeartHandle.RedundanceProcress(FBHeartHandle.Convert(requests), out legalHandles, out willBeDelete);
			
			foreach (FBHeartHandle handle in willBeDelete)
			{
				// Redundant requests are deleted on the server even if the popup has since been
				// destroyed; the result is only logged.
				FBInterface.DeleteAppRequest(handle.requestId, delegate(bool success) {
					Debug.Log(string.Format("delete request from {0} {1}", handle.requestId, success));
				});
			}

			// A null grid means the popup was destroyed before the requests arrived, so no rows
			// are built.
			if (this.grid == null)
			{
				return;
			}

			foreach (FBHeartHandle heartHandle in legalHandles)
			{
				GameObject row = null;
				switch (heartHandle.type)
				{
				// REQUEST handles get the prefRequest row and GIFT handles get the prefReceive
				// row.
				case FBHeartHandle.Type.REQUEST:
					row = NGUITools.AddChild(this.grid.gameObject, this.prefRequest.gameObject);
					break;
					
				case FBHeartHandle.Type.GIFT:
					row = NGUITools.AddChild(this.grid.gameObject, this.prefReceive.gameObject);
					break;
				}
				
				// row stays null for a handle type other than REQUEST or GIFT, so GetComponent
				// would throw here.
				HeartHandleButton btn = row.GetComponent<HeartHandleButton>();
				btn.AddSelectedCallback(SelectedButton);
				btn.heartHandle = heartHandle;
				
				// The drag component lets a drag that starts on a row scroll the list.
				UIDragScrollView dragScroll = row.AddComponent<UIDragScrollView>();
				dragScroll.scrollView = this.scrollView;
			}

			// Unity's overloaded equality reports a destroyed component as null, and
			// StartCoroutine needs a live object.
			if (this != null)
			{
				StartCoroutine(RefreshGrid());
			}
		}
		
		private void GetFriendList(FBFriend[] friends)
		{
			// The grid check skips building rows when the popup was destroyed while the friend
			// list was loading.
			if (this.grid != null)
			{
				for (int i = 0; i < friends.Length; i++)
				{
					GameObject go = NGUITools.AddChild(this.grid.gameObject, this.prefAsk.gameObject);
					HeartHandleButton btn = go.GetComponent<HeartHandleButton>();
					// The stored id is what AskHeart later sends the request to.
					btn.inviteURL = friends[i].picture.data.url;
					btn.fbId = friends[i].id;
					btn.AddSelectedCallback(SelectedButton);
					
					UIDragScrollView dragScroll = go.AddComponent<UIDragScrollView>();
					dragScroll.scrollView = this.scrollView;
					
					PopupDialog.NormalizeDepths(go);
				}
				
				StartCoroutine(RefreshGrid());
			}
		}

		/// <summary>
		/// Builds the same prefAsk rows as GetFriendList, but from invitable-friend data.
		/// </summary>
		private void GetInvitableFriendList(FBInvitableFriend[] friends)
		{
			if (this.grid != null)
			{
				for (int i = 0; i < friends.Length; i++)
				{
					GameObject go = NGUITools.AddChild(this.grid.gameObject, this.prefAsk.gameObject);
					HeartHandleButton btn = go.GetComponent<HeartHandleButton>();
					
					btn.inviteURL = friends[i].picture.data.url;
					btn.fbId = friends[i].id;
					btn.AddSelectedCallback(SelectedButton);
					
					UIDragScrollView dragScroll = go.AddComponent<UIDragScrollView>();
					dragScroll.scrollView = this.scrollView;
					
					PopupDialog.NormalizeDepths(go);
				}
				
				StartCoroutine(RefreshGrid());
			}
		}
		
		private IEnumerator RefreshGrid()
		{	
			// Waits a tenth of a second so the newly added rows exist before the grid repositions,
			// then waits again before enabling the anchor.
			yield return new WaitForSeconds(0.1f);
			this.grid.repositionNow = true;
			yield return new WaitForSeconds(0.1f);
			this.anchor.enabled = true;
			
			GC.Collect();
		}
		
		/// <summary>
		/// Handles the selection callback of each row. Selecting sets the tick only if every row is
		/// now selected, and always shows accept. Deselecting clears the tick but hides accept only
		/// once no row is still selected. For example, with three selected rows, deselecting one
		/// clears the tick while accept stays visible.
		/// </summary>
		private void SelectedButton(bool select)
		{
			if (select)
			{
				HeartHandleButton[] buttons = this.grid.GetComponentsInChildren<HeartHandleButton>();
				
				if (Array.TrueForAll<HeartHandleButton>(buttons, delegate(HeartHandleButton button) {return button.selected;}))
				{
					this.selectedAll = true;
				}

				buttons = null;
				this.goAccept.SetActive(true);
				GC.Collect();
			}
			else
			{
				this.selectedAll = false;
				
				HeartHandleButton[] buttons = this.grid.GetComponentsInChildren<HeartHandleButton>();
				if (Array.TrueForAll<HeartHandleButton>(buttons, delegate(HeartHandleButton button) {return !button.selected;}))
				{
					this.goAccept.SetActive(false);
				}
				buttons = null;
			}
		}
		
		private void AskHeart(HeartHandleButton[] buttons)
		{
			// Accept is hidden at once so a second press cannot send a duplicate request.
			this.goAccept.SetActive(false);
			
			string[] ids = new string[buttons.Length];
			for (int i = 0; i < buttons.Length; i++)
			{
				ids[i] = buttons[i].fbId;
			}
			
			// The popup dismisses on either result, so a failed send is only logged.
			FBInterface.SendAppRequestDelegate requestResult = delegate(bool success)
			{
				Debug.LogWarning("send request result: " + success);
				this.Dismiss();
			};
			
			FBInterface.SendAppRequest(GameData.GetTranslate("Please send me a heart!"), ids, "heart request", requestResult);
			
		}
		
		/// <summary>
		/// Handles two independent parts: answering friends' requests with a gift, and spending
		/// received gifts as hearts.
		/// </summary>
		private void ReceiveHeart(HeartHandleButton[] giftButtons, HeartHandleButton[] requestButtons)
		{
			this.goAccept.SetActive(false);
			
			if (requestButtons.Length > 0)
			{
				string[] ids = new string[requestButtons.Length];
				for (int i = 0; i < requestButtons.Length; i++)
				{
					ids[i] = requestButtons[i].fbId;
				}
				FBInterface.SendAppRequestDelegate sendRequest = delegate(bool success)
				{
					Debug.LogWarning("send gift result: " + success);
					// Answered requests are deleted only after the gift was sent, so after a
					// failed send they stay on the server.
					if (success)
					{
						for (int i = 0; i < requestButtons.Length; i++)
						{
							var requestId = requestButtons[i].heartHandle.requestId;
							FBInterface.DeleteAppRequest(requestId, delegate(bool deleted) {
								Debug.Log("delete " + requestId + ": " + deleted);
							});
						}
					}
					this.Dismiss();
				};
				FBInterface.SendAppRequest(GameData.GetTranslate("I give you 1 heart!"), ids, "heart gift", sendRequest);
			}
			
			//add heart
			int heartValue;
			int unlimitedHeartSeconds;
			GameData.GetHeart(out heartValue, out unlimitedHeartSeconds);
			// Gifts are capped by the free heart slots. For example, if HEART_MAX were 5, with 3
			// hearts and 4 gifts selected only 2 gift requests are deleted and 2 hearts added; the
			// remaining gifts stay on the server.
			int freeHeartSlots = Constant.Heart.HEART_MAX - heartValue;
			int heartToBeAdd = Mathf.Min(freeHeartSlots, giftButtons.Length);
			for (int i = 0; i < heartToBeAdd; i++)
			{
				FBInterface.DeleteAppRequest(giftButtons[i].heartHandle.requestId, delegate(bool success) {
					// The shared counter is decremented on each reply, and the popup dismisses
					// when it reaches zero.
					heartToBeAdd--;
					if (success)
					{
						GameData.AddHeart(1);
					}
					
					if (heartToBeAdd == 0)
					{
						this.Dismiss();
					}
				});
			}
			
			// Shows the "hearts are full" notice when fewer gifts fit than were selected; a
			// negative count (hearts already above HEART_MAX) skips it. The notice destroys itself
			// when closed.
			if (giftButtons.Length > 0 && heartToBeAdd >= 0 && heartToBeAdd < giftButtons.Length)
			{
				PractiscMorePopup.Create(this.gameObject, GameData.GetTranslate("All hearts are refilled, cannot refill more."), delegate(PopupDialog dialog) {
					Destroy(dialog.gameObject);
				});
			}
		}
		
		#endregion
	}
}
