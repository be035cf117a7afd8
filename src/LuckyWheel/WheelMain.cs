using System;
using UnityEngine;
using Popup;

namespace LuckyWheel
{
    /// <summary>
    /// The prize wheel shown after a win. Each slot shows the prize of its index; one press of the
    /// spin button turns the wheel to a slot picked by weight, grants that prize and shows it in a
    /// LuckyWheelPopup, and closing that popup calls back.
    /// </summary>
    public class WheelMain : MonoBehaviour
    {
        /// <summary>
        /// One slot's prize: a heart, a head or cloth piece, or an item (ITEMCOIN for coins), with
        /// its amount and its weight in the draw.
        /// </summary>
        [Serializable]
        public class Prize
        {
            public Constant.ITEMID item;
            public EQ_CLOTH eqCloth;
            public EQ_HEAD eqHead;
            public bool isHeart;
            public int amount = 1;
            public int weight = 1;
        }

        [SerializeField] private Transform wheel;
        [SerializeField] private Prize[] prizes;
        [SerializeField] private float duration = 4f;
        [SerializeField] private int turns = 5;

        private WheelElement[] elements;
        private WheelElement result;
        private float spinTime;
        private float angleTarget;
        private Action<WheelMain> callback = (wheel) => {};

        /// <summary>
        /// Slots take their index from their names in their own Awake, so prizes are set here.
        /// </summary>
        void Start()
        {
            elements = wheel.GetComponentsInChildren<WheelElement>(true);
            foreach (WheelElement element in elements)
            {
                Prize prize = prizes[element.index];
                if (prize.isHeart)
                {
                    element.isHeart = true;
                }
                else if (prize.eqHead != EQ_HEAD.CL_NONE)
                {
                    element.eqHead = prize.eqHead;
                }
                else if (prize.eqCloth != EQ_CLOTH.EQ_NONE)
                {
                    element.eqCloth = prize.eqCloth;
                }
                else
                {
                    element.item = prize.item;
                }
                element.amount = prize.amount;
            }
        }

        void ButtonSpin(GameObject gO)
        {
            if (result != null)
                return;

            result = PickSlot();
            // Slot i sits i steps counter-clockwise from the pointer, so turning the wheel
            // clockwise by whole turns plus i steps stops it under the pointer.
            float step = 360f / elements.Length;
            angleTarget = -(turns * 360f + result.index * step);
            spinTime = 0;
        }

        WheelElement PickSlot()
        {
            int total = 0;
            foreach (WheelElement element in elements)
            {
                total += prizes[element.index].weight;
            }

            int pick = UnityEngine.Random.Range(0, total);
            foreach (WheelElement element in elements)
            {
                pick -= prizes[element.index].weight;
                if (pick < 0)
                    return element;
            }
            return elements[elements.Length - 1];
        }

        void Update()
        {
            if (result == null || spinTime >= duration)
                return;

            spinTime = Mathf.Min(spinTime + Time.deltaTime, duration);
            // Eases out: fast at first, slowing to a stop on the slot.
            float rest = 1 - spinTime / duration;
            wheel.localEulerAngles = new Vector3(0, 0, angleTarget * (1 - rest * rest * rest));

            if (spinTime >= duration)
            {
                Finish();
            }
        }

        void Finish()
        {
            Array.ForEach(elements, (element) => element.RemoveCollider());

            WheelElement won = result;
            Grant(won);
            Describe(won, (desc) => {
                LuckyWheelPopup dialog = LuckyWheelPopup.Create(gameObject, LangueControl.GetBounsTitle(), desc,
                                                                won.item, won.eqCloth, won.eqHead, won.isHeart,
                                                                (popup) => {
                    Destroy(popup.gameObject);
                    callback(this);
                });
                dialog.amount = won.amount;
                PopupDialog.NormalizeDepths(dialog.gameObject);
            });
        }

        /// <summary>
        /// Grants through the same calls as the game's other rewards: hearts, equipment unlocks,
        /// coins on the saved user and items as bonus items, one per amount.
        /// </summary>
        static void Grant(WheelElement won)
        {
            int amount = Mathf.Max(1, won.amount);
            if (won.isHeart)
            {
                GameData.AddHeart(amount);
            }
            else if (won.eqHead != EQ_HEAD.CL_NONE)
            {
                GameData.UnlockHeadSlot(won.eqHead);
            }
            else if (won.eqCloth != EQ_CLOTH.EQ_NONE)
            {
                GameData.UnlockClothSlot(won.eqCloth);
            }
            else if (won.item == Constant.ITEMID.ITEMCOIN)
            {
                UserData.Clear();
                UserData.GetData(delegate(UserData user) {
                    user.coin += (uint)amount;
                    user.Save();
                });
            }
            else if (won.item != Constant.ITEMID.ITEM_NONE)
            {
                for (int i = 0; i < amount; i++)
                {
                    UserItemData.AddItemData(won.item, null);
                }
            }
        }

        static void Describe(WheelElement won, Action<string> callback)
        {
            int amount = Mathf.Max(1, won.amount);
            if (won.isHeart)
            {
                callback(string.Format(GameData.GetTranslate("You received heart x {0}"), amount));
            }
            else if (won.eqHead != EQ_HEAD.CL_NONE)
            {
                EqHeadData.GetData((EqHeadData[] list) => {
                    EqHeadData data = Array.Find(list, (head) => head.id == won.eqHead);
                    callback(data == null ? string.Empty : data.name);
                });
            }
            else if (won.eqCloth != EQ_CLOTH.EQ_NONE)
            {
                EqClothData.GetData((EqClothData[] list) => {
                    EqClothData data = Array.Find(list, (cloth) => cloth.id == won.eqCloth);
                    callback(data == null ? string.Empty : data.name);
                });
            }
            else if (won.item == Constant.ITEMID.ITEMCOIN)
            {
                callback(string.Format(GameData.GetTranslate("You received {0} coins"), amount));
            }
            else
            {
                ItemListData.GetItemList((ItemListData[] items) => {
                    ItemListData data = Array.Find(items, (entry) => entry.itemId == won.item);
                    callback(data == null ? string.Empty : data.name);
                });
            }
        }

        public static WheelMain Create(GameObject parent, Action<WheelMain> callback)
        {
            GameObject prefab = Resources.Load<GameObject>("UI/LuckyWheel/luckywheel");
            GameObject go = NGUITools.AddChild(parent, prefab);
            WheelMain wheel = go.GetComponent<WheelMain>();
            wheel.callback += callback;
            PopupDialog.NormalizeDepths(go);
            return wheel;
        }
    }
}
