/*
 * Runs the shop panel. Start clears the cached user data. LoadData then fetches user data and
 * store entries one at a time, and once both are present it runs DisplayItems inside a temporarily
 * reset scroll clip. DisplayItems makes a coin cell for each entry except indices 8 and 9, and
 * wires each cell to ButtonItem. ButtonItem runs the purchase and grants the reward. Create keeps
 * at most one live panel through a static field, which OnDestroy clears.
 */
using System.Collections;
using System;

using Popup;

namespace Shop {
	public class StoreUiHandler : UnityEngine.MonoBehaviour{

		private System.Action<StoreUiHandler> destroyCallback = obj => {};

		[UnityEngine.SerializeField]
		private UIPanel rootPanel;

		[UnityEngine.SerializeField]
		private UIGrid grid;
		[UnityEngine.SerializeField]
		private UILabel lCoin;

		[UnityEngine.SerializeField]
		private UIPanel scrollPanel;


		private UserData dataUser;
		private LocalData.StoreData[] dataStore;

		private static StoreUiHandler staticStore = null;

		private void Start(){
			ClearData();
			LoadData(DisplayItems);
			// Child panels get the root depth added to their own, so they keep their order
			// relative to the root. For example, root depth 10 turns child depth 2 into 12.
			var children = rootPanel.GetComponentsInChildren<UIPanel>();
			foreach(var panel in children)
			{
				if(panel != rootPanel)
				{
					panel.depth += rootPanel.depth;
				}
			}
		}
		void OnDestroy () {
			staticStore = null;
		}

		private void ClearData()
		{
			UserData.Clear();
			dataUser = null;
		}

		private void LoadData(System.Action callback)
		{
			// Each branch loads one missing piece and then calls LoadData again from its callback.
			// The final branch therefore runs only when both user and store data are cached.
			if(dataUser == null)
				UserData.GetData( user => {
				dataUser = user;
				LoadData(callback);
			});
			else if (dataStore == null)
				LocalData.StoreData.GetData(stores => {
				dataStore = stores;
				LoadData(callback);
			});
			else 
			{
				// Layout runs with the panel at x 0 and the clip width set to the screen aspect
				// times 768. Afterwards the position and clip offset are put back, but the new
				// width stays. A 1920x1080 screen gives a width of about 1365.3.
				UnityEngine.Vector3 pos = scrollPanel.transform.localPosition;
				UnityEngine.Vector4 oldSize = scrollPanel.clipRange;
				UnityEngine.Vector3 newPos = scrollPanel.transform.localPosition;
				newPos.x = 0;
				scrollPanel.transform.localPosition = newPos;
				UnityEngine.Vector4 newSize = scrollPanel.clipRange;
				newSize.x = 0;
				newSize.z = ((float)UnityEngine.Screen.width / UnityEngine.Screen.height) * 768f;
				scrollPanel.clipRange = newSize;
				scrollPanel.Refresh();
				if(callback != null)
					callback();
				
				scrollPanel.transform.localPosition = pos;
				oldSize.z = newSize.z;
				scrollPanel.clipRange = oldSize;
			}
		}
		private void DisplayItems()
		{
			//Item
			int i=0;
			int index = 1;
			for(; i < dataStore.Length; i++)
			{
				var data = dataStore[i];
				UnityEngine.GameObject prefab = null;
				switch(data.idIndex)
				{
				case 8:
				case 9:
					continue;
				default:
					prefab = UnityEngine.Resources.Load<UnityEngine.GameObject>("prefabs/Shop/item_base_coins");
					break;
				}
				var ui = NGUITools.AddChild(grid.gameObject, prefab).GetComponent<StoreItemUi>();
				// Names are zero-padded running numbers (001, 002, ...), so their name order
				// matches their creation order.
				ui.name = string.Format("{0:000}", index++);
				ui.SetStoreData(data);
				ui.SetButtonResponse(ButtonItem);
			}

			var gridCollider = grid.GetComponent<UnityEngine.BoxCollider>();
			UnityEngine.Vector3 colliderSize = gridCollider.size;
			UnityEngine.Vector3 colliderCenter = gridCollider.center;
			// The collider is one cell width per store entry and is centred at half that width.
			// For example, 5 entries at 200 give a width of 1000 and a centre of 500.
			colliderSize.x = grid.cellWidth*dataStore.Length;
			colliderCenter.x = colliderSize.x/2;
			gridCollider.size = colliderSize;
			gridCollider.center = colliderCenter;
			
			grid.Reposition();
			grid.GetComponent<UIAnchor>().enabled = true;
			
			DisplayUserCoin();
			
		}
		private void ButtonBack()
		{
			destroyCallback.Invoke(this);			
			Destroy(this.gameObject);
		}
		
