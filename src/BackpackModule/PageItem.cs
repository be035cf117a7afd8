/*
 * Runs the item page of the backpack: it shows the player's owned items as stacked slot buttons in
 * a scrolling grid, lets one stack be marked for selling with a chosen quantity, lets a marked
 * stack be placed into an equipment slot, sells extra backpack slots for coins, and runs two
 * scripted tutorials. Data is loaded lazily by LoadItems, which fetches user, itemList and
 * userItems one at a time, re-entering itself from each callback until all three are present and
 * DisplayItems can build the grid. Any change to equipment goes through Save, which blocks UI
 * input while the user record is written and then calls ReloadData to drop the caches and rebuild
 * everything. The sell state lives in selectedItems plus the two sell labels, whose text is parsed
 * back as numbers.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Popup;
using System;
using Constant;
using Shop;

namespace BackpackModule
{
    public class PageItem : BackpackPage
    {
        /// <summary>
        /// Panel whose UIScrollView every slot button in the grid is attached to, so dragging a
        /// slot scrolls the list.
        /// </summary>
        [SerializeField]
        UIPanel p_scroll;
        /// <summary>
        /// Grid that parents all slot buttons; DisplayItems destroys and refills its children on
        /// each rebuild.
        /// </summary>
        [SerializeField]
        UIGrid g_slot;
        /// <summary>
        /// Shows filled stacks against backpack capacity.
        /// </summary>
        [SerializeField]
        UILabel l_slot;

        /// <summary>
        /// Equipment slots; the slot at position i always mirrors user.items[i], so user.items must
        /// have at least this many entries.
        /// </summary>
        [SerializeField]
        BackpackItemSelectButton[] b_selections;

        /// <summary>
        /// These labels double as storage for the sell price and amount through the properties
        /// below.
        /// </summary>
        [SerializeField]
        UILabel l_sellPrice, l_sellAmount;
        /// <summary>
        /// Shown opposite to each other: b_sell while a stack is marked for sale, b_sell_off
        /// otherwise.
        /// </summary>
        [SerializeField]
        GameObject b_sell, b_sell_off;

        [SerializeField]
        GameObject go_quantity;

        /// <summary>
        /// Every button in the grid in display order: item stacks first, then empty padding slots,
        /// then the plus button last.
        /// </summary>
        List<BackpackItemButton> b_userItems = new List<BackpackItemButton>();

        /// <summary>
        /// Buttons currently marked for sale; ItemSelectCallback clears the list before adding, so
        /// it holds at most one button.
        /// </summary>
        List<BackpackItemButton> selectedItems = new List<BackpackItemButton>();

        public override Backpack.Page PAGE_TYPE { get { return Backpack.Page.Item; } }

        /// <summary>
        /// Backed by label text; the getter returns 0 when the text does not parse. For example,
        /// setting 150 writes "150" and reading gives 150 back.
        /// </summary>
        int sellPrice
        {
            set { l_sellPrice.text = value.ToString(); }
            get { int parsed = 0; int.TryParse(l_sellPrice.text, out parsed); return parsed; }
        }

        /// <summary>
        /// Same label-backed pattern as sellPrice, for the number of units to sell.
        /// </summary>
        int sellAmount
        {
            set { l_sellAmount.text = string.Format("{0}", value); }
            get { int parsed = 0; int.TryParse(l_sellAmount.text, out parsed); return parsed; }
        }

        /// <summary>
        /// Selects the shop tutorial in StartTutorial when isTutorial is false; set from outside
        /// this class.
        /// </summary>
        [HideInInspector]
        public bool isShopTutorial;

        /// <summary>
        /// Wires each equipment slot so that placing something calls AddItemSelection and clearing
        /// it calls RemoveItemSelection.
        /// </summary>
        void Awake()
        {
            for (int i = 0; i < b_selections.Length; i++)
            {
                b_selections[i].addSelectCallback = new BackpackItemSelectButton.AddToSelectionCallback(AddItemSelection);
                b_selections[i].removeSelectionCallback = new BackpackItemSelectButton.RemoveSelectionCallback(RemoveItemSelection);
            }
        }

        /// <summary>
        /// True while a stack is marked for sale; AddItemSelection also uses it, so equipping
        /// reuses the same marked stack.
        /// </summary>
        bool isSelectingSell
        {
            get
            {
                return selectedItems.Count > 0;
            }
        }

        /// <summary>
        /// Drops the caches and rebuilds via ReloadData, then runs OnEnable to reset the sell
        /// state, load again and restart any tutorial.
        /// </summary>
        public override void ReloadAll()
        {
            ReloadData();
            OnEnable();
        }

        /// <summary>
        /// Runs whenever the page becomes active: the sell state is reset first, then data is
        /// loaded and a tutorial may start.
        /// </summary>
        protected override void OnEnable()
        {
            ClearSell();
            // For the zone 0, level 2 tutorial, an IT004 is granted first. The item caches are then
            // cleared so that LoadItems fetches the list that includes it.
            if (GameData.currentZone == 0 && GameData.currentlv == 2 && isTutorial)
            {
                UserItemData.AddItemData(Constant.ITEMID.IT004, (success) =>
                {
                    UserItemData.Clear();
                    userItems = null;
                    LoadItems();
                    // Started only once the granted item has been added and the caches cleared, so
                    // the tutorial's search for IT004 has a chance to find it.
                    StartTutorial();
                });
            }
            else
            {
                LoadItems();
                StartTutorial();
            }
        }

        /// <summary>
        /// Waits three frames and then calls back; the shop tutorial uses it to poll for a button's
        /// layout.
        /// </summary>
        System.Collections.IEnumerator ContinueTutorial(System.Action callback)
        {
            yield return null;
            yield return null;
            yield return null;
            callback();
        }

        /// <summary>
        /// Each tutorial is an array of step closures that share index. A step shows an arrow with
        /// textList[index++] and passes functionCall[index] as what to run next; C# evaluates
        /// arguments left to right, so the increment happens first. For example, step 0 shows
        /// textList[0], leaves index at 1 and hands over functionCall[1].
        /// </summary>
        void StartTutorial()
        {
            if (isTutorial)
            {
                string[] textList = null;
                // Chooses step text by language; both arrays must keep the same length and order
                // as functionCall.
                switch (GameData.GetLanguage())
                {
                    case Constant.Language.CNS:
                        textList = new string[] { "选择道具页面", "选择亮着的道具图案", "点击道具装备栏", "选择亮着的道具图案", "同一道具可安装在不同栏位", "双点击图案可将道具解除", "点击确定离开背包" };
                        break;
                    case Constant.Language.CN:
                        textList = new string[] { "選擇道具頁面", "選擇亮著的道具圖案", "點擊道具裝備欄", "選擇亮著的道具圖案", "同一道具可安裝在不同欄位", "雙點擊圖案可將道具解除", "點擊確定離開背包" };
                        break;
                    default:
                        textList = new string[] { "Open items menu.", "Tap on one of the highlighted items.", "Tap on item slot.", "Tap on one of the highlighted items.", "You can equip the same item in a different slot.", "Double tap to remove an item.", "Tap to close the backpack." };
                        break;
                }

                // Captured by every closure below, so all steps see and advance the same counter
                // and target.
                int index = 0;
                BackpackItemButton targetButton = null;
                System.Action[] functionCall = null;
                Vector3 targetPosition = Vector3.zero;
                functionCall = new System.Action[]{
					() => {
						TutorialArrow.Create(gameObject, btn_tab_item.transform.position, 0.8f, textList[index++], functionCall[index]);
                    },
					() => {
                        // Throws if no IT004 stack is in the grid, since Find returns null and its
                        // transform is read next.
                        targetButton = b_userItems.Find((button) => button.item.itemType == Constant.ITEMID.IT004);
                        // The position is copied here and used by the fourth step; the fifth step
                        // looks the button up again instead of reusing targetButton.
                        targetPosition = targetButton.transform.position;
                        TutorialArrow.Create(gameObject, targetButton.transform.position, 0.9f, textList[index++], functionCall[index]);
                    },
					() => {
                        targetButton.Select();
                        TutorialArrow.Create(gameObject, b_selections[0].transform.position, 1.1f, textList[index++], functionCall[index]);
                    },
					() => {
                        b_selections[0].Select();
                        TutorialArrow.Create(gameObject, targetPosition, 0.9f, textList[index++], functionCall[index]);
                    },
					() => {
                        targetButton = b_userItems.Find((button) => button.item.itemType == Constant.ITEMID.IT004);
                        targetButton.Select();
                        TutorialArrow.Create(gameObject, b_selections[1].transform.position, 1.1f, textList[index++], functionCall[index]);
                    },
					() => {
                        b_selections[1].Select();
                        TutorialArrow.Create(gameObject, b_selections[1].transform.position, 1.1f, textList[index++], true, functionCall[index]);
                    },
					() => {
                        b_selections[1].DoubleClick();
                        TutorialArrow.Create(gameObject, this.backPackRoot.btnClose.transform.position, 1f, textList[index++], functionCall[index]);
					},
					() => {
                        // At zone 0, level 4 once that level is done, an IT002 is deleted before
                        // the backpack closes; in every other case it closes at once.
                        if (GameData.currentZone == 0 && GameData.currentlv == 4 && GameData.isLVDone(GameData.currentlv))
                        {
                            UserItemData.DeleteItem(Constant.ITEMID.IT002, (success) => { backPackRoot.ButtonClose(); });
                        }
                        else
                        {
                            backPackRoot.ButtonClose();
                        }
                    }
                };
                // Starts the chain at step 0; each later step runs only when the previous arrow
                // hands over.
                functionCall[index]();
            }
            else if (isShopTutorial)
            {
                string[] textList = null;
                switch (GameData.GetLanguage())
                {
                    case Constant.Language.CNS:
                        textList = new string[] { "选择商店图案", "点击道具装备栏", "选择亮着的道具图案", "点击确定离开背包" };
                        break;
                    case Constant.Language.CN:
                        textList = new string[] { "選擇商店圖案", "點擊道具裝備欄", "選擇亮著的道具圖案", "點擊確定離開背包" };
                        break;
                    default:
                        textList = new string[] { "Tap on Store icon.", "Tap on item slot.", "Tap on one of the highlighted items.", "Tap to close the backpack." };
                        break;
                }
                int index = 0;
                BackpackItemButton targetButton = null;
                System.Action[] functionCall = null;
                functionCall = new System.Action[]{
					() => {
                        TutorialArrow.Create(gameObject, backPackRoot.btnShop.transform.position, 0.8f, textList[index++], functionCall[index]);
                    },
					() => {
                        // The callback runs when the shop tutorial finishes: the shop is destroyed
                        // and the item cache cleared so the reload includes any item just bought.
                        ShopUiHandler.CreateWithTutorial(gameObject, (shop) => {
                            Destroy(shop.gameObject);
                            UserItemData.Clear();
                            userItems = null;
                            ReloadData();
                            targetButton = b_userItems.Find((button) => button.item.itemType == ITEMID.IT001);
                            System.Action wait = null;
                            // Re-arms itself every three frames while the target button's local
                            // position is not zero, and only then shows the next arrow.
                            wait = delegate() {
                                if (targetButton.transform.localPosition != Vector3.zero)
                                {
                                    StartCoroutine(ContinueTutorial(wait));
                                }
                                else
                                {
                                    TutorialArrow.Create(gameObject, targetButton.transform.position, 0.9f, textList[index++], functionCall[index]);
                                }
                            };
                            StartCoroutine(ContinueTutorial(wait));
                        } );
                    },
					() => {
                        targetButton.Select();
                        TutorialArrow.Create(gameObject, b_selections[0].transform.position, 1.1f, textList[index++], functionCall[index]);
                    },
					() => {
                        b_selections[0].Select();
                        TutorialArrow.Create(gameObject, this.backPackRoot.btnClose.transform.position, 0.8f, textList[index++], functionCall[index]);
                    },

					() => {
                        // As in the item tutorial, zone 0 level 4 after completion deletes an item
                        // first; isTutorial is set to true on both paths before closing.
                        if (GameData.currentZone == 0 && GameData.currentlv == 4 && GameData.isLVDone(GameData.currentlv))
                        {
                            UserItemData.DeleteItem(ITEMID.IT001, delegate(bool success) {
                                isTutorial = true;
                                backPackRoot.ButtonClose();
                                });
                        }
                        else
                        {
                            isTutorial = true;
                            backPackRoot.ButtonClose();
                        }
                    }
                };
                // Starts the shop tutorial chain at its first step.
                functionCall[0]();
            }
            else
            {
                // Neither tutorial applies, so the tutorial flag is cleared.
                isTutorial = false;
            }
        }

        /// <summary>
        /// Destroys every slot button and clears the user and owned-item caches, then reloads;
        /// itemList is kept, so item definitions are not fetched again.
        /// </summary>
        void ReloadData()
        {
            ClearSell();
            while (b_userItems.Count != 0)
            {
                BackpackItemButton button = b_userItems[0];
                b_userItems.RemoveAt(0);
                Destroy(button.gameObject);
            }
            UserData.Clear();
            user = null;
            UserItemData.Clear();
            userItems = null;
            LoadItems();
        }

        /// <summary>
        /// Every equipment slot is locked first and only unlocked by DisplayItems, so slots stay
        /// locked while any fetch is pending. Each branch fetches one missing cache, stores it and
        /// calls LoadItems again; the chain ends in DisplayItems once user, itemList and userItems
        /// are all set.
        /// </summary>
        void LoadItems()
        {
            foreach (BackpackItemSelectButton button in b_selections)
            {
                button.isLock = true;
            }
            if (this.user == null)
            {
                UserData.GetData((user) =>
                {
                    Debug.Log("user loaded : " + user.ToJsonStr());
                    this.user = user;
                    LoadItems();
                });
            }
            else if (itemList == null)
            {
                ItemListData.GetItemList((items) =>
                {
                    Debug.Log("item list loaded");
                    itemList = items;
                    LoadItems();
                });
            }
            else if (userItems == null)
            {
                UserItemData.GetItemDatas((items) =>
                {
                    Debug.Log("user item loaded");
                    userItems = items;
                    LoadItems();
                });
            }
            else
            {
                DisplayItems();
            }
        }

        /// <summary>
        /// Returns early when the page was hidden before a fetch completed; the grid is then built
        /// on the next load.
        /// </summary>
        void DisplayItems()
        {
            if (userItems == null || !gameObject.activeSelf)
                return;

            // Consumables come first, and within the same category or between two non-consumable
            // categories the order is by itemType. For example, a consumable sorts before a
            // non-consumable even if its itemType compares higher. Every owned type needs an entry
            // in itemList, because category is read from the result of Find.
            Array.Sort(userItems, (x, y) =>
            {
                ItemListData itemX = System.Array.Find(itemList, (data) => data.itemId == x.itemType);
                ItemListData itemY = System.Array.Find(itemList, (data) => data.itemId == y.itemType);
                if (itemX.category == itemY.category)
                {
                    return x.itemType.CompareTo(y.itemType);
                }
                else if (itemX.category == ItemListData.Category.Consumable)
                {
                    return -1;
                }
                else if (itemY.category == ItemListData.Category.Consumable)
                {
                    return 1;
                }
                else
                {
                    return x.itemType.CompareTo(y.itemType);
                }
            });

            UIScrollView scrollView = p_scroll.GetComponent<UIScrollView>();
            // Unity destroys these objects only at the end of the frame, which is why the grid is
            // repositioned later in RefreshGrid.
            foreach (Transform child in g_slot.transform)
            {
                GameObject.Destroy(child.gameObject);
            }
            p_scroll.Refresh();

            b_userItems.Clear();
            GameObject slot_prefab = Resources.Load<GameObject>("prefabs/Item/BackpackItemBg");

            // The grid is moved far down and stays there until RefreshGrid repositions it and
            // enables its UIAnchor a frame later.
            g_slot.transform.localPosition = Vector3.down * 5000;
            for (int i = 0; i < userItems.Length; i++)
            {
                UserItemData currentItem = userItems[i];

                // Each UserItemData is one unit, and units of the same type pile onto one button
                // until it holds 20. For example, 45 units of one type give three buttons holding
                // 20, 20 and 5.
                BackpackItemButton availableButton = b_userItems.Find((button) => button.item.itemType == currentItem.itemType && button.numOfItem < 20);
                if (availableButton == null)
                {
                    GameObject itemButton = NGUITools.AddChild(g_slot.gameObject, slot_prefab);
                    availableButton = itemButton.GetComponent<BackpackItemButton>();
                    availableButton.item = currentItem;
                    availableButton.numOfItem = 1;
                    ItemListData itemData = System.Array.Find(this.itemList, (data) => data.itemId == currentItem.itemType);
                    availableButton.category = itemData.category;
                    availableButton.SetCallback(ItemSelectCallback);
                    availableButton.canSelect = true;
                    availableButton.isSelling = false;
                    b_userItems.Add(availableButton);
                    availableButton.GetComponent<UIDragScrollView>().scrollView = scrollView;
                }
                else
                {
                    availableButton.numOfItem++;
                }
            }

            // Pads with empty buttons up to backPackSize; when stacks already fill or exceed it,
            // no padding is added.
            for (int i = b_userItems.Count; i < user.backPackSize; i++)
            {
                GameObject itemButton = NGUITools.AddChild(g_slot.gameObject, slot_prefab);
                BackpackItemButton button = itemButton.GetComponent<BackpackItemButton>();
                button.isEmpty = true;
                b_userItems.Add(button);
                button.GetComponent<UIDragScrollView>().scrollView = scrollView;
            }

            // The plus button is always added after the padding, so it is the last grid entry.
            GameObject plusObj = NGUITools.AddChild(g_slot.gameObject, slot_prefab);
            BackpackItemButton plusButton = plusObj.GetComponent<BackpackItemButton>();
            plusButton.isPlus = true;
            plusButton.SetCallback((button) =>
            {
                ConfirmPopup.ButtonSelectDelegate actionCallback = (dialog, result) =>
                {
                    if (result)
                    {
                        // Four slots cost 1200 coins; coins are deducted and capacity raised on
                        // the local user before saving, and the page is rebuilt from the save
                        // callback.
                        if (user.coin >= 1200)
                        {
                            user.coin -= 1200;
                            user.backPackSize += 4;
                            user.Save((success) =>
                            {
                                dialog.Dismiss();
                                this.ReloadAll();
                            });
                        }
                        else
                        {
                            dialog.Dismiss();

                            PractiscMorePopup.Create(
                                 this.gameObject,
                                 GameData.GetTranslate("You don't have enough money."),
                                 (noCoinDialog) =>
                                 {
                                     Destroy(noCoinDialog.gameObject);
                                 }
                            );


                        }
                    }
                    else
                        dialog.Dismiss();
                };
                // Destroys the popup's object once it has been dismissed on any path.
                PopupDialog.DialogDidDismissDelegate dismissCallback = (dialog) =>
                {
                    Destroy(dialog.gameObject);
                };

                ConfirmPopup.Create(
                    gameObject,
                    string.Format(GameData.GetTranslate("Add {0} slots with {1} coins?"), 4, 1200),
                    actionCallback,
                    dismissCallback
                    );
            });

            b_userItems.Add(plusButton);
            plusButton.GetComponent<UIDragScrollView>().scrollView = scrollView;
            // Repositioning waits one frame so the children destroyed above are gone and only the
            // new buttons are laid out.
            StartCoroutine(RefreshGrid(g_slot));

            // ITEM_NONE keeps a slot locked, ITEM_EMPTY unlocks it with nothing in it, and any
            // other id unlocks it and shows how many units of that type the user owns.
            for (int i = 0; i < b_selections.Length; i++)
            {
                switch (user.items[i])
                {
                    case ITEMID.ITEM_NONE:
                        b_selections[i].isLock = true;
                        break;
                    case ITEMID.ITEM_EMPTY:
                        b_selections[i].isLock = false;
                        b_selections[i].item = user.items[i];
                        break;
                    default:
                        b_selections[i].isLock = false;
                        b_selections[i].item = user.items[i];

                        UserItemData[] items = System.Array.FindAll(userItems, (userItem) => userItem.itemType == user.items[i]);
                        b_selections[i].number = items.Length;
                        break;

                }
            }
            // Counts grid buttons that have an item, zero-padded to three digits; for example, 7
            // stacks in 12 slots shows "007/012".
            l_slot.text = string.Format("{0:000}/{1:000}", b_userItems.FindAll((button) => button.item != null).Count, user.backPackSize);
            // Groups thousands; for example, 1200 shows "1,200" and 0 shows "0".
            l_coin.text = string.Format("{0:#,###,##0}", user.coin);
        }

        /// <summary>
        /// Runs one frame after the rebuild: it lays out the grid and then enables the anchor that
        /// places it.
        /// </summary>
        System.Collections.IEnumerator RefreshGrid(UIGrid grid)
        {
            yield return null;
            grid.Reposition();
            grid.GetComponent<UIAnchor>().enabled = true;
        }

        /// <summary>
        /// Tapping a stack that is already marked unmarks it; tapping any other stack replaces the
        /// mark. The sell controls then follow the result, and while a stack is marked, equipment
        /// slots accept a tap only if that stack is consumable. IT103 skips all of this and is
        /// handled separately.
        /// </summary>
        void ItemSelectCallback(BackpackItemButton currButton)
        {
            if (currButton.item.itemType != Constant.ITEMID.IT103)
            {
                if (isSelectingSell && currButton.isSelling)
                {
                    selectedItems.Remove(currButton);
                    currButton.isSelling = false;
                }
                else
                {
                    //selling
                    selectedItems.ForEach((selected) => selected.isSelling = false);
                    selectedItems.Clear();

                    selectedItems.Add(currButton);
                    currButton.isSelling = true;
                }

                if (isSelectingSell)
                {
                    b_sell.SetActive(true);
                    b_sell_off.SetActive(false);
                    sellAmount = 1;
                    // A newly marked stack starts at one unit, so the price is one unit's
                    // soldValue.
                    sellPrice = System.Array.Find(itemList, (data) => data.itemId == currButton.item.itemType).soldValue;

                    foreach (BackpackItemSelectButton button in b_selections)
                    {
                        button.canSelect = currButton.category == ItemListData.Category.Consumable;
                    }
                }
                else
                {
                    b_sell.SetActive(false);
                    b_sell_off.SetActive(true);
                    sellAmount = 0;
                    sellPrice = 0;

                    // With nothing marked, every equipment slot is tappable again.
                    foreach (BackpackItemSelectButton button in b_selections)
                    {
                        button.canSelect = true;
                    }
                }
            }
            else
            {
                // IT103 can only be used while PlayerControl.instance exists. Outside that case a
                // message is shown; otherwise, after confirmation, the backpack closes and the
                // game's next status is set to Win.
                ItemListData itemData = System.Array.Find(itemList, (data) => data.itemId == Constant.ITEMID.IT103);
                if (PlayerControl.instance == null)
                {
                    PractiscMorePopup.Create(
                        this.backPackRoot.gameObject,
                        string.Format(GameData.GetTranslate("{0} can only be used in maze"), itemData.name),
                        (dialog) =>
                        {
                            Destroy(dialog.gameObject);
                        }
                    );
                }
                else
                {
                    ConfirmPopup.Create(
                        this.backPackRoot.gameObject,
                        string.Format(GameData.GetTranslate("Confirm to use {0}?"), itemData.name),
                        (dialog, result) =>
                        {
                            if (result)
                            {
                                backPackRoot.ButtonClose();

                                Ingame.GameManager.instance.statusNext = Ingame.GameManager.Status.Win;
                            }
                            dialog.Dismiss();
                        },
                        (dialog) => { Destroy(dialog.gameObject); }
                    );
                }
            }
        }

        /// <summary>
        /// Makes only the given equipment slot tappable and highlights consumable stacks as the
        /// only valid choices.
        /// </summary>
        void BeginItemSelection(BackpackItemSelectButton button)
        {
            foreach (BackpackItemSelectButton others in b_selections)
            {
                others.canSelect = (others == button);
            }
            foreach (BackpackItemButton item in b_userItems)
            {
                item.canSelect = item.category == ItemListData.Category.Consumable;
                item.SetSelectingAnimation(item.canSelect);
            }
        }

        /// <summary>
        /// When the slot's item changes, a sound plays, user.items is updated and Save rebuilds the
        /// page. Choosing the item already there skips saving and makes every slot and stack
        /// tappable again with highlights off.
        /// </summary>
        void EndItemSelection(BackpackItemSelectButton button, Constant.ITEMID itemId)
        {
            int index = Array.IndexOf(b_selections, button);
            if (user.items[index] != itemId)
            {
                MajorAudio.Playsfx(this.gameObject, Constant.SoundTrack.BackpackEnquip);
                user.items[index] = itemId;
                Save();
            }
            else
            {
                foreach (BackpackItemSelectButton others in b_selections)
                {
                    others.canSelect = true;
                }
                foreach (BackpackItemButton item in b_userItems)
                {
                    item.canSelect = true;
                    item.SetSelectingAnimation(false);
                }
            }
        }

        /// <summary>
        /// Places the marked stack's item type into the tapped slot, unmarks it, plays the equip
        /// sound and saves. Nothing happens when no stack is marked.
        /// </summary>
        void AddItemSelection(BackpackItemSelectButton button, Constant.ITEMID itemId)
        {
            if (!isSelectingSell)
                return;

            if (selectedItems.Count > 0)
            {
                button.item = selectedItems[0].item.itemType;
                selectedItems[0].isSelling = false;
                selectedItems.Clear();

                // The slot's position in b_selections is its index in user.items.
                int index = Array.IndexOf(b_selections, button);
                MajorAudio.Playsfx(this.gameObject, Constant.SoundTrack.BackpackEnquip);
                user.items[index] = button.item;
                Save();
            }
        }

        /// <summary>
        /// Clearing a filled slot writes ITEM_EMPTY and saves. Clearing an already empty slot only
        /// resets selectability and highlights.
        /// </summary>
        void RemoveItemSelection(BackpackItemSelectButton button)
        {
            int index = Array.IndexOf(b_selections, button);
            if (user.items[index] != ITEMID.ITEM_EMPTY)
            {
                user.items[index] = ITEMID.ITEM_EMPTY;
                Save();
            }
            else
            {
                foreach (BackpackItemSelectButton others in b_selections)
                {
                    others.canSelect = true;
                }

                foreach (BackpackItemButton item in b_userItems)
                {
                    item.canSelect = true;
                    item.SetSelectingAnimation(false);
                }
            }
        }

        /// <summary>
        /// Disables every active UICamera under the root so no input reaches the UI while the save
        /// is pending.
        /// </summary>
        void Save()
        {
            UICamera[] cameras = transform.root.GetComponentsInChildren<UICamera>(false);
            foreach (UICamera camera in cameras)
            {
                camera.enabled = false;
            }

            user.Save((success) =>
            {
                Debug.Log("Save: " + success);
                // Cameras destroyed during the save compare equal to null under Unity's rules and
                // are skipped.
                foreach (UICamera camera in cameras)
                {
                    if (camera != null)
                    {
                        camera.enabled = true;
                    }
                }
                // Rebuilds whether or not the save succeeded.
                this.ReloadData();
            });
        }

        /// <summary>
        /// Asks for confirmation, then sells sellAmount units of the marked stack's type in one
        /// request.
        /// </summary>
        void SellItem(GameObject gO)
        {
            ConfirmPopup.Create(
                this.backPackRoot.gameObject,
                GameData.GetTranslate("Are you sure to sell item(s)?"),
                (dialog, result) =>
                {
                    print(result);
                    if (result)
                    {
                        // One array entry per unit. For example, one marked stack with sellAmount
                        // 3 gives three copies of its item type.
                        Constant.ITEMID[] chosenItems = new ITEMID[selectedItems.Count * sellAmount];
                        for (int i = 0; i < chosenItems.Length; i++)
                        {
                            chosenItems[i] = selectedItems[0].item.itemType;
                        }
                        UserItemData.SellItems(chosenItems, (success) =>
                        {
                            // The page reloads only on success; on failure the dialog is dismissed
                            // and the sell state is left as it was.
                            if (success)
                            {
                                dialog.Dismiss();
                                ReloadData();
                            }
                            else
                            {
                                dialog.Dismiss();
                            }
                        });
                    }
                    else
                    {
                        dialog.Dismiss();
                    }
                },
                (dialog) => { Destroy(dialog.gameObject); }
            );
        }

        /// <summary>
        /// The amount is capped by the units of that type owned across all stacks, not just the
        /// marked button. For example, with 5 units owned the amount stops at 5.
        /// </summary>
        void QuantityAdd(GameObject go)
        {
            if (isSelectingSell)
            {
                UserItemData[] items = System.Array.FindAll(userItems, (userItem) => userItem.itemType == selectedItems[0].item.itemType);
                sellAmount = Mathf.Min(sellAmount + 1, items.Length);
                sellPrice = 0;
                foreach (BackpackItemButton button in selectedItems)
                {
                    // Price is soldValue times amount for each marked button; for example,
                    // soldValue 30 at amount 3 gives 90.
                    sellPrice += System.Array.Find(itemList, (data) => data.itemId == button.item.itemType).soldValue * sellAmount;
                }
            }
        }

        /// <summary>
        /// The amount never drops below 1 while a stack is marked, and the price is recomputed the
        /// same way as in QuantityAdd.
        /// </summary>
        void QuantityMinus(GameObject go)
        {
            if (isSelectingSell)
            {
                sellAmount = Mathf.Max(sellAmount - 1, 1);
                sellPrice = 0;
                foreach (BackpackItemButton button in selectedItems)
                {
                    sellPrice += System.Array.Find(itemList, (data) => data.itemId == button.item.itemType).soldValue * sellAmount;
                }
            }
        }

        /// <summary>
        /// Resets the sell labels to 0, shows the inactive sell button and unmarks every selected
        /// stack.
        /// </summary>
        void ClearSell()
        {
            sellAmount = 0;
            sellPrice = 0;
            b_sell.SetActive(false);
            b_sell_off.SetActive(true);
            foreach (BackpackItemButton other in selectedItems)
            {
                other.isSelling = false;
            }
            selectedItems.Clear();
        }
    }
}
