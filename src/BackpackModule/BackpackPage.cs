/*
 * Base for the three backpack pages. Each page names its page type and reloads its content. It
 * reads and writes the backpack's shared user and item data through the root that Backpack assigns
 * with SetBackPackRoot. Tab presses are handled here: the page asks callbackPageChange whether to
 * switch and hides itself when the answer is yes.
 */
using UnityEngine;

namespace BackpackModule
{
    public abstract class BackpackPage : MonoBehaviour
    {
        public abstract Backpack.Page PAGE_TYPE { get; }
        public GameObject btn_tab_item;
        public GameObject btn_tab_char;
        public GameObject btn_tab_comp;

        [SerializeField] protected UILabel l_coin;

        [HideInInspector]
        public bool isTutorial = false;

        /// <summary>
        /// Every data property below forwards to this root, so all pages share one copy. Touching
        /// them before SetBackPackRoot throws a NullReferenceException.
        /// </summary>
        protected Backpack backPackRoot { get; private set; }
        protected UserData user { 
            get { return backPackRoot.userData; }
            set { backPackRoot.userData = value; }
        }
        protected ItemListData[] itemList { 
            get { return backPackRoot.itemList; }
            set { backPackRoot.itemList = value; }
        }
        protected UserItemData[] userItems { 
            get { return backPackRoot.userItems; }
            set { backPackRoot.userItems = value; }
        }

        public delegate bool WillPageChangeDelegate(Backpack.Page currentPage, Backpack.Page toPage);
        /// <summary>
        /// The default lets every switch through. Backpack replaces it with WillPageChange.
        /// </summary>
        public WillPageChangeDelegate callbackPageChange = (currentPage, toPage) => { return true; };

        /// <summary>
        /// Uses activeSelf, so a page counts as visible by its own flag even if a parent is
        /// inactive.
        /// </summary>
        public bool isVisible { get { return gameObject.activeSelf; } }

        public abstract void ReloadAll();

        protected abstract void OnEnable();

        /// <summary>
        /// 被按鈕呼叫，但因BackPack 已經有程式在處理，只將訊息往下傳
        /// </summary>
        /// <param name="sender"></param>
        protected virtual bool ButtonHandler(GameObject sender)
        {
            bool passAlongEvent = true;
            // A tab press maps to its page and is not passed along, while returning true for any
            // other sender lets the subclass handle it. This page hides only after the callback
            // approves, by which time the target is already shown.
            if (sender == btn_tab_item || sender == btn_tab_char || sender == btn_tab_comp)
            {
                passAlongEvent = false;
                Backpack.Page toPage = (sender == btn_tab_item ? Backpack.Page.Item : sender == btn_tab_char ? Backpack.Page.Character : Backpack.Page.Composite);
                if (callbackPageChange(PAGE_TYPE, toPage))
                {
                    SetVisiable(false);
                }
            }

            return passAlongEvent;
        }

        /// <summary>
        /// 顯示或隱藏整頁
        /// </summary>
        /// <param name="visiable">true 是顯示，false 為隱藏</param>
        public void SetVisiable(bool visiable)
        {
            gameObject.SetActive(visiable);
        }

        /// <summary>
        /// 將父層 Backpack 傳遞進來，以便在關鍵時使用
        /// </summary>
        /// <param name="pack"></param>
        public void SetBackPackRoot(Backpack pack)
        {
            this.backPackRoot = pack;
        }
    }
}