		//purchase
		private void ButtonItem(StoreItemUi ui)
		{
			// This flag is shared by the popup dismissal and the purchase result. Whichever comes
			// first clears it, so a cancellation is reported at most once.
			bool continueProcress = true;
			var dialog = LoadingPopup.Create(rootPanel.gameObject, GameData.GetTranslate ("Loading..."), false, temp => {
				if(continueProcress)
				{
					UserCancelledRequest();
					continueProcress = false;
				}
				Destroy(temp.gameObject);
			});
			LocalData.StoreData.Purchase(ui.data, (data, isSuccess) => {
				continueProcress = false;
				if(isSuccess)
				{
					int temp;
					// Every success path uses this. It closes the success popup, drops the cached
					// user data, reloads it, and then refreshes only the coin label.
					PopupDialog.DialogDidDismissDelegate del = successDialog =>
					{
						Destroy(successDialog.gameObject);
						ClearData();
						LoadData(DisplayUserCoin);
					};
					switch (data.idIndex)
					{
					case 10: //moremove
						// Hearts are granted locally, with no further request.
						GameData.AddHeart(Constant.Heart.HEART_MAX);
						dialog.Close();
						PractiscMorePopup.Create(gameObject, GameData.GetTranslate("purchase success"), del);
						break;
					case 9:
						UserItemData.AddItemData(Constant.ITEMID.IT103, success => {
							dialog.Close();
							if(success)
							{
								PractiscMorePopup.Create(gameObject, GameData.GetTranslate("purchase success"), del);
							}
							else
							{
								UnknownError();
							}
						});
						break;
					case 8: //startpack
						// Items are granted one at a time in this order, and repeated IDs are
						// granted again.
						Constant.ITEMID[] addedItem = {
							Constant.ITEMID.IT103, Constant.ITEMID.IT100, Constant.ITEMID.IT003, Constant.ITEMID.IT004,
							Constant.ITEMID.IT100, Constant.ITEMID.IT003, Constant.ITEMID.IT004
						};
						Action<int> AddItemAction = null;
						// The variable is declared null first so the lambda can call itself. Each
						// success moves on one index, and the first failure ends the chain without
						// undoing earlier grants.
						AddItemAction = index => {
							if(index >= addedItem.Length)
							{
								dialog.Close();
								PractiscMorePopup.Create(gameObject, GameData.GetTranslate("purchase success"), del);
							}
							else
								UserItemData.AddItemData(addedItem[index], success => {
									if(success)
									{
										AddItemAction(index+1);
									}
									else
									{
										dialog.Close();
										UnknownError();
									}
								});
						};
						AddItemAction(0);
						break;
					default: //coin
						temp = data.coin;
						// The coin reward is added to the cached user and then saved. For example,
						// 500 coins on 1,200 gives 1,700.
						dataUser.coin += (uint)temp;
						if(dataUser.Save())
						{
							PractiscMorePopup.Create(gameObject, GameData.GetTranslate("purchase success"), del);
						}
						else
						{
							UnknownError();
						}
						dialog.Dismiss();
						break;
					}
				}
				else
				{
					if(continueProcress)
					{
						dialog.Dismiss();
						UnknownError();
					}
					else
					{
						dialog.Dismiss();
						paiderror();
					}
				}
			});
		}
		private void DisplayUserCoin()
		{
			lCoin.text = string.Format ("{0:#,###,##0}", dataUser.coin);
		}
		
		private void UserCancelledRequest()
		{

			PractiscMorePopup.Create(rootPanel.gameObject, GameData.GetTranslate("User cancelled the request."), dialog => {
					Destroy(dialog.gameObject);
			});
		}
		private void paiderror()
		{
			
			// Shows the last error text recorded by InAppManager instead of a translated message.
			PractiscMorePopup.Create(rootPanel.gameObject, InAppManager.lasterror, temp => {
					Destroy(temp.gameObject);
			});
		}
		
		private void UnknownError()
		{
			PractiscMorePopup.Create(rootPanel.gameObject, GameData.GetTranslate("Purchase error.  Please Try again Later"), dialog => {
					Destroy(dialog.gameObject);
			});
		}

		/// <summary>
		/// Waits one frame before calling the callback, then forces a garbage collection.
		/// </summary>
		private IEnumerator Reload(System.Action callback)
		{
			yield return null;
			callback();
			System.GC.Collect();
		}

		public static StoreUiHandler Create(UnityEngine.GameObject parent, System.Action<StoreUiHandler> callback)
		{
			// The panel is loaded only when none exists. A later call returns the existing panel
			// and does not register its callback.
			if(staticStore == null){
				var prefab = UnityEngine.Resources.Load<UnityEngine.GameObject>("Shop/StorePanel");
				var storeObject = NGUITools.AddChild(parent, prefab);
				var store = storeObject.GetComponent<StoreUiHandler>();
				store.destroyCallback += callback;
				staticStore = store;
			}
			return staticStore;
		}
	}
}
