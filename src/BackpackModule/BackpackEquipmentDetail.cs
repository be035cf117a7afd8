/*
 * Shows one clothing or headgear item in a popup and reports the player's choice to wear it. Each
 * Create overload builds the popup from a prefab under a parent and lifts its panel depth above
 * the nearest ancestor panel. It then stores either a cloth id or a head id with that id's select
 * callback. Start loads the item's icon and fills the title and description from the matching data
 * record. The wear button passes the stored id to its callback before dismissing.
 */
using UnityEngine;
using System;

namespace BackpackModule
{
    /// <summary>
    /// 角色「戴帽子」「穿衣服」的功能對話視窗
    /// </summary>
    public class BackpackEquipmentDetail : Popup.PopupDialog
    {
        [SerializeField] UILabel l_title;
        [SerializeField] UILabel l_desc;
        [SerializeField] UITexture texture_item;
        [SerializeField] UIButtonMessage b_select;
        [SerializeField] UIButtonMessage b_cancel;

        /// <summary>
        /// Each Create overload sets just one of these ids. Start and ButtonSuccss check the cloth
        /// id first, then the head id.
        /// </summary>
        EQ_CLOTH clothId;
        EQ_HEAD headId;

        /// <summary>
        /// These start as no-ops, so Create can add the caller's handler with += and ButtonSuccss
        /// can invoke them without a null check.
        /// </summary>
        ClothSelectDelegate clothDelegate = (clothId) => { };
        HeadSelectDelegate headDelegate = (headId) => { };
        public delegate void ClothSelectDelegate(EQ_CLOTH clothId);
        public delegate void HeadSelectDelegate(EQ_HEAD headId);

        void Start()
        {
            Texture texture = null;
            // The icon path is UI/Equipment/ plus the enum member name from ToString(), so each
            // resource must be named exactly after its enum member.
            if (clothId != EQ_CLOTH.EQ_NONE)
            {
                texture = Resources.Load<Texture>(string.Format("UI/Equipment/{0}", clothId.ToString()));
                EqClothData.GetData(clothes =>
                    {
                        // Array.Find yields null if no record has this id, so the data table must
                        // contain every id shown here.
                        EqClothData data = Array.Find(clothes, (cloth) => { return cloth.id == clothId; });
                        l_title.text = data.name;
                        l_desc.text = data.function;
                    });
            }
            else if (headId != EQ_HEAD.CL_NONE)
            {
                texture = Resources.Load<Texture>(string.Format("UI/Equipment/{0}", headId.ToString()));
                EqHeadData.GetData(heads =>
                    {
                        EqHeadData data = Array.Find(heads, (head) => { return head.id == headId; });
                        l_title.text = data.name;
                        l_desc.text = data.function;
                    });
            }
            // If neither id is set, texture stays null and the icon is cleared.
            texture_item.mainTexture = texture;
        }

        /// <summary>
        /// 按下「戴上」的按鈕後
        /// </summary>
        /// <param name="gO"></param>
        public void ButtonSuccss(GameObject gO)
        {
            // Hands the stored id to the select callback before dismissing. When neither id is
            // set, only the dismiss happens.
            if (clothId != EQ_CLOTH.EQ_NONE)
            {
                clothDelegate(clothId);
            }
            else if (headId != EQ_HEAD.CL_NONE)
            {
                headDelegate(headId);
            }
            this.Dismiss();
        }

        /// <summary>
        /// 按下「離開」按鈕後
        /// </summary>
        /// <param name="gO"></param>
        void ButtonCancel(GameObject gO)
        {
            // Dismisses without calling either select callback.
            this.Dismiss();
        }

        /// <summary>
        /// 在指定的 parent 上創出
        /// </summary>
        /// <param name="parent">GameObject 物件</param>
        /// <param name="itemId">這次要顯示的身上物品編號</param>
        /// <param name="clothCallback">按下「戴上」後所呼叫的方法</param>
        /// <param name="dismissCallback">對話視窗被關掉時所呼叫的方法</param>
        /// <returns>使用產生的視窗物件回傳</returns>
        public static BackpackEquipmentDetail Create(GameObject parent, EQ_CLOTH itemId , ClothSelectDelegate clothCallback, Popup.PopupDialog.DialogDidDismissDelegate dismissCallback)
        {
            UnityEngine.Object prefab = Resources.Load("UI/Popup/popup_backpackItem");
            GameObject dialog = NGUITools.AddChild(parent, prefab as GameObject);

            // 讓對話窗深度(depth)是父層物件最後一個有包含 UIPanel 所 +3，這是為了「在 backpack隨機獲得衣服」時，父層 backpack 的 target focus 會覆蓋掉 popup_backpackitem 與 Emitter
            Transform ancestor = dialog.transform;
            UIPanel panel = null;

            // Walks up from the dialog's parent and stops at the first ancestor holding a UIPanel,
            // so the nearest enclosing panel is used. Reaching the root leaves panel null.
            while (panel == null)
            {
                ancestor = ancestor.parent;
                if (ancestor == null)
                {
                    break;
                }
                panel = ancestor.GetComponent<UIPanel>();
            }

            if (panel != null)
            {
                // For example, an ancestor panel at depth 5 gives this dialog depth 8. With no
                // ancestor panel, the prefab's own depth is kept.
                dialog.GetComponent<UIPanel>().depth = panel.depth + 3;
            }
            

            BackpackEquipmentDetail script = dialog.GetComponent<BackpackEquipmentDetail>();
            // Only clothId is set here, so Start and ButtonSuccss take the cloth branch as long as
            // itemId is not EQ_NONE.
            script.clothId = itemId;
            script.clothDelegate += clothCallback;
            // dismissCallback is the base PopupDialog's field, and the handler is added to it
            // rather than replacing it.
            script.dismissCallback += dismissCallback;

            return script;
        }

        /// <summary>
        /// 在指定的 parent 上創出帽子
        /// </summary>
        /// <param name="parent">GameObject 物件</param>
        /// <param name="itemId">這次要顯示的身上物品編號</param>
        /// <param name="headCallback">按下「戴上」後所呼叫的方法</param>
        /// <param name="dismissCallback">對話視窗被關掉時所呼叫的方法</param>
        /// <returns>使用產生的視窗物件回傳</returns>
        public static BackpackEquipmentDetail Create(GameObject parent, EQ_HEAD itemId, HeadSelectDelegate headCallback, Popup.PopupDialog.DialogDidDismissDelegate dismissCallback)
        {
            // Same setup as the cloth overload, except that it stores a head id and a head
            // callback.
            UnityEngine.Object prefab = Resources.Load("UI/Popup/popup_backpackItem");
            GameObject dialog = NGUITools.AddChild(parent, prefab as GameObject);

            // 讓對話窗深度(depth)是父層物件最後一個有包含 UIPanel 所 +3，這是為了「在 backpack隨機獲得衣服」時，父層 backpack 的 target focus 會覆蓋掉 popup_backpackitem 與 Emitter
            Transform ancestor = dialog.transform;
            UIPanel panel = null;

            while (panel == null)
            {
                ancestor = ancestor.parent;
                if (ancestor == null)
                {
                    break;
                }
                panel = ancestor.GetComponent<UIPanel>();
            }

            if (panel != null)
            {
                dialog.GetComponent<UIPanel>().depth = panel.depth + 3;
            }


            BackpackEquipmentDetail script = dialog.GetComponent<BackpackEquipmentDetail>();
            script.headId = itemId;
            script.headDelegate += headCallback;
            script.dismissCallback += dismissCallback;

            return script;
        }
    }
}
