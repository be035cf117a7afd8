/*
 * Runs a coin shop screen in Unity with NGUI. It fetches user, item, equipment and store-pack data
 * through a chain of asynchronous callbacks, then fills a horizontal grid with one cell per
 * purchasable entry for the chosen tab. LoadData fills one null field per callback and calls
 * itself again until every field is set, then fits the scroll panel and starts the Display
 * coroutine passed to it. Tab taps and equipment purchases go through ButtonSwitch, which destroys
 * the current cells and reruns LoadData a frame later via Reload. A single live instance is kept
 * in a static field by Create and cleared by ButtonBack, and a tutorial mode walks the player
 * through buying one item with arrow prompts.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Popup;
using BackpackModule;

namespace Shop
{
	public class ShopUiHandler : MonoBehaviour
	{
		/// <summary>
		/// Selects which tab is shown; SwitchButton reads it to decide which object of each tab's
		/// button pair is active.
		/// </summary>
		private enum Page
		{
			Item,
			Cloth,
			Head,
		}

		/// <summary>
		/// Parent for every popup this shop opens; Start also adds its depth to the depth of each
		/// nested panel.
		/// </summary>
		[SerializeField]
		private UIPanel		rootPanel = null;
		[SerializeField]
		private GameObject	btnClose = null;

		/// <summary>
		/// Holds the generated cells. Its BoxCollider is resized to cellWidth times the cell count
		/// in each Display coroutine, and it needs a UIAnchor that the coroutines enable after
		/// layout.
		/// </summary>
		[SerializeField]
		private UIGrid		grid = null;
		[SerializeField]
		private UILabel		lCoin = null;
		[SerializeField]
		private UIPanel		scrollPanel = null;

		/// <summary>
		/// Each tab array holds two objects. Index 0 is active while that tab is not shown and is
		/// the key ButtonSwitch expects; index 1 is active while it is.
		/// </summary>
		[SerializeField]
		private GameObject	btnRoot = null;
		[SerializeField]
		private GameObject[]	btnItem = null;
		[SerializeField]
		private GameObject[]	btnCloth = null;
		[SerializeField]
		private GameObject[]	btnHead = null;

		/// <summary>
		/// A null array means not yet loaded. LoadData fetches them in the order user, items,
		/// heads, cloths, store, and ClearData nulls all of them except dataStore.
		/// </summary>
		private EqHeadData[]		dataHeads = null;
		private EqClothData[]		dataCloths = null;
		private ItemListData[]		dataItems = null;
		private LocalData.StoreData[]	dataStore;
		private UserData			dataUser = null;

		/// <summary>
		/// Scroll state saved before a rebuild after buying equipment. Vector4.zero means nothing
		/// to restore, and the Display coroutines reset both after applying them once.
		/// </summary>
		private Vector4			scrollViewRange = Vector4.zero;
		private Vector3			scrollViewPos = Vector3.zero;

		private Page			page;
		/// <summary>
		/// Starts as an empty lambda so ButtonBack can call it without a null check, and Create
		/// appends the caller's callback with +=.
		/// </summary>
		private System.Action<ShopUiHandler>	destroyCallback = (ShopUiHandler obj) => {};

		/// <summary>
		/// Set by Create or CreateWithTutorial right after the prefab is added. Unity runs Start
		/// later, before the first frame update, so the sort choice in LoadData already sees the
		/// final value.
		/// </summary>
		public bool isTutorial { get; private set; }
		/// <summary>
		/// The one live shop; Create returns it instead of adding a second panel, and ButtonBack
		/// sets it back to null.
		/// </summary>
		private static ShopUiHandler	staticShop = null;

		private void Update()
		{
		}

		private void Start()
		{
			ClearData();
			LoadData(DisplayItems);

			// A scene named Shop means the shop was opened as its own scene; then audio follows
			// this transform and the main menu track plays. ButtonBack makes the same check to
			// decide how to leave.
			if (Application.loadedLevelName == "Shop") {
				MajorAudio.SetFollowing( transform );
				MajorAudio.PlayBGM( Constant.SoundTrack.MainMenuBG );
			} else
			{
				
			}

			// Offset every nested panel by the root depth so child panels keep drawing above the
			// root; for example, a root at depth 10 and a child at 2 gives the child 12.
			var panels = rootPanel.GetComponentsInChildren<UIPanel>();
			foreach (var panel in panels)
			{
				if (panel != rootPanel)
				{
					panel.depth += rootPanel.depth;
				}
			}
		}

		/// <summary>
		/// Forces the next LoadData to refetch user, item and equipment data. dataStore is left as
		/// is, so store packs are fetched once per instance.
		/// </summary>
		private void ClearData()
		{
			UserData.Clear();
			ItemListData.Clear();

			dataHeads = null;
			dataCloths = null;
			dataItems = null;
			dataUser = null;
		}

		/// <summary>
		/// Fills the first null field with one asynchronous fetch and calls itself from that
		/// fetch's callback, so each call loads at most one source and the chain ends when none is
		/// null. Only then does it reset the scroll panel and start the callback as a coroutine.
		/// When all data is already set, as on a plain tab switch, it goes straight to the layout
		/// step.
		/// </summary>
		private void LoadData(System.Func<IEnumerator> callback)
		{
			if (dataUser == null) {
				UserData.GetData((UserData user) => 
				{
					dataUser = user;
					LoadData(callback);
				});
			}
			else if (dataItems == null) {
				ItemListData.GetItemList((ItemListData[] items)=>{
					// Drop entries with a buyValue of 0. The loop runs backwards so RemoveAt never
					// shifts an index still to be visited.
					List<ItemListData>	buyable = new List<ItemListData>(items);
					for (int index=buyable.Count-1; index>=0; index--) {
						if (buyable[index].buyValue == 0) {
							buyable.RemoveAt(index);
						}
					}

					dataItems = buyable.ToArray();
					// The tutorial order puts IT001 ahead of every other item; otherwise
					// Consumable items lead.
					if (isTutorial) {
						Array.Sort(dataItems, new SortItemDataTutorial());
					} else {
						Array.Sort(dataItems, new SortItemData());
					}
					
					LoadData(callback);
				});
			}
			else if (dataHeads == null) {
				// Keep only heads that are not unlocked yet, so a bought head drops out of the
				// list on the next load. The unlocked ids are fetched first and each head is
				// checked against them with Array.Exists.
				GameData.GetUnlockedHeadSlot((EQ_HEAD[] unlocked)=>{
					EqHeadData.GetData((EqHeadData[] allHeads)=>{
						List<EqHeadData>	lockedHeads = new List<EqHeadData>(allHeads);
						for (int i=lockedHeads.Count-1; i>=0; i--) {
							if (Array.Exists(unlocked, (EQ_HEAD unlockedId)=>{ return lockedHeads[i].id == unlockedId; })) {
								lockedHeads.RemoveAt(i);
							}
						}
						dataHeads = lockedHeads.ToArray();
						Array.Sort(dataHeads, new SortHeadData());
						LoadData(callback);
					});
				});
			}
			else if (dataCloths == null) {
				// Same filter for cloths, but with no sort, so they keep the order
				// EqClothData.GetData returns.
				GameData.GetUnlockedClothSlot((EQ_CLOTH[] unlocked)=>{
					EqClothData.GetData((EqClothData[] allCloths)=>{
						List<EqClothData>	lockedCloths = new List<EqClothData>(allCloths);
						for (int i=lockedCloths.Count-1; i>=0; i--) {
							if (Array.Exists(unlocked, (EQ_CLOTH unlockedId)=>{ return lockedCloths[i].id == unlockedId; })) {
								lockedCloths.RemoveAt(i);
							}
						}
						dataCloths = lockedCloths.ToArray();
						LoadData(callback);
					});
				});
			}
			else if (dataStore == null)
			{
				LocalData.StoreData.GetData((LocalData.StoreData[] stores) => 
				{
					dataStore = stores;
					LoadData(callback);
				});
			}
			else {
				// Scroll back to the start horizontally and widen the clip range to the screen
				// aspect at a height of 768; for example, a 1136 by 640 screen gives 1136 / 640 *
				// 768 = 1363.2.
				Vector3 position = scrollPanel.transform.localPosition;
				position.x = 0;
				scrollPanel.transform.localPosition = position;

				var range = scrollPanel.clipRange;
				range.x = 0;
				var width = (float)Screen.width;
				var height = (float)Screen.height;
				range.z = width / height * 768.0f;	//	768 = standard clipping panel height
				scrollPanel.clipRange = range;
				
				scrollPanel.Refresh();

				if (callback != null)
				{
					StartCoroutine(callback());
				}
			}
		}

		/// <summary>
		/// Builds the Item tab: one heart cell, one coin-pack cell for each store entry with
		/// idIndex 8 or 9, then one cell per buyable item. Items with a stage above 0 use the long
		/// prefab, and all others use the short one.
		/// </summary>
		private IEnumerator DisplayItems()
		{
			page = Page.Item;
			SwitchButton();

			yield return new WaitForSeconds(0.3f);

			int counter = 1;

			// Group separators with at least one digit: 1234567 shows as 1,234,567 and 0 as 0.
			lCoin.text = string.Format("{0:#,###,##0}", dataUser.coin);
			UIAnchor anchor = grid.GetComponent<UIAnchor>();

			{
				GameObject prefab = Resources.Load("prefabs/Shop/item_base_short") as GameObject;
				ShopItemShortUi item = NGUITools.AddChild(grid.gameObject, prefab).GetComponent<ShopItemShortUi>();

				// Names are zero-padded to three digits, so 1, 2 and 10 become 001, 002 and 010
				// and sort by name in creation order up to 999.
				item.name = string.Format("{0:000}", counter++);
				item.SetHeart(true);
				item.itemName = GameData.GetTranslate("Heart");
				item.desc = GameData.GetTranslate("Heart description");
				item.cost = Constant.Heart.HEART_COST;
				item.SetButtonResponse(ButtonHeart);
			}

            for (int index = 0; index < dataStore.Length; ++index)
            {
                var data = dataStore[index];
                GameObject resource = null;
                
                // Only idIndex 8 and 9 get a cell; continue skips every other pack without using
                // up a counter value.
                switch (data.idIndex)
                {
                    case 8:
                    case 9:
                        resource = Resources.Load("prefabs/Shop/item_base_coins_long") as GameObject;
                        break;
                    default:
                        continue;
                }

                StoreItemUi longItem = NGUITools.AddChild(grid.gameObject, resource).GetComponent<StoreItemUi>();
    
                longItem.name = string.Format("{0:000}", counter++);
                longItem.SetStoreData( data );
                longItem.SetButtonResponse(ButtonItem);
            }


			foreach (var data in dataItems) {
				ShopItemShortUi item = null;

				if (data.stage > 0) {
					GameObject prefab = Resources.Load("prefabs/Shop/item_base_long") as GameObject;
					ShopLongItemUi longItem = NGUITools.AddChild(grid.gameObject, prefab).GetComponent<ShopLongItemUi>();
					longItem.stage = data.stage;
					item = longItem;
				} else {
					GameObject prefab = Resources.Load("prefabs/Shop/item_base_short") as GameObject;
					item = NGUITools.AddChild(grid.gameObject, prefab).GetComponent<ShopItemShortUi>();
				}
				
				item.name = string.Format("{0:000}", counter++);
				item.SetItemId(data.itemId);
				item.itemName = data.name;
				item.desc = data.function;
				item.cost = data.buyValue;
				item.SetButtonResponse(ButtonItem);
			}

			Vector3 size = grid.GetComponent<BoxCollider>().size;
			// counter - 1 cells were made: the heart, the store packs and dataItems.
			size.x = grid.cellWidth * (counter - 1);
			grid.GetComponent<BoxCollider>().size = size;
			Vector3 pos = grid.GetComponent<BoxCollider>().center;
			// Centre the collider at half its width so it spans from 0 to size.x; with a cellWidth
			// of 200 and five cells it is 1000 wide with its centre at 500.
			pos.x = size.x / 2;
			grid.GetComponent<BoxCollider>().center = pos;

			grid.Reposition();
			anchor.enabled = true;

			// Restore the scroll state saved before a rebuild one frame after layout, then zero it
			// so it applies only once.
			yield return null;
			if (scrollViewRange != Vector4.zero) {
				scrollPanel.clipRange = scrollViewRange;
				scrollPanel.transform.localPosition = scrollViewPos;
				scrollViewRange = Vector4.zero;
				scrollViewPos = Vector3.zero;
			}

			// The tutorial starts a further frame later, once every cell exists.
			yield return null;
			if (isTutorial) {
				DisplayTutorial();
			}
		}

		/// <summary>
		/// Builds a chain of six steps, each one an arrow prompt whose tap runs the next step: tap
		/// IT001, open its quantity popup, press btn_no_add, press btn_ok, confirm, then leave. The
		/// text set follows the game language, and English is used for any language other than the
		/// two Chinese ones.
		/// </summary>
		private void DisplayTutorial()
		{
			string[] texts = null;
			switch (GameData.GetLanguage()) {
				case Constant.Language.CNS:
					texts = new string[]
					{
						"选择想购买的物品",
						"输入购物数量",
						"点击购买",
						"点击确定",
						"离开商店",
					};
					break;
				case Constant.Language.CN:
					texts = new string[]
					{
						"選擇想購買的物品",
						"輸入購物數量",
						"點擊購買",
						"點擊確定",
						"離開商店",
					};
					break;
				default:
					texts = new string[]
					{
						"Tap on what you want to buy.",
						"Select quantity.",
						"Tap to buy.",
						"Confirm to buy.",
						"Quit the shop.",
					};
					break;
			}

			ShopItemShortUi[] itemUis = grid.GetComponentsInChildren<ShopItemShortUi>(true);
			// Search all short and long item cells, including inactive ones, for the IT001 entry.
			ShopItemShortUi itemUi = Array.Find(itemUis, (ShopItemShortUi ui)=>{ return ui.itemId == Constant.ITEMID.IT001; });
			UIButtonMessage itemButton = itemUi.GetComponentInChildren<UIButtonMessage>();

			int index = 0;
			System.Action[] functionCall = null;
			functionCall = new System.Action[] 
			{
				() => {
					// In each tutorial step, texts[index++] is evaluated before
					// functionCall[index], so step n shows text n and hands step n+1 to the arrow.
					// For example, the first call reads text 0 and chains to functionCall[1]. The
					// last step has no text and only closes the shop.
					TutorialArrow.Create(this.gameObject, itemButton.transform.position, 0.7f, texts[index++], functionCall[index]);
				},
				() => {
					// This step opens the quantity popup itself through ButtonItem instead of
					// waiting for a real tap, then looks the popup up by type.
					ButtonItem(itemUi);

					ShopQuantityPopup dialog = FindObjectOfType<ShopQuantityPopup>();
					// Buttons inside popups are found by GameObject name among all children,
					// inactive ones included, so the tutorial depends on children named btn_no_add
					// and btn_ok.
					Transform button = Array.Find<Transform>(dialog.GetComponentsInChildren<Transform>(true), (Transform child)=>{ return child.name == "btn_no_add"; });
					TutorialArrow.Create(dialog.gameObject, button.position, 0.6f, texts[index++], TutorialArrow.Direction.RIGHT, functionCall[index]);
				},
				() => {
					ShopQuantityPopup dialog = FindObjectOfType<ShopQuantityPopup>();
					Transform button = Array.Find<Transform>(dialog.GetComponentsInChildren<Transform>(true), (Transform child)=>{ return child.name == "btn_ok"; });
					TutorialArrow.Create(dialog.gameObject, button.position, 0.7f, texts[index++], TutorialArrow.Direction.LEFT, functionCall[index]);
				},
				() => {
					ShopQuantityPopup dialog = FindObjectOfType<ShopQuantityPopup>();
					// Runs the quantity popup's success action from code, then expects a
					// ConfirmPopup to be found by type.
					dialog.ButtonSuccss(null);

					ConfirmPopup confirmDialog = FindObjectOfType<ConfirmPopup>();
					Transform button = Array.Find<Transform>(confirmDialog.GetComponentsInChildren<Transform>(true), (Transform child)=>{ return child.name == "btn_ok"; });
					TutorialArrow.Create(confirmDialog.gameObject, button.position, 0.7f, texts[index++], TutorialArrow.Direction.LEFT, functionCall[index]);
				},
				() => {
					ConfirmPopup dialog = FindObjectOfType<ConfirmPopup>();
					dialog.ButtonSuccss(null);
					TutorialArrow.Create(this.gameObject, btnClose.transform.position + new Vector3(0.1f, 0.1f, 0), 0.7f, texts[index++], functionCall[index]);
				},
				() => {
					// The last step leaves the shop exactly as the close button does.
					this.ButtonBack();
				},
			};
			functionCall[0]();
		}

		/// <summary>
		/// Same layout as DisplayItems for the locked heads, with no heart or store cells and no
		/// tutorial. The collider width uses dataHeads.Length because every head gets exactly one
		/// cell.
		/// </summary>
		private IEnumerator DisplayHead()
		{
			page = Page.Head;
			SwitchButton();

			yield return new WaitForSeconds(0.3f);

			lCoin.text = string.Format("{0:#,###,##0}", dataUser.coin);

			foreach (var data in dataHeads) {
				ShopItemShortUi item = null;
				if (data.stage > 0) {
					GameObject prefab = Resources.Load("prefabs/Shop/item_base_long") as GameObject;
					ShopLongItemUi longItem = NGUITools.AddChild(grid.gameObject, prefab).GetComponent<ShopLongItemUi>();
					longItem.stage = data.stage;
					item = longItem;
				} else {
					GameObject prefab = Resources.Load("prefabs/Shop/item_base_short") as GameObject;
					item = NGUITools.AddChild(grid.gameObject, prefab).GetComponent<ShopItemShortUi>();
				}
				
				item.SetHeadId(data.id);
				item.itemName = data.name;
				item.desc = data.function;
				item.cost = data.cost;
				item.SetButtonResponse(ButtonHead);
			}

			Vector3 size = grid.GetComponent<BoxCollider>().size;
			size.x = grid.cellWidth * dataHeads.Length;
			grid.GetComponent<BoxCollider>().size = size;
			Vector3 pos = grid.GetComponent<BoxCollider>().center;
			pos.x = size.x / 2;
			grid.GetComponent<BoxCollider>().center = pos;

			grid.Reposition();
			grid.GetComponent<UIAnchor>().enabled = true;

			yield return null;
			if (scrollViewRange != Vector4.zero) {
				scrollPanel.clipRange = scrollViewRange;
				scrollPanel.transform.localPosition = scrollViewPos;
				scrollViewRange = Vector4.zero;
				scrollViewPos = Vector3.zero;
			}
		}

		/// <summary>
		/// Same as DisplayHead for cloths, with each cell wired to ButtonCloth.
		/// </summary>
		private IEnumerator DisplayCloth()
		{
			page = Page.Cloth;
			SwitchButton();

			yield return new WaitForSeconds(0.3f);

			lCoin.text = string.Format("{0:#,###,##0}", dataUser.coin);

			foreach (var data in dataCloths) {
				ShopItemShortUi item = null;
				if (data.stage > 0) {
					GameObject prefab = Resources.Load("prefabs/Shop/item_base_long") as GameObject;
					ShopLongItemUi longItem = NGUITools.AddChild(grid.gameObject, prefab).GetComponent<ShopLongItemUi>();
					longItem.stage = data.stage;
					item = longItem;
				} else {
					GameObject prefab = Resources.Load("prefabs/Shop/item_base_short") as GameObject;
					item = NGUITools.AddChild(grid.gameObject, prefab).GetComponent<ShopItemShortUi>();
				}
				
				item.SetClothId(data.id);
				item.itemName = data.name;
				item.desc = data.function;
				item.cost = data.cost;
				item.SetButtonResponse(ButtonCloth);
			}

			Vector3 size = grid.GetComponent<BoxCollider>().size;
			size.x = grid.cellWidth * dataCloths.Length;
			grid.GetComponent<BoxCollider>().size = size;
			Vector3 pos = grid.GetComponent<BoxCollider>().center;
			pos.x = size.x / 2;
			grid.GetComponent<BoxCollider>().center = pos;

			grid.Reposition();
			grid.GetComponent<UIAnchor>().enabled = true;

			yield return null;
			if (scrollViewRange != Vector4.zero) {
				scrollPanel.clipRange = scrollViewRange;
				scrollPanel.transform.localPosition = scrollViewPos;
				scrollViewRange = Vector4.zero;
				scrollViewPos = Vector3.zero;
			}
		}

		/// <summary>
		/// Shows index 1 of the current tab's pair and index 0 of the other two tabs, so each tab
		/// has one visible object.
		/// </summary>
		private void SwitchButton()
		{
			btnRoot.SetActive(false);

			btnItem[0].SetActive(page != Page.Item);
			btnItem[1].SetActive(page == Page.Item);
			
			btnHead[0].SetActive(page != Page.Head);
			btnHead[1].SetActive(page == Page.Head);
			
			btnCloth[0].SetActive(page != Page.Cloth);
			btnCloth[1].SetActive(page == Page.Cloth);
			
			btnRoot.SetActive(true);
		}

		/// <summary>
		/// Runs the destroy callback before leaving. It then loads MainMenu when the shop is its
		/// own scene, or otherwise destroys only this panel. Clearing staticShop lets the next
		/// Create build a fresh shop.
		/// </summary>
		private void ButtonBack()
		{
			destroyCallback(this);

			if (Application.loadedLevelName == "Shop") {
				Application.LoadLevel("MainMenu");
			} else {
				UnityEngine.Object.Destroy(gameObject);
			}
			
			staticShop = null;
		}

		/// <summary>
		/// Opens the store over this panel. When the store closes, user data is fetched again and
		/// the coin label updated; dataUser stays null until that fetch returns.
		/// </summary>
		private void ButtonAddCoin()
		{
			StoreUiHandler.Create(this.gameObject, (StoreUiHandler handler) => {
				dataUser = null;

				UserData.GetData((UserData user) =>
				{
					dataUser = user;
					lCoin.text = string.Format("{0:#,###,##0}", dataUser.coin);
				});
			});
		}

		/// <summary>
		/// goButton must be btnItem[0], btnHead[0] or btnCloth[0]; any other object makes the
		/// dictionary lookup throw. Cells are destroyed here, but Destroy takes effect only at the
		/// end of the frame, so Reload waits a frame before building the new page.
		/// </summary>
		private void ButtonSwitch(GameObject goButton)
		{
			var btnItems = grid.GetComponentsInChildren<ShopItemShortUi>(true);
			var btnLongItems = grid.GetComponentsInChildren<StoreItemLongUi>(true);
			
			for (int index=btnItems.Length-1; index>=0; index--) {
				Destroy(btnItems[index].gameObject);
			}
			for (int index=btnLongItems.Length-1; index>=0; index--) {
				Destroy(btnLongItems[index].gameObject);
			}

			Resources.UnloadUnusedAssets();
			System.GC.Collect();

			var action = new System.Collections.Generic.Dictionary<GameObject, System.Action>() {
				{ btnItem[0], () => LoadData(()=>DisplayItems()) },
				{ btnHead[0], () => LoadData(()=>DisplayHead()) },
				{ btnCloth[0], () => LoadData(()=>DisplayCloth()) },
			};

			StartCoroutine(Reload(action[goButton]));
		}

		/// <summary>
		/// Opens the quantity popup for the tapped item and passes isTutorial along. When it
		/// closes, UserData.Clear runs and user data is fetched again; the popup is destroyed only
		/// after the new coin total is shown.
		/// </summary>
		private void ButtonItem(Shop.ShopItemShortUi ui)
		{
			ShopQuantityPopup.CreateWithItem(rootPanel.gameObject, ui.itemId, isTutorial, (PopupDialog dialog) => 
			{
				dataUser = null;
				UserData.Clear();

				UserData.GetData((UserData user) => 
				{
					dataUser = user;
					lCoin.text = string.Format("{0:#,###,##0}", dataUser.coin);
					Destroy(dialog.gameObject);
				});
			});
		}

		/// <summary>
		/// Buys a store pack behind a loading popup. continueProcress is true while the purchase is
		/// pending. Dismissing the loading popup in that state shows the cancel message once, and
		/// the purchase callback sets the flag to false so a later dismiss shows nothing.
		/// </summary>
		private void ButtonItem(StoreItemUi ui)
		{
		    bool continueProcress = true;

			var dialog = LoadingPopup.Create(rootPanel.gameObject, GameData.GetTranslate("Loading..."), false, (PopupDialog temp) =>
			{
				if ( continueProcress )
				{
					UserCancelledRequest();
					continueProcress = false;
				}

				Destroy(temp.gameObject);
			});

			LocalData.StoreData.Purchase(ui.data, (LocalData.StoreData data, bool sucess) => 
			{
				continueProcress = false;

				if (sucess)
				{
                    PopupDialog.DialogDidDismissDelegate del = (PopupDialog successDialog) =>
                    {
                        Destroy(successDialog.gameObject);
                    };

                    // idIndex picks the reward: 10 adds HEART_MAX hearts, 9 grants one IT103, 8
                    // grants the seven-item bundle, and any other value adds data.coin to the
                    // user's coins.
                    switch ( data.idIndex )
                    {
                    case 10:    // heart
                        {
                            GameData.AddHeart(Constant.Heart.HEART_MAX);
                            dialog.Close( );
                            PractiscMorePopup.Create(gameObject, GameData.GetTranslate("purchase success"), del );
                        }
                        break;
                    case 9:
                        UserItemData.AddItemData(Constant.ITEMID.IT103, (bool success) =>
                        {
                            dialog.Close( );
                            if (success)
                            {
                                PractiscMorePopup.Create(gameObject, GameData.GetTranslate("purchase success"), del);
                            }
                            else
                            {
                                UnknownError();
                            }
                        });

                        break;
                    case 8:
                        {
                            var addedItem = new Constant.ITEMID[] {
						        Constant.ITEMID.IT103, // coin
						        Constant.ITEMID.IT100, //  super boomr
						        Constant.ITEMID.IT003, // shield
						        Constant.ITEMID.IT004, // boot
						        Constant.ITEMID.IT100, //  super boomr
						        Constant.ITEMID.IT003, // shield
						        Constant.ITEMID.IT004, // boot
					        };

                            System.Action<int> AddItemAction = null;

                            // Grants the bundle one item at a time, starting the next grant only
                            // from the previous success callback. The first failure closes the
                            // loading popup and shows the error, and no earlier grant is undone
                            // here.
                            AddItemAction = ((int index) =>
                            {
                                if ( index >= addedItem.Length )
                                {
                                    dialog.Close( );
                                    PractiscMorePopup.Create(gameObject, GameData.GetTranslate("purchase success"), del);
                                } else
                                { 
                                    UserItemData.AddItemData(addedItem[index], (bool success) =>
                                    {
                                        if (success)
                                        {
                                            AddItemAction( index + 1 );
                                        }
                                        else
                                        {
                                            dialog.Close();
                                            UnknownError();
                                        }
                                    });
                                }
                            });

                            AddItemAction( 0 );
                        }
                        break;
                    default:    // others
                        // Adds the pack's coins to the local user data and saves it with the
                        // synchronous Save overload, which reports success as a bool.
                        int coin = data.coin;
                        dataUser.coin += (uint)coin;
      
                        if (dataUser.Save())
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
				else if ( continueProcress )
				{
					dialog.Dismiss();
					UnknownError();
				}
				else
				{
					dialog.Dismiss();
					PaidError();
				}
			});
			
		}

		/// <summary>
		/// Same refresh-on-close flow as the item version of ButtonItem, for the heart quantity
		/// popup.
		/// </summary>
		private void ButtonHeart(Shop.ShopItemShortUi ui)
		{
			ShopQuantityPopup.CreateWithHeart(rootPanel.gameObject, (PopupDialog dialog) => 
			{
				dataUser = null;
				UserData.Clear();

				UserData.GetData((UserData user) => 
				{
					dataUser = user;
					lCoin.text = string.Format("{0:#,###,##0}", dataUser.coin);
					Destroy(dialog.gameObject);
				});
			});
		}

		/// <summary>
		/// Shows the not-enough-money popup when the cost exceeds the coins held; otherwise it asks
		/// for confirmation. After a successful save it unlocks the head, clears all data and
		/// records the scroll state, then rebuilds the Head tab through ButtonSwitch, so the bought
		/// head is gone and the view stays where it was.
		/// </summary>
		private void ButtonHead(Shop.ShopItemShortUi ui)
		{
			if (ui.cost > dataUser.coin) {
				NotEnoughMoney();
			} else {
				ConfirmBuy(ui.itemName, (ConfirmPopup dialog, bool result)=> {
					if (result == false) {
						dialog.Dismiss();
					}
					else {
						// The coins are taken off the local copy before Save and given back if it
						// fails. The unlock and the reload happen only when the save succeeds.
						dataUser.coin -= (uint)ui.cost;
						dataUser.Save((bool success)=>{
							if (success) {
								GameData.UnlockHeadSlot(ui.headId);
								ClearData();
								scrollViewRange = scrollPanel.clipRange;
								scrollViewPos = scrollPanel.transform.localPosition;
								ButtonSwitch(btnHead[0]);
							}
							else {
								dataUser.coin += (uint)ui.cost;
								UnknownError();
							}
							dialog.Dismiss();
						});
					}
				});
			}
		}

		/// <summary>
		/// Same flow as ButtonHead for cloths: on a successful save it unlocks clothId and rebuilds
		/// the Cloth tab.
		/// </summary>
		private void ButtonCloth(Shop.ShopItemShortUi ui)
		{
			if (ui.cost > dataUser.coin) {
				NotEnoughMoney();
			} else {
				ConfirmBuy(ui.itemName, (ConfirmPopup dialog, bool result)=> {
					if (result == false) {
						dialog.Dismiss();
					}
					else {
						dataUser.coin -= (uint)ui.cost;
						dataUser.Save((bool success)=>{
							if (success) {
								GameData.UnlockClothSlot(ui.clothId);
								ClearData();
								scrollViewRange = scrollPanel.clipRange;
								scrollViewPos = scrollPanel.transform.localPosition;
								ButtonSwitch(btnCloth[0]);
							}
							else {
								dataUser.coin += (uint)ui.cost;
								UnknownError();
							}
							dialog.Dismiss();
						});
					}
				});
			}
		}

		/// <summary>
		/// The translated "Sure to buy?" text is used as a format string with the item name as its
		/// argument, and the popup destroys itself when dismissed.
		/// </summary>
		private void ConfirmBuy(string name, ConfirmPopup.ButtonSelectDelegate callback)
		{
			ConfirmPopup.Create(rootPanel.gameObject, string.Format(GameData.GetTranslate("Sure to buy?"), name), callback, (PopupDialog dialog)=> {
				Destroy(dialog.gameObject);
			});
		}

		/// <summary>
		/// This and the message helpers below each open a PractiscMorePopup under rootPanel that
		/// destroys itself when dismissed.
		/// </summary>
		private void NotEnoughMoney()
		{
			PractiscMorePopup.Create(rootPanel.gameObject, GameData.GetTranslate("You don't have enough money."), (PopupDialog dialog)=>{
				Destroy(dialog.gameObject);
			});
		}

		private void BackpackSizeNotEnough()
		{
			PractiscMorePopup.Create(rootPanel.gameObject, GameData.GetTranslate("Your backpack is full.  Please clear you backpack first."), (PopupDialog dialog)=>{
				Destroy(dialog.gameObject);

				BackpackModule.Backpack.Create(rootPanel.gameObject, BackpackModule.Backpack.Page.Item, delegate(BackpackModule.Backpack backpack){
					Destroy(backpack.gameObject);
				});
			});
		}

		private void UnknownError()
		{
			PractiscMorePopup.Create(rootPanel.gameObject, GameData.GetTranslate("Purchase error.  Please Try again Later"), (PopupDialog dialog)=>{
				Destroy(dialog.gameObject);
			});
		}

		private void UserCancelledRequest()
		{
			PractiscMorePopup.Create(rootPanel.gameObject, GameData.GetTranslate("User cancelled the request."), (PopupDialog dialog)=>{
				Destroy(dialog.gameObject);
			});
		}

		/// <summary>
		/// Shows InAppManager.lasterror as it stands, without translation.
		/// </summary>
		private void PaidError()
		{
			PractiscMorePopup.Create(rootPanel.gameObject, InAppManager.lasterror, (PopupDialog dialog)=>{
				Destroy(dialog.gameObject);
			});
		}

		/// <summary>
		/// Waits one frame so the destroyed cells are gone, runs the rebuild, and waits another
		/// frame. It then unloads unused assets, forces a garbage collection and statically batches
		/// the grid.
		/// </summary>
		private IEnumerator Reload(System.Action callback)
		{
			yield return null;

			callback();

			yield return null;

			Resources.UnloadUnusedAssets();
			System.GC.Collect();

			StaticBatchingUtility.Combine( grid.gameObject );
		}

		/// <summary>
		/// Adds the ShopPanel prefab under parent only when no shop is live. Otherwise it returns
		/// the live shop and callback is not added, so only the first caller is told when the shop
		/// closes.
		/// </summary>
		public static ShopUiHandler Create(GameObject parent, System.Action<ShopUiHandler> callback)
		{
			if (staticShop == null) {
				GameObject prefab = Resources.Load("Shop/ShopPanel") as GameObject;
				GameObject go = NGUITools.AddChild(parent, prefab);

				ShopUiHandler ui = go.GetComponent<ShopUiHandler>();
				ui.destroyCallback += callback;
				ui.isTutorial = false;
				staticShop = ui;
			}
			return staticShop;
		}

		/// <summary>
		/// Turns on tutorial mode for whichever instance Create returns, including one that was
		/// already live.
		/// </summary>
		public static ShopUiHandler CreateWithTutorial(GameObject parent, System.Action<ShopUiHandler> callback)
		{
			ShopUiHandler ui = Create(parent, callback);
			ui.isTutorial = true;
			return staticShop;
		}

		/// <summary>
		/// Puts IT001 before everything, then Consumable-category items before others, and within
		/// one category orders by ascending itemId.
		/// </summary>
		class SortItemDataTutorial : IComparer<ItemListData>
		{
			int IComparer<ItemListData>.Compare(ItemListData x, ItemListData y)
			{
				if (x.itemId == Constant.ITEMID.IT001) {
					return y.itemId == Constant.ITEMID.IT001 ? 0 : -1;
				}

				if (y.itemId == Constant.ITEMID.IT001) {
					return 1;
				}

				if (x.category == y.category) {
					return x.itemId.CompareTo(y.itemId);

				}

				if (x.category == ItemListData.Category.Consumable) {
					return -1;
				} else {
					return 1;
				}
			}
		}

		/// <summary>
		/// Same order as the tutorial sort, without the IT001 rule.
		/// </summary>
		class SortItemData : IComparer<ItemListData>
		{
			int IComparer<ItemListData>.Compare(ItemListData x, ItemListData y)
			{
				if (x.category == y.category) {
					return x.itemId.CompareTo(y.itemId);

				}

				if (x.category == ItemListData.Category.Consumable) {
					return -1;
				} else {
					return 1;
				}
			}
		}

		/// <summary>
		/// Orders heads by stage with stage 0 last, so stages 0, 2, 1 sort to 1, 2, 0. Within one
		/// stage, an object whose runtime type is exactly EqHeadData comes before one of another
		/// type; between equal types, lower cost and then lower id come first.
		/// </summary>
		class SortHeadData : IComparer<EqHeadData>
		{
			int IComparer<EqHeadData>.Compare(EqHeadData x, EqHeadData y)
			{
				if (x.stage == y.stage) {
					if (x.GetType() == y.GetType()) {
						if (x.cost == y.cost) {
							return x.id.CompareTo(y.id);
						} else {
							return x.cost.CompareTo(y.cost);
						}
					} else {
						if (x.GetType() == typeof(EqHeadData)) {
							return -1;
						} else {
							return 1;
						}
					}
				} else {
					if (x.stage == 0) {
						return 1;
					}
					if (y.stage == 0) {
						return -1;
					}

					return x.stage.CompareTo(y.stage);
				}
			}
		}

		class SortClothData : IComparer<EqClothData>
		{
			int IComparer<EqClothData>.Compare(EqClothData x, EqClothData y)
			{
				if (x.stage == y.stage) {
					if (x.GetType() == y.GetType()) {
						if (x.cost == y.cost) {
							return x.id.CompareTo(y.id);
						} else {
							return x.cost.CompareTo(y.cost);
						}
					} else {
						if (x.GetType() == typeof(EqHeadData)) {
							return -1;
						} else {
							return 1;
						}
					}
				} else {
					if (x.stage == 0) {
						return 1;
					}
					if (y.stage == 0) {
						return -1;
					}

					return x.stage.CompareTo(y.stage);
				}
			}
		}

		class SortDisplayItem : IComparer
		{
			int IComparer.Compare(object a, object b)
			{
				if (a.GetType() == b.GetType()) {
					if (a.GetType() == typeof(ItemListData)) {
						return this.Compare((ItemListData)a, (ItemListData)b);
					} else {
						return this.Compare((EquipmentData)a, (EquipmentData)b);
					}
				} else {
					if (a.GetType() == typeof(ItemListData)) {
						return this.Compare((ItemListData)a, (EquipmentData)b);
					} else if (b.GetType() == typeof(ItemListData)) {
						return this.Compare((EquipmentData)a, (ItemListData)b);
					} else {
						return this.Compare((EquipmentData)a, (EquipmentData)b);
					}
				}
			}

			private int Compare(EquipmentData x, EquipmentData y)
			{
				if (x.stage == y.stage) {
					if (x.GetType() == y.GetType()) {
						if (x.cost == y.cost) {
							return ((int)(x.GetType().GetProperty("id").GetValue(x, null))).CompareTo((int)(y.GetType().GetProperty("id").GetValue(y, null)));
						} else {
							return x.cost.CompareTo(y.cost);
						}
					} else {
						if (x.GetType() == typeof(EqHeadData)) {
							return -1;
						} else {
							return 1;
						}
					}
				} else {
					if (x.stage == 0) {
						return 1;
					}
					if (y.stage == 0) {
						return -1;
					}

					return x.stage.CompareTo(y.stage);
				}
			}

			private int Compare(ItemListData x, ItemListData y)
			{
				if (x.stage == y.stage) {
					if (x.buyValue == y.buyValue) {
						return x.itemId.CompareTo(y.itemId);
					} else {
						return x.buyValue.CompareTo(y.buyValue);
					}
				} else {
					if (x.stage == 0) {
						return 1;
					}
					if (y.stage == 0) {
						return -1;
					}

					return x.stage.CompareTo(y.stage);
				}
			}

			private int Compare(ItemListData x, EquipmentData y)
			{
				if (x.stage == y.stage) {
					if (x.buyValue == y.cost) {
						return -1;
					} else {
						return x.buyValue.CompareTo(y.cost);
					}
				} else {
					if (x.stage == 0) {
						return 1;
					}
					if (y.stage == 0) {
						return -1;
					}

					return x.stage.CompareTo(y.stage);
				}
			}

			private int Compare(EquipmentData x, ItemListData y)
			{
				if (x.stage == y.stage) {
					if (x.cost == y.buyValue) {
						return 1;
					} else {
						return x.cost.CompareTo(y.buyValue);
					}
				} else {
					if (x.stage == 0) {
						return 1;
					}
					if (y.stage == 0) {
						return -1;
					}

					return x.stage.CompareTo(y.stage);
				}
			}
		}
	}
}
