/*
 * Runs the backpack's crafting page. It fetches the user, item catalogue, owned items, recipes and
 * composed-item list one after another, then builds a scrolling grid of recipe buttons. Selecting
 * a recipe shows the item's details and four material slots scaled by a quantity from 1 to 10.
 * Make checks coins and materials, blocks UI input during the server call, then drops and reloads
 * every cache so counts reflect the craft. In tutorial mode a chain of arrow prompts walks through
 * crafting IT100, first granting its materials and cost.
 */
using UnityEngine;
using Connection;

using System.Collections.Generic;
using Popup;

namespace BackpackModule
{
    public class PageComposite : BackpackPage
    {
        [SerializeField]
        private UIPanel p_scroll;
        [SerializeField]
        private UIGrid g_slot;
        [SerializeField]
        private UILabel l_numSlot;
        [SerializeField]
        private UILabel l_name;
        [SerializeField]
        private UILabel l_description;
        [SerializeField]
        private GameObject gO_success;
        [SerializeField]
        private GameObject gO_iconMarker;
        [SerializeField]
        private MaterialSlot[] b_materialSlots;
        [SerializeField]
        private UILabel l_quantity;
        [SerializeField]
        private UILabel l_makeValue;
        [SerializeField]
        private GameObject b_make;
        [SerializeField]
        private GameObject b_makeGray;

        private GameObject gO_icon;
        /// <summary>
        /// Buttons now in the grid; DisplayItems destroys and rebuilds them, and the tutorial finds
        /// IT100's button here.
        /// </summary>
        private List<BackpackCompositeItemButton> b_compositeList = new List<BackpackCompositeItemButton>();
        /// <summary>
        /// Recipes sorted by type; null means not yet loaded and makes LoadItems fetch them.
        /// </summary>
        private CompositeItemData[] compositeItemList;
        private UserComposedItemData[] userComposedList;

        /// <summary>
        /// Recipe shown in the detail panel; while null, the quantity buttons and Make do nothing.
        /// </summary>
        private CompositeItemData currSelectedComposite = null;

        public override Backpack.Page PAGE_TYPE
        {
            get
            {
                return Backpack.Page.Composite;
            }
        }

        /// <summary>
        /// The label text is the only store of the quantity; the getter returns 0 if the text does
        /// not parse, and the setter clamps, so 11 becomes 10 and 0 becomes 1.
        /// </summary>
        private int quantity
        {
            get
            {
                int parsed = 0;
                int.TryParse(l_quantity.text, out parsed);
                return parsed;
            }
            set
            {
                if (value < 1)
                    value = 1;
                else if (value > 10)
                    value = 10;

                l_quantity.text = value.ToString();
            }
        }

        public override void ReloadAll()
        {
            OnEnable();
        }

        /// <summary>
        /// ClearAll drops the cached user and owned items, so each time the page is shown LoadItems
        /// fetches them fresh before anything is displayed.
        /// </summary>
        protected override void OnEnable()
        {
            Debug.Log("enable composite page");
            ClearAll();
            LoadItems(() => { PrepareTutorial(); });
        }

        /// <summary>
        /// In tutorial mode LoadItems runs a second time; all five caches were just filled, so it
        /// calls back directly.
        /// </summary>
        private void PrepareTutorial()
        {
            if (isTutorial)
            {
                Debug.Log("prepare tutorial");
                LoadItems(
                    () =>
                    {
                        DisplayItems();
                        StartTutorial();
                    }
                );
            }
            else
            {
                DisplayItems();
                StartTutorial();
            }
        }

