/*
 * Lets the player buy a chosen number of one shop item, or of hearts, with coins. A factory method
 * builds the popup and sets its mode. Start then loads user data, and for items also the owned
 * items and the item catalog, before setting the count to 1. Each change to the count reprices the
 * purchase and shows or hides the select button. Confirming deducts coins and saves, then grants
 * hearts or adds items one at a time, and dismisses the popup once all are added.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Popup
{
	public class ShopQuantityPopup : PopupDialog
	{
		[SerializeField]
		private UILabel l_title;
		[SerializeField]
		private UILabel l_desc;
		[SerializeField]
		private UILabel l_price;
		[SerializeField]
		private UILabel l_quantity;
		[SerializeField]
		private UISprite sp_itemBg;

		[SerializeField]
		private UIButtonMessage b_select;
		[SerializeField]
		private UIButtonMessage b_cancel;

		private Constant.ITEMID itemId;

		private System.Collections.Generic.Dictionary<Constant.ITEMID, int> userItems;

		private UserData userData;

		private int totalPrice;

		private bool isHeart;
		private bool isTutorial;

		private ConfirmPopup confirmPopup;

		/// <summary>
		/// The setter writes the item's name and function straight into the title and description
		/// labels, so assigning the catalog entry also fills the text.
		/// </summary>
		private ItemListData itemData
		{
			get { return _itemData; }
			set
			{
				_itemData = value;
				l_title.text = itemData.name;
				l_desc.text = itemData.function;
			}
		}
		private ItemListData _itemData;

		/// <summary>
		/// Every assignment recomputes totalPrice, refreshes both labels and re-decides whether the
		/// select button is shown, so the button always reflects the current count.
		/// </summary>
		private int numOfItem
		{
			get { return _numOfItem; }
			set
			{
				_numOfItem = value;

				if (isHeart)
				{
					// Hearts cost a fixed 1000 coins each, so 3 hearts show 3000.
					totalPrice = numOfItem * 1000;
                    l_price.text = string.Format("{0}", totalPrice);
					l_quantity.text = numOfItem.ToString();

					int hearts = 0; int secondsToNextHeart = 0;
					GameData.GetHeart(out hearts, out secondsToNextHeart);
					// The second test hides the button when the purchase would push hearts past
					// HEART_MAX; if the cap were 5 and the player had 4 hearts, buying 2 gives 5 -
					// 4 - 2 = -1 and is refused.
					if (userData.coin < totalPrice || Constant.Heart.HEART_MAX - hearts - numOfItem < 0)
					{
						b_select.gameObject.SetActive(false);
					}
					else
					{
						b_select.gameObject.SetActive(true);
					}
				}
				else
				{
			
					totalPrice = numOfItem * itemData.buyValue;
                    l_price.text = string.Format("{0}", totalPrice);
					l_quantity.text = numOfItem.ToString();

					// Tutorial mode keeps the button shown even when coins or backpack slots fall
					// short; NextBackpackSize reads userItems, so this branch needs the owned
					// items loaded first.
					if ((NextBackpackSize() > userData.backPackSize || userData.coin < totalPrice) && !isTutorial)
					{
                        UnityEngine.MonoBehaviour.print("set disable");
						b_select.gameObject.SetActive(false);
					}
					else
					{
						b_select.gameObject.SetActive(true);
					}
				}
			}
		}
		private int _numOfItem;

		/// <summary>
		/// The item path chains user data, then owned items, then the catalog, so userData and
		/// userItems are set before the catalog callback first assigns numOfItem.
		/// </summary>
		void Start ()
		{
			UIAtlas atlas = Resources.Load<UIAtlas>("UI/icons/it_icons");

			if (isHeart == true)
			{
				UserData.Clear();
				UserData.GetData((UserData user) =>
				{
					userData = user;
					var icon = NGUITools.AddChild<UISprite>(sp_itemBg.gameObject);
					icon.atlas = atlas;
					icon.spriteName = string.Format("{0}", "heart");
					icon.width = Mathf.FloorToInt(sp_itemBg.width * 0.8f);
					icon.height = Mathf.FloorToInt(sp_itemBg.height * 0.8f);
					icon.depth = sp_itemBg.depth + 1;

					// Set only after userData is assigned, because the numOfItem setter reads
					// userData.coin.
					numOfItem = 1;

					l_title.text = GameData.GetTranslate("Heart");
					l_desc.text = GameData.GetTranslate("Heart description");
				});
			}
			else
			{
				ItemListData.GetItemListDelegate itemCallback = (ItemListData[] items) =>
				{
					itemData = System.Array.Find(items, (ItemListData data) =>
					{
						return data.itemId == itemId;
					});
					var icon = NGUITools.AddChild<UISprite>(sp_itemBg.gameObject);
					icon.atlas = atlas;
					icon.spriteName = string.Format("it_{0}", (int)itemId);
					icon.width = Mathf.FloorToInt(sp_itemBg.width * 0.8f);
					icon.height = Mathf.FloorToInt(sp_itemBg.height * 0.8f);
					icon.depth = sp_itemBg.depth + 1;

					numOfItem = 1;
				};
				UserItemData.GetItemDatasDelegate userItemCallback = (UserItemData[] items) =>
				{
					userItems = new Dictionary<Constant.ITEMID, int>();
					// Each owned record counts as one unit of its type, so three records of one
					// type give a count of 3.
					foreach (var item in items)
					{
						int count = 0;
						Constant.ITEMID type = item.itemType;
						if (userItems.ContainsKey(type))
						{
							count = userItems[type];
						}

						count += 1;
						userItems[type] = count;
					}
					ItemListData.GetItemList(itemCallback);
				};
				UserData.Clear();
				UserData.GetData((UserData user) =>
				{
					userData = user;
					UserItemData.Clear();
					UserItemData.GetItemDatas(userItemCallback);
				});
			}
		}

		public void ButtonSuccss(GameObject gO)
		{
			// Once a confirm dialog exists, later presses do nothing, since confirmPopup is
			// assigned only here.
			if (confirmPopup == null)
			{
				if (isHeart == true)
				{
					bool isCancel = false;
					confirmPopup = ConfirmPopup.Create(
						gameObject,
						string.Format(
							GameData.GetTranslate("Are you sure to buy {0} ({1})?"),
							GameData.GetTranslate("Heart"),
							numOfItem),
						(ConfirmPopup dialog, bool result) =>
						{
							if (result == true)
							{
								// Coins are deducted in memory before saving and given back if the
								// save fails; hearts are granted only when the save reports success.
								userData.coin -= (uint)(numOfItem * 1000);
								userData.Save((bool coinSuccess) =>
								{
									if (coinSuccess == true)
									{
										// If the save fails, the confirm dialog stays open after
										// the refund, so the player can confirm again.
										GameData.AddHeart(numOfItem);
										dialog.Dismiss();
									}
									else
									{
										userData.coin += (uint)(numOfItem * 1000);
									}
								});
							}
							else
							{
								isCancel = true;
								dialog.Dismiss();
							}
						},
						(PopupDialog dialog) =>
						{
							// Unless the player declined, the quantity popup also closes itself
							// one fixed timestep later; the confirm dialog's object is destroyed
							// either way.
							if (isCancel == false)
							{
								Invoke("Dismiss", Time.fixedDeltaTime);
							}

							GameObject.Destroy(dialog.gameObject);
						});
				}
				else
				{
					bool isCancel = false;
					// Items paid for but not added yet; a repeat confirm adds only these and
					// charges nothing again.
					int tempNum = 0;
					confirmPopup = ConfirmPopup.Create(
						gameObject,
						string.Format(
							GameData.GetTranslate("Are you sure to buy {0} ({1})?"),
							itemData.name,
							numOfItem),
						(ConfirmPopup dialog, bool result) =>
						{
							if (result == true)
							{
								// Tutorial purchases save without charging coins; a failed save
								// gives the coins back.
								if (!isTutorial && tempNum <= 0)
								{
									userData.coin -= (uint)(numOfItem * itemData.buyValue);
								}
								userData.Save((bool coinSuccess) =>
								{
									if (coinSuccess == true)
									{
										// The first successful save fixes tempNum at the count;
										// each successful add lowers it and failed adds leave it.
										// For example, buying 3 with one failed add leaves 1, the
										// dialog stays open, and confirming again charges nothing
										// and adds just 1.
										if (tempNum <= 0)
										{
											tempNum = numOfItem;
										}
										for (int i = 0, n = tempNum; i < n; i++)
										{
											UserItemData.AddItemData(itemId, (bool success) =>
											{
												if (success == true)
												{
													tempNum--;
												}

												if (tempNum <= 0)
												{
													// Both buttons are turned off so nothing can be
													// pressed while the delayed dismiss is pending.
													b_cancel.enabled = false;
													b_select.enabled = false;
													dialog.Dismiss();

												}
											});
										}
									}
									else if (!isTutorial && tempNum <= 0)
									{
										userData.coin += (uint)(numOfItem * itemData.buyValue);
									}
								});
							}
							else
							{
								isCancel = true;
								dialog.Dismiss();
							}
						},
						(PopupDialog dialog) =>
						{
							if (isCancel == false)
							{
								Invoke("Dismiss", Time.fixedDeltaTime);
							}

							GameObject.Destroy(dialog.gameObject);
						});
				}
			}
		}

		private void ButtonCancel(GameObject gO)
		{
			Dismiss();
		}

		private void QuantityAdd(GameObject gO)
		{
			if (isHeart == true)
			{
				int hearts = 0; int secondsToNextHeart = 0;
				GameData.GetHeart(out hearts, out secondsToNextHeart);
				// The upper bound is the room left under the heart cap.
				numOfItem = Mathf.Clamp(numOfItem + 1, 1, Constant.Heart.HEART_MAX - hearts);
			}
			else
			{
				// Items can be bought in lots of 1 to 20.
				numOfItem = Mathf.Clamp(numOfItem + 1, 1, 20);
			}
		}

		private void QuantityMinus(GameObject gO)
		{
			if (isHeart == true)
			{
				int hearts = 0; int secondsToNextHeart = 0;
				GameData.GetHeart(out hearts, out secondsToNextHeart);
				numOfItem = Mathf.Clamp(numOfItem - 1, 1, Constant.Heart.HEART_MAX - hearts);
			}
			else
			{
				numOfItem = Mathf.Clamp(numOfItem - 1, 1, 20);
			}
		}

		/// <summary>
		/// Copies userItems so the owned counts stay unchanged, adds the prospective quantity, and
		/// sums ceil(count / 20) per type. Owning 15 of A and 3 of B and buying 6 of A gives A =
		/// 21, which takes 2 slots, and B, which takes 1, for 3 slots in all.
		/// </summary>
		private int NextBackpackSize()
		{
			var counts = new Dictionary<Constant.ITEMID, int>(userItems);
			if (counts.ContainsKey(itemId))
			{
				counts[itemId] += numOfItem;
			}
			else
			{
				counts[itemId] = numOfItem;
			}

			int slotCount = 0;
			foreach (var pair in counts)
			{
				slotCount += Mathf.CeilToInt(((float)pair.Value / 20f));
			}
			return slotCount;
		}

		public static ShopQuantityPopup CreateWithItem(
			GameObject parent,
			Constant.ITEMID itemId,
			DialogDidDismissDelegate dismissCallback)
		{
			// Without the flag, the popup is not in tutorial mode.
			return CreateWithItem(parent, itemId, false, dismissCallback);
		}

		public static ShopQuantityPopup CreateWithItem(
			GameObject parent,
			Constant.ITEMID itemId,
			bool isTutorial,
			DialogDidDismissDelegate dismissCallback)
		{
			var popupPrefab = Resources.Load<GameObject>("UI/Popup/popup_shopQuantity");
			var go = NGUITools.AddChild(parent, popupPrefab);
			var ancestor = go.transform;
			// Walks up from the new object to the first ancestor holding a UIPanel and draws the
			// popup 5 depth levels above it; if no ancestor has one, the depth is left as the
			// prefab sets it.
			UIPanel panel = null;
			while (panel == null)
			{
				ancestor = ancestor.parent;
				if (ancestor == null) break;
				panel = ancestor.GetComponent<UIPanel>();
			}
			if (panel != null)
			{
				var popupPanel = go.GetComponent<UIPanel>();
				popupPanel.depth = panel.depth + 5;
			}
			var popup = go.GetComponent<ShopQuantityPopup>();
			popup.itemId = itemId;
			popup.isHeart = false;
			popup.isTutorial = isTutorial;
			// Adds to any callbacks already on the delegate rather than replacing them.
			popup.dismissCallback += dismissCallback;
			return popup;
		}
		public static ShopQuantityPopup CreateWithHeart(
			GameObject parent,
			DialogDidDismissDelegate dismissCallback)
		{
			var popupPrefab = Resources.Load<GameObject>("UI/Popup/popup_shopQuantity");
			var go = NGUITools.AddChild(parent, popupPrefab);
			var ancestor = go.transform;
			UIPanel panel = null;
			while (panel == null)
			{
				ancestor = ancestor.parent;
				if (ancestor == null) break;
				panel = ancestor.GetComponent<UIPanel>();
			}
			if (panel != null)
			{
				var popupPanel = go.GetComponent<UIPanel>();
				popupPanel.depth = panel.depth + 5;
			}
			var popup = go.GetComponent<ShopQuantityPopup>();
			// The heart popup sets no item and leaves isTutorial at its default of false.
			popup.itemId = Constant.ITEMID.ITEM_NONE;
			popup.isHeart = true;
			popup.dismissCallback += dismissCallback;
			return popup;
		}
	}


}
