/*
 * Runs the backpack dialog as one shared instance built from a prefab by the static Create
 * methods. It holds three pages (item, character and composite) and a row of utility buttons.
 * Create clears the static user and item caches, sets the start page and any tutorial flags, then
 * plays a slide and a scale-in. When the scale tween ends, PackDidAppear unlocks the buttons and,
 * 0.1 s later, InitPageChange links each page back to this root and shows only the start page.
 * Page tabs route through WillPageChange, and ButtonClose shrinks the panel and fades the backdrop
 * before PackDidDisappear fires the close callback.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Shop;

namespace BackpackModule
{
    public class Backpack : MonoBehaviour
    {
        /// <summary>
        /// 背包中每頁的種類
        /// </summary>
        public enum Page
        {
            /// <summary>
            /// Each page's PAGE_TYPE is compared with these values in InitPageChange and
            /// WillPageChange to pick which page is shown.
            /// </summary>
            Item,
            Character,
            Composite
        }

        #region Public UnityObject
        /// <summary>
        /// Prefab for 背包道具那一頁的物件
        /// </summary>
        public PageItem pageItem;
        /// <summary>
        /// Prefab for 背包角色那一頁的物件
        /// </summary>
        public PageCharacter pageChar;
        /// <summary>
        /// Prefab for 背包合成那一頁的物件
        /// </summary>
        public PageComposite pageComp;
        
        /// <summary>
        /// Each of these buttons is a key in btnResponse, and Start shows or hides them by scene
        /// and mute state.
        /// </summary>
        public GameObject btnClose;
        public GameObject btnMap;
        public GameObject btnHome;
        public GameObject btnSoundOn;
        public GameObject btnSoundOff;
        public GameObject btnRestart;
        public GameObject btnShop;
        #endregion
        /// <summary>
        /// 背包中共用的 UserData
        /// </summary>
        public UserData userData;
        /// <summary>
        /// 背包中共用的 ItemListData
        /// </summary>
        public ItemListData[] itemList;
        /// <summary>
        /// 背包中共用的 UserItemData
        /// </summary>
        public UserItemData[] userItems;

        /// <summary>
        /// Maps each utility button to its action. ButtonHandler looks the sender up here, so a
        /// button missing from the map does nothing.
        /// </summary>
        Dictionary<GameObject, Action> btnResponse;
        /// <summary>
        /// Set by Create before the appear tween finishes, and read by InitPageChange to decide
        /// which page starts visible.
        /// </summary>
        Page startPage;
        /// <summary>
        /// Starts as a no-op. Create overwrites it with the caller's delegate, which
        /// PackDidDisappear invokes once the close tween ends.
        /// </summary>
        OnDialogCloseDelegate callbackClose = (backpack) => { };
        public delegate void OnDialogCloseDelegate(Backpack backpack);
        /// <summary>
        /// 是否正在動畫時，由於正在播時禁用 Button 反應
        /// </summary>
        bool animating = true;
        /// <summary>
        /// Holds the one live backpack. Create returns it instead of building another while it is
        /// set, and OnDestroy clears it.
        /// </summary>
        static Backpack staticBp = null;

        /// <summary>
        /// 只要背包裡有任何一個子頁面處於新手教學模式，就會傳回 true
        /// </summary>
        public bool isTutorial
        {
            get
            {
                return pageItem.isTutorial || pageChar.isTutorial || pageComp.isTutorial;
            }
        }

        /// <summary>
        /// Builds the button map and sets the initial button visibility. Dictionary rejects null
        /// and duplicate keys, so each button field must hold a distinct GameObject or this throws.
        /// </summary>
        void Start()
        {
            // 將所有的 GameObject 與方法組成一組 Dictionary
            btnResponse = new Dictionary<GameObject, Action>()
            {
                {btnClose, ButtonClose},
                {btnMap, ButtonMap},
                {btnHome, ButtonMenu},
                {btnSoundOn, ButtonSoundOn},
                {btnSoundOff, ButtonSoundOff},
                {btnRestart, ButtonRestart},
                {btnShop, ButtonShop}
            };

            // Exactly one sound button is shown: On while audio plays and Off while muted. The two
            // sound handlers swap them.
            btnSoundOn.SetActive(!MajorAudio.isMute);
            btnSoundOff.SetActive(!btnSoundOn.activeSelf);

            // Map, home and restart appear only in the MainGame scene, and shop is hidden while
            // already in the Shop scene.
            btnMap.SetActive(Application.loadedLevelName == "MainGame");
            btnHome.SetActive(Application.loadedLevelName == "MainGame");
            btnRestart.SetActive(Application.loadedLevelName == "MainGame");
            btnShop.SetActive(Application.loadedLevelName != "Shop");
        }

        void OnDestroy()
        {
            // Clearing the shared instance lets the next Create build a fresh backpack instead of
            // returning a destroyed one.
            staticBp = null;
        }

        /// <summary>
        /// 當背包動畫完成時會被呼叫
        /// </summary>
        void PackDidAppear()
        {
            // 稍後初始化一些有關 切換頁面按鈕的設定，延後是因為 Start() 呼叫的時間尚未得知
            // 故使用延後一小段時間
            Invoke("InitPageChange", 0.1f);

            // The true argument includes inactive children, so pages that are still hidden also
            // move onto the backpack's own layer.
            Transform[] children = GetComponentsInChildren<Transform>(true);
            Array.ForEach(children,
                          (child) => { child.gameObject.layer = gameObject.layer; });

            // Unlocks the buttons. animating has been true since creation, so ButtonHandler
            // ignored every press until now.
            this.animating = false;
        }

        /// <summary>
        /// 初始化切頁按鈕的事件
        /// </summary>
        void InitPageChange()
        {
            // SetBackPackRoot must come first, because each page reads its shared data through the
            // root. Every page's tab callback is pointed at WillPageChange.
            BackpackPage[] pages = { pageItem, pageChar, pageComp };
            foreach (BackpackPage page in pages)
            {
                page.SetBackPackRoot(this);
                // 一開始的序列決定是哪頁
                page.SetVisiable(page.PAGE_TYPE == startPage);
                page.callbackPageChange = WillPageChange;
            }
        }

        /// <summary>
        /// 當背包工具在關閉的結束動畫播放完後，會呼叫此方法通知關閉的回呼
        /// </summary>
        void PackDidDisappear()
        {
            // Invoked by the finish event of the shrink tween added in ButtonClose.
            callbackClose(this);

            this.animating = false;
        }

        /// <summary>
        /// Runs an action only when the sender is a mapped button and no open or close tween is
        /// playing. Any other sender, or a press during animation, is ignored.
        /// </summary>
        private void ButtonHandler(GameObject sender)
        {
            if (btnResponse.ContainsKey(sender))
            {
                if (!animating)
                {
                    btnResponse[sender]();
                }
            }
        }

        /// <summary>
        /// 當按下跳到商店時，會呼叫此方法
        /// </summary>
        void ButtonShop()
        {
            // After the shop UI reports back, only the first visible page is reloaded so purchases
            // show in the backpack. Hidden pages are skipped.
            Action<ShopUiHandler> callback = (obj) =>
            {
                BackpackPage[] pages = { pageItem, pageChar, pageComp };
                foreach (BackpackPage page in pages)
                {
                    if (page.isVisible) 
                    { 
                        page.ReloadAll(); 
                        break;
                    }
                }
            };
            ShopUiHandler.Create(gameObject, callback);
        }

        /// <summary>
        /// 當按下回到主選單時會呼叫此方法
        /// </summary>
        void ButtonMenu()
        {
            // On confirm, a heart is taken only when at least one remains. With zero hearts the
            // player still goes to MainMenu, with no deduction. Either answer dismisses the
            // dialog.
            Popup.ConfirmPopup.ButtonSelectDelegate callback = (dialog, result) =>
            {
                if (result)
                {
                    int heartCurrent = 0, secondsToNextHeart = 0;
                    GameData.GetHeart(out heartCurrent, out secondsToNextHeart);

                    if (heartCurrent > 0)
                    {
                        // 扣除生命
                        GameData.UseHeart();
                    }
                    dialog.Dismiss();
                    Application.LoadLevel("MainMenu");
                }
                else
                {
                    dialog.Dismiss();
                }
            };
            // The dismiss callback destroys the dialog object, so each press builds a new
            // confirmation popup.
            Popup.ConfirmPopup.Create(gameObject, GameData.GetTranslate("This action will cost 1 heart.  Are you sure?"), callback, (dialog) => 
                {
                    GameObject.Destroy(dialog.gameObject);
                });
        }

        /// <summary>
        /// 當按下跳到地圖時會呼叫此方法
        /// </summary>
        void ButtonMap()
        {
            // Same flow as ButtonMenu but loads the Map scene. A heart is used only if one is
            // left, and the scene changes either way after confirming.
            Popup.ConfirmPopup.ButtonSelectDelegate callback = (dialog, result) =>
            {
                if (result)
                {
                    int heartCurrent = 0, secondsToNextHeart = 0;
                    GameData.GetHeart(out heartCurrent, out secondsToNextHeart);

                    if (heartCurrent > 0)
                    {
                        // 扣除生命
                        GameData.UseHeart();
                    }
                    dialog.Dismiss();
                    Application.LoadLevel("Map");
                }
                else
                {
                    dialog.Dismiss();
                }
            };
            Popup.ConfirmPopup.Create(gameObject, GameData.GetTranslate("This action will cost 1 heart.  Are you sure?"), callback, (dialog) =>
                {
                    GameObject.Destroy(dialog.gameObject);
                });
        }

        /// <summary>
        /// 當要關閉背包時會呼叫此方法
        /// </summary>
        public void ButtonClose()
        {
            // Locks the buttons so no action can fire while the backpack shrinks. PackDidDisappear
            // unlocks them.
            animating = true;
            // 播放動畫，當動畫一播完就呼叫被定義在 EventDelegate 的方法
            TweenScale ts = gameObject.AddComponent<TweenScale>();
            // Scales from full size to zero over 0.3 s, the reverse of the 0.3 s grow in Create.
            ts.from = Vector3.one;
            ts.to = Vector3.zero;
            ts.duration = 0.3f;
            EventDelegate ed = new EventDelegate(PackDidDisappear);
            ts.onFinished.Add(ed);

            // 將四周黑色半透明背景也關掉
            TweenAlpha[] talphas = gameObject.GetComponentsInChildren<TweenAlpha>();
            // Requires an active child TweenAlpha named BG, because Array.Find yields null when
            // none matches.
            TweenAlpha talpha = Array.Find(talphas, (tween) => 
            {
                return tween.name == "BG";
            });

            // Plays the BG fade backwards while the panel shrinks.
            talpha.PlayReverse();
        }

        /// <summary>
        /// 當遊戲聲音為開啟時，按下此按鈕會靜音
        /// </summary>
        void ButtonSoundOn()
        {
            // Mutes and swaps which sound button shows, keeping the pair in step with
            // MajorAudio.isMute as Start set it.
            btnSoundOn.SetActive(false);
            btnSoundOff.SetActive(true);
            MajorAudio.isMute = true;
        }

        /// <summary>
        /// 當遊戲聲音為靜音時，按下此按鈕會開啟音量
        /// </summary>
        void ButtonSoundOff()
        {
            btnSoundOn.SetActive(true);
            btnSoundOff.SetActive(false);
            MajorAudio.isMute = false;
        }

        void ButtonRestart()
        {
			// Hidden while the confirmation is open so it cannot be pressed again. Every branch
			// below turns it back on.
			btnRestart.gameObject.SetActive(false);
            Popup.ConfirmPopup.ButtonSelectDelegate callback = (dialog, result) =>
            {
                if (result)
                {
                    int heartCurrent = 0, secondsToNextHeart = 0;
                    GameData.GetHeart(out heartCurrent, out secondsToNextHeart);

                    // With a heart left, one is used and the current scene reloads. Otherwise
                    // nothing is deducted and a no-life popup opens, and dismissing that popup
                    // restores the restart button.
                    if (heartCurrent > 0)
                    {
                        // 扣除生命
                        GameData.UseHeart();
                        Application.LoadLevel(Application.loadedLevel);
                        dialog.Dismiss();
                        btnRestart.gameObject.SetActive(true);
                    }
                    else
                    {
                        dialog.Dismiss();
                        Popup.NoLifePopup.Create(gameObject, nolifedialog =>
                        {
                            GameObject.Destroy(nolifedialog.gameObject);
                            btnRestart.gameObject.SetActive(true);
                        });
                    }


                }
                else
                {
                    dialog.Dismiss();
                    btnRestart.gameObject.SetActive(true);
                }
            };
            Popup.ConfirmPopup.Create(gameObject, GameData.GetTranslate("This action will cost 1 heart.  Are you sure?"), callback, (dialog) =>
                {
                    GameObject.Destroy(dialog.gameObject);
                });
        }

        /// <summary>
        /// 當點切頁按鈕會先呼叫此方法，並傳回是否允許切換
        /// </summary>
        /// <param name="from">目前頁面</param>
        /// <param name="to">要換到的頁面</param>
        /// <returns>是否允許切換頁面</returns>
        bool WillPageChange(Page from, Page to)
        {
            // Clicking the tab of the page already shown returns false, so that page does not hide
            // itself.
            if (from == to) { return false; }

            // Shows the target page and returns true. The calling page's ButtonHandler then hides
            // itself, leaving the target as the visible page.
            switch (to)
            {
                case Page.Item:
                    pageItem.SetVisiable(true);
                    break;
                case Page.Character:
                    pageChar.SetVisiable(true);
                    break;
                case Page.Composite:
                    pageComp.SetVisiable(true);
                    break;
            }

            return true;
        }

        /// <summary>
        /// 以動畫模式創出背包物件，動畫完成後會在主端模式呼叫 PackDidAppear
        /// </summary>
        /// <param name="parent">要創在哪個 GameObject 之下</param>
        /// <param name="page">開啟時要指向哪一頁，通常是 Page.Item 或 Page.Character</param>
        /// <param name="callback">當背包關閉時會被呼叫的方法</param>
        /// <returns>GameObject 所關聯的 Backpack 實體</returns>
        public static Backpack Create(GameObject parent, Page page, OnDialogCloseDelegate callback)
        {
            // Opens without any tutorial flags.
            return Create(parent, page, false, false, callback);
        }

        /// <summary>
        /// 以動態物件創一個新背包，並觸發道具頁的新手教學模式而開啟的背包 
        /// </summary>
        /// <param name="parent">要創在哪個 GameObject 之下</param>
        /// <param name="callback">當背包關閉時會被呼叫的方法</param>
        /// <returns>GameObject 所關聯的 Backpack 實體</returns>
        public static Backpack CreateWithItemTutorial(GameObject parent, OnDialogCloseDelegate callback)
        {
            return Create(parent, Page.Item, true, false, callback);
        }

        /// <summary>
        /// 以動態物件創一個新背包，並觸發合成道具頁的新手教學模式而開啟的背包 
        /// </summary>
        /// <param name="parent">要創在哪個 GameObject 之下</param>
        /// <param name="callback">當背包關閉時會被呼叫的方法</param>
        /// <returns>GameObject 所關聯的 Backpack 實體</returns>
        public static Backpack CreateWithCompositeTutorial(GameObject parent, OnDialogCloseDelegate callback)
        {
            return Create(parent, Page.Composite, true, false, callback);
        }

        /// <summary>
        /// 以動態物件創一個新背包，並觸發商店的新手教學模式而開啟的背包 
        /// </summary>
        /// <param name="parent">要創在哪個 GameObject 之下</param>
        /// <param name="callback">當背包關閉時會被呼叫的方法</param>
        /// <returns>GameObject 所關聯的 Backpack 實體</returns>
        public static Backpack CreateWithShopTutorial(GameObject parent, OnDialogCloseDelegate callback)
        {
            // The shop tutorial opens on the item page with isTutorial false and only
            // isShopTutorial set.
            return Create(parent, Page.Item, false, true, callback);
        }

        /// <summary>
        /// 以動態物件創一個新背包，並觸發角色頁的新手教學模式而開啟的背包 
        /// </summary>
        /// <param name="parent">要創在哪個 GameObject 之下</param>
        /// <param name="callback">當背包關閉時會被呼叫的方法</param>
        /// <returns>GameObject 所關聯的 Backpack 實體</returns>
        public static Backpack CreateWithEquipmentTutorial(GameObject parent, OnDialogCloseDelegate callback)
        {
            return Create(parent, Page.Character, true, false, callback);
        }

        
        /// <summary>
        /// While a backpack exists, this returns it unchanged and ignores the new page, flags and
        /// callback. If the prefab cannot be loaded it returns null and leaves staticBp unset, so a
        /// later call tries again.
        /// </summary>
        private static Backpack Create(GameObject parent, Page page, bool isTutorial, bool isShopTutorial, OnDialogCloseDelegate callback)
        {
            if (staticBp == null)
            {
                // 為了不想用 content loader ，繼承新的 ContentLoaderLevelBase ，但又得顧及過去遺留的 code
                // 目前先在此清掉靜態資料
                UserData.Clear();
                ItemListData.Clear();
                UserItemData.Clear();

                // 創建 Prefab 後再執行其他方法
				UnityEngine.Object resObj = Resources.Load("UI/Backpack/Panel_Backpack");
				if (resObj == null)
				{
					return null;
				}
				GameObject backpack = NGUITools.AddChild(parent, resObj as GameObject);
                Backpack script = backpack.GetComponent<Backpack>();
                script.callbackClose = callback;

                // 要初始化剛剛被創出來的 Pages 的新手教學相關資料
                switch (page)
                {
                    // Only the start page receives the tutorial flags. The other pages keep their
                    // default flags.
                    case Backpack.Page.Composite:
                        script.pageComp.isTutorial = isTutorial;
                    break;
                    case Backpack.Page.Item:
                        script.pageItem.isTutorial = isTutorial;
                        script.pageItem.isShopTutorial = isShopTutorial;
                    break;
                    case Backpack.Page.Character:
                        script.pageChar.isTutorial = isTutorial;
                    break;
                }

                // 設定剛剛要顯示的頁面，必須先在此設定，因為在 InitPageChange() 會使用到
                script.startPage = page;

                // 滑出動畫
                TweenPosition tp = backpack.AddComponent<TweenPosition>();
                // InverseTransformPoint(Vector3.zero) is the world origin in the parent's local
                // space, so the panel slides to the world origin wherever the parent sits.
                tp.to = parent.transform.InverseTransformPoint(Vector3.zero);
                tp.duration = 0.3f;
                
                // 放大動畫
                TweenScale ts = backpack.AddComponent<TweenScale>();
                // Grows from zero to full size over the same 0.3 s as the slide. Its finish event
                // calls PackDidAppear, which unlocks the buttons.
                ts.from = Vector3.zero;
                ts.to = Vector3.one;
                ts.duration = 0.3f;
                // 這段放大配置動畫的EventDelegate不同於上面的，這個會在動畫播完後，呼叫指定物件的某個方法，以下這個呼叫 Backpack 的 PackDidAppear()
                EventDelegate ed = new EventDelegate(script.PackDidAppear);
                ts.onFinished.Add(ed);

                // Stored only after setup succeeds, so later calls return this instance until
                // OnDestroy clears it.
                staticBp = script;
            }

            return staticBp;
        }
    }
}