        /// <summary>
        /// Tutorial steps run as a chain: each step advances the shared counter and invokes the
        /// next entry, so order of the array is the order on screen and texts[textIndex++] must stay in
        /// step with it.
        /// </summary>
        private void StartTutorial()
        {
            if(isTutorial)
            {
                string [] texts = null;
                switch (GameData.GetLanguage())
                {
                    case Constant.Language.CNS:
                        texts = new string[] { "选择合成道具", "点选希望合成的道具图案 (材料足够的合成道具图案会亮着)", "输入所需数量并点击按钮确定", "点击确定离开背包" };
                        break;
                    case Constant.Language.CN:
                        texts = new string[] { "選擇合成道具", "點選希望合成的道具圖案 (材料足夠的合成道具圖案會亮著)", "輸入所需數量並點擊按鈕確定", "點擊確定離開背包" };
                        break;
                    default:
                        texts = new string[] { "Open crafting menu.", "Tap on the item you want to make.  If you have the required materials, it will light up.", "Select quantity, then confirm.", "Tap to close the backpack." };
                        break;
                }

                // Shared by the four arrow steps, each of which consumes one text, so the four
                // texts match the four arrows in order.
                int textIndex = 0;

                // Step 0 sets this before anything is crafted, and the last step uses it to decide
                // whether IT100 is deleted.
                bool alreadyOwned = false; 
                // The array variable exists before the lambdas are built, so each step can call
                // steps[counter] to reach the next one.
                System.Action<int>[] steps = new System.Action<int>[0]; 
                steps = new System.Action<int>[]
                {
                    (counter) =>
                    {
                        // Records whether the user already owned an IT100 before the tutorial
                        // crafted one.
                        UserItemData.GetItemDatas((items) =>
                        {
                            alreadyOwned = System.Array.Exists(items, (item) =>
                             {
                                 return item.itemType == Constant.ITEMID.IT100;
                             });

                            ++counter;
                            steps[counter].Invoke(counter);
                        });
                        
                    },
                    (counter) =>
                    {
                        TutorialArrow.Create(this.gameObject, btn_tab_comp.transform.position,1f,texts[textIndex++],()=>
                        {
                            ++counter;
                            steps[counter].Invoke(counter);
                        });
                          

                    },
                    (counter) =>
                    {
                        // In tutorial mode LoadItems sorted IT100 first, so its button is the
                        // grid's first entry.
                        var itemButton = b_compositeList.Find(button => button.item == Constant.ITEMID.IT100);

                        TutorialArrow.Create(this.gameObject, itemButton.transform.position, 1f, texts[textIndex++],()=>
                        {
                            itemButton.Select();
                            ++counter;
                            steps[counter].Invoke(counter);
                        });

                    },
                    (counter) =>
                    {

                        TutorialArrow.Create(this.gameObject, b_make.transform.position, 1f, texts[textIndex++],()=>
                        {

                            // The recipe that IT100's materials and cost are granted from.
                            CompositeItemData compositeData =  System.Array.Find(compositeItemList, data => data.type == Constant.ITEMID.IT100);



                            int materialIndex = 0;
                            UserItemData.AddItemDataDelegate addItem = null;

                            // Adds one item per call: addItem(true) raises materialIndex to 1 and
                            // adds material 1, its callback adds material 2, and so on to 4; the
                            // fifth call (index 5 > 4) moves on to crediting the coins.
                            addItem = (success) =>
                            {
                                materialIndex++;
                                if (materialIndex > 4)
                                {
                                    // Coins are raised by one craft's cost and saved, then the
                                    // user and items are refetched; Make returns early while
                                    // either is null, so it runs only after both reloads.
                                    userItems = null;
                                    UserItemData.Clear();
                                    user.coin += (uint)compositeData.cost;
                                    user.Save();

                                    UserData.Clear();
                                    user = null;

                                    UserItemData.GetItemDatas((items) =>
                                    {
                                        userItems = items;
                                        UserData.GetData(
                                            (loadedUser) =>
                                            {
                                                user = loadedUser;
                                                // Quantity is 1 here because selecting the button
                                                // ran ClearAll, so the granted single units and cost
                                                // cover exactly one craft.
                                                Make(b_make);
                                                ++counter;
                                                steps[counter].Invoke(counter);
                                            });
                                    });



                                }
                                else
                                    UserItemData.AddItemData(compositeData.GetMaterialType(materialIndex), addItem);
                            };

                            // Starts the grant chain.
                            addItem(true);

                        });
                    },
                    (counter) =>
                    {

                        TutorialArrow.Create(this.gameObject, backPackRoot.btnClose.transform.position, 1f, texts[textIndex++],()=>
                        {
                            // When the level is finished or IT100 was owned before, one IT100 is
                            // deleted before the backpack closes.
                            if (GameData.isLVDone(GameData.currentlv) || alreadyOwned)
                            {

                                UserItemData.DeleteItem(Constant.ITEMID.IT100, (success) =>
                                {
                                    backPackRoot.ButtonClose();
                                    isTutorial = false;
                                    texts = null;
                                    System.GC.Collect();
                                });

                            }
                            else
                            {
                                backPackRoot.ButtonClose();
                                isTutorial = false; 
                                texts = null;
                                System.GC.Collect();
                            }
                        });
                      
                    }
                };

                // Starts the chain at step 0 with counter 0.
                steps[0].Invoke(0);
            }
        }

        /// <summary>
        /// Fills one missing cache per call and recurses from each async callback, in the order
        /// user, catalogue, owned items, recipes, composed list. The callback runs only once all
        /// five are set, so clearing any field makes just that data refetch on the next call.
        /// </summary>
        private void LoadItems(System.Action callback)
        {
            if (user == null)
            {
                UserData.GetData((user) =>
                {
                    Debug.Log("user loaded : " + user.ToJsonStr());
                    this.user = user;
                    LoadItems(callback);
                });
            }
            else if (itemList == null)
            {
                ItemListData.GetItemList((items) =>
                {
                    Debug.Log("item list loaded");
                    itemList = items;
                    LoadItems(callback);
                });
            }
            else if (userItems == null)
            {
                UserItemData.GetItemDatas((items) =>
                {
                    Debug.Log("user item loaded");
                    userItems = items;
                    LoadItems(callback);
                });
            }
            else if (compositeItemList == null)
            {
                CompositeItemData.GetData((list) =>
                {
                    Debug.Log("composite item loaded with tutorial: " + isTutorial);
                    compositeItemList = list;


                    if (isTutorial)
                    {
                        // Tutorial order puts IT100 first and the rest by type.
                        System.Array.Sort(compositeItemList, (x, y) =>
                        {
                            if (x.type ==  Constant.ITEMID.IT100)
                            {
                                return -1;
                            }
                            else if (y.type == Constant.ITEMID.IT100)
                            {
                                return 1;
                            }
                            else
                            {
                                return x.type.CompareTo(y.type);
                            }
                        });
                    } 
                    else
                    {
                        System.Array.Sort(compositeItemList, (x, y) =>
                        {
                            return x.type.CompareTo(y.type);
                        });
                    }
                    LoadItems(callback);
                });
            }
            else if (userComposedList == null)
            {
                UserComposedItemData.GetComposedItemList((items) =>
                {
                    Debug.Log("user composed item loaded");
                    userComposedList = items;
                    LoadItems(callback);
                });
            }
            else if (callback != null)
            {
                callback();
            }
        }

        /// <summary>
        /// Rebuilds the grid from compositeItemList; userItems and user must already be loaded.
        /// </summary>
        private void DisplayItems()
        {
            var scrollView = p_scroll.GetComponent<UIScrollView>();

            // Old buttons are destroyed from the end and the list emptied, so repeated calls never
            // stack buttons.
            for (int i = b_compositeList.Count - 1; i >= 0; i--)
            {
                GameObject.Destroy(b_compositeList[i].gameObject);
            }
            b_compositeList.Clear();
            p_scroll.Refresh();

            var slotPrefab = Resources.Load<GameObject>("prefabs/Item/BackpacCompositeItemBg");
            for (int i = 0; i < compositeItemList.Length; i++)
            {
                var slot = NGUITools.AddChild(g_slot.gameObject, slotPrefab);
                var slotButton = slot.GetComponent<BackpackCompositeItemButton>();
                slotButton.item = compositeItemList[i].type;
                slotButton.SetCallback(CompositeSelected);

                // A recipe lights up when every non-empty material slot has at least one craft's
                // amount. Each UserItemData entry counts as one unit: 2 entries of a type against
                // an amount of 3 leaves the button unlit.
                bool materialEnough = true;
                for (int materialIndex = 1; materialIndex <= 4; materialIndex++)
                {
                    Constant.ITEMID materialType = compositeItemList[i].GetMaterialType(materialIndex);
                    if (materialType == Constant.ITEMID.ITEM_NONE)
                        continue;

                    var items = System.Array.FindAll(userItems,
                        (UserItemData userItem) =>
                            {
                                return userItem.itemType == materialType;
                            });

                    materialEnough &= items.Length >= compositeItemList[i].GetMaterialAmount(materialIndex);
                }

                slotButton.isComposed = materialEnough;

                this.b_compositeList.Add(slotButton);

                // Parked far off to the right until the grid repositions it.
                slot.transform.localPosition = Vector3.right * 10000f;
                slot.GetComponent<UIDragScrollView>().scrollView = scrollView;
            }

            g_slot.repositionNow = true;
            g_slot.GetComponent<UIAnchor>().enabled = true;

            // Pads the recipe count to three digits, so 7 shows as "007".
            l_numSlot.text = string.Format("{0:000}", compositeItemList.Length);

            // Digit grouping, so 1234567 shows as "1,234,567" and 0 as "0".
            l_coin.text = string.Format("{0:#,###,##0}", user.coin);
        }

        private void CompositeSelected(Constant.ITEMID itemId)
        {
            CompositeItemData selectedItem = System.Array.Find(compositeItemList,
                (CompositeItemData item) =>
                {
                    return item.type == itemId;
                });

            if (selectedItem != null)
            {
                // ClearAll resets quantity to 1 and drops the user and owned-item caches; the
                // RefreshQuantity call inside DisplayDesc reloads them.
                ClearAll();
                currSelectedComposite = selectedItem;
                DisplayDesc();
            }
        }

        private void ClearAll()
        {
            if (gO_icon != null)
            {
                GameObject.Destroy(gO_icon);
            }

            gO_success.SetActive(false);
            l_name.text = string.Empty;
            l_description.text = string.Empty;
            foreach (var slot in b_materialSlots)
            {
                slot.Clear();
            }

            // Deselecting here keeps the quantity buttons and Make inert until a new recipe is
            // chosen.
            currSelectedComposite = null;

            quantity = 1;
            l_makeValue.text = string.Empty;
            b_makeGray.SetActive(true);
            b_make.SetActive(false);

            UserData.Clear();
            user = null;
            UserItemData.Clear();
            userItems = null;
        }

        private void DisplayDesc()
        {
            ItemListData itemData = System.Array.Find(itemList,
                (ItemListData item) =>
                {
                    return item.itemId == currSelectedComposite.type;
                });

            // If the catalogue has no entry for the recipe, the panel stays blank and the slots
            // are not filled.
            if (itemData == null)
            {
                return;
            }

            l_name.text = itemData.name;
            l_description.text = itemData.function;

            var iconPrefab = Resources.Load<GameObject>(string.Format("prefabs/Item/{0}", currSelectedComposite.type));
            gO_icon = NGUITools.AddChild(gO_iconMarker, iconPrefab);
            UISprite iconSprite = gO_icon.GetComponent<UISprite>();
            // The icon draws one depth above the marker's panel.
            iconSprite.depth = gO_iconMarker.GetComponent<UIPanel>().depth + 1;
            iconSprite.MakePixelPerfect();

            RefreshQuantity();
        }

        /// <summary>
        /// Drops all five caches so everything is refetched after a craft, then rebuilds the grid
        /// (lit states change) and the slots. Recipes have no shared cache to clear, only the
        /// field.
        /// </summary>
        private void ReloadQuantityDisplay()
        {
            UserData.Clear();
            user = null;

            ItemListData.Clear();
            itemList = null;

            UserItemData.Clear();
            userItems = null;

            compositeItemList = null;

            UserComposedItemData.Clear();
            userComposedList = null;

            LoadItems(() =>
            {
                DisplayItems();
                RefreshQuantity();
            }
        );
        }

        /// <summary>
        /// Goes through LoadItems first because ClearAll may have nulled userItems.
        /// </summary>
        private void RefreshQuantity()
        {
            LoadItems(() =>
            {
                bool hasNoNotify = true;
                bool hasMaterial = true;
                for (int i = 0; i < b_materialSlots.Length; i++)
                {
                    UserItemData[] items = System.Array.FindAll(userItems,
                            (UserItemData userItem) =>
                            {
                                // Slot i shows recipe material i+1, since material indices run
                                // from 1 to 4.
                                return userItem.itemType == currSelectedComposite.GetMaterialType(i + 1);
                            });
                    // Set adds a new icon without removing the old one, so Clear comes first.
                    b_materialSlots[i].Clear();
                    b_materialSlots[i].Set(
                        currSelectedComposite.GetMaterialType(i + 1),
                        currSelectedComposite.GetMaterialAmount(i + 1) * quantity,
                        items.Length);
                    // Empty material slots leave hasMaterial unchanged.
                    if (currSelectedComposite.GetMaterialType(i + 1) == Constant.ITEMID.ITEM_NONE)
                    {
                        hasMaterial &= hasNoNotify;
                    }
                    else
                    {
                        hasMaterial &= (currSelectedComposite.GetMaterialAmount(i + 1) * quantity <= items.Length);
                    }
                }

                // Shows the total coin cost, e.g. cost 50 at quantity 3 shows "150"; coins are
                // checked only in Make.
                l_makeValue.text = string.Format("{0}", currSelectedComposite.cost * quantity);

                if (hasMaterial)
                {
                    b_make.SetActive(true);
                    b_makeGray.SetActive(false);
                }
                else
                {
                    b_make.SetActive(false);
                    b_makeGray.SetActive(true);
                }

            }
            );
        }

        private void QuantityAdd(GameObject button)
        {
            if (currSelectedComposite == null)
                return;
            // The setter clamps, so at 10 this stays 10 and only refreshes.
            quantity++;
            RefreshQuantity();
        }

        private void QuantityMinus(GameObject button)
        {
            if (currSelectedComposite == null)
                return;
            // At 1 this stays 1.
            quantity--;
            RefreshQuantity();
        }

        private void Make(GameObject button)
        {
            bool hasNoNotify = true;
            // Taps while the user and items are still reloading after a craft are ignored.
            if (currSelectedComposite == null || user == null || userItems == null)
                return;

            bool hasMaterial = true;
            // Repeats RefreshQuantity's material rule against the current quantity, so Make does
            // not rely on the button state shown earlier.
            for (int i = 0; i < b_materialSlots.Length; i++)
            {
                UserItemData[] items = System.Array.FindAll(userItems,
                        (UserItemData userItem) =>
                        {
                            return userItem.itemType == currSelectedComposite.GetMaterialType(i + 1);
                        });
                if (currSelectedComposite.GetMaterialType(i + 1) == Constant.ITEMID.ITEM_NONE)
                {
                    hasMaterial &= hasNoNotify;
                }
                else
                {
                    hasMaterial &= (currSelectedComposite.GetMaterialAmount(i + 1) * quantity <= items.Length);
                }
            }

            if (currSelectedComposite.cost * quantity <= user.coin && hasMaterial)
            {
                UICamera uiCam = null;
                // Walks up the parents to the UICamera that routes this button's input.
                for (Transform node = button.transform; node != null && uiCam == null; node = node.transform.parent)
                {
                    uiCam = node.GetComponent<UICamera>();
                }
                LayerMask receiverMask = uiCam.eventReceiverMask;
                // An empty mask stops all NGUI input until the server answers, which prevents a
                // second craft request.
                uiCam.eventReceiverMask = 0;
                Connection.RAMClient.instance.SetComposeItem(currSelectedComposite.type, quantity,
                    (response) =>
                    {
                        if (response.success)
                        {
                            Achievement.MixItem();
                            gO_success.SetActive(true);
                            ReloadQuantityDisplay();
                        }
                        // Input is restored whether or not the craft succeeded.
                        uiCam.eventReceiverMask = receiverMask;
                    });
            }
            else
            {
                PractiscMorePopup.Create(this.backPackRoot.gameObject,
                        GameData.GetTranslate("You don't have enough money."), (dialog)=>{
                            Destroy(dialog.gameObject);
                        });

            }
        }

        [System.Serializable]
        public class MaterialSlot
        {
            public UILabel l_amount;
            public UIWidget w_bg;
            [HideInInspector]
            public GameObject gO_icon;

            public GameObject goPlus;

            public void Set(Constant.ITEMID itemId, int required, int have)
            {
                // ITEM_NONE hides the whole slot and adds no icon.
                if (itemId == Constant.ITEMID.ITEM_NONE)
                {
                    if (goPlus != null)
                        goPlus.SetActive(false);
                    l_amount.gameObject.SetActive(false);
                    w_bg.gameObject.SetActive(false);
                    return;
                }
                else
                {
                    if (goPlus != null)
                        goPlus.SetActive(true);
                    l_amount.gameObject.SetActive(true);
                    w_bg.gameObject.SetActive(true);
                }

                var iconPrefab = Resources.Load<GameObject>(string.Format("prefabs/Item/{0}", itemId));
                gO_icon = NGUITools.AddChild(w_bg.gameObject, iconPrefab);
                l_amount.text = string.Format("{0}/{1}", have, required);

                var iconSprite = gO_icon.GetComponent<UISprite>();

                // Dark grey when short; a light teal when have ≥ required, e.g. 5/5. A short slot
                // also greys its icon.
                var color = new Color(108f / 255f, 108f / 255f, 108f / 255f);
                if (have >= required)
                {
                    color.r = 170f / 255f;
                    color.g = 255f / 255f;
                    color.b = 250f / 255f;
                }
                else
                {
                    iconSprite.color = Color.gray;

                }

                l_amount.color = color;
                w_bg.color = color;

                iconSprite.depth = w_bg.depth + 1;
                // The icon fills 90% of the background, one depth above it.
                iconSprite.width = Mathf.FloorToInt(w_bg.width * 0.9f);
                iconSprite.height = Mathf.FloorToInt(w_bg.height * 0.9f);
            }

            /// <summary>
            /// Destroys the slot's icon and resets the label and background to the empty dark-grey
            /// state; it does not reshow a hidden slot.
            /// </summary>
            public void Clear()
            {

                if (gO_icon != null)
                {
                    GameObject.Destroy(gO_icon);
                }
                l_amount.text = "-/-";

                var color = new Color(108f / 255f, 108f / 255f, 108f / 255f);
                l_amount.color = color;
                w_bg.color = color;
            }
        }
    }

}
