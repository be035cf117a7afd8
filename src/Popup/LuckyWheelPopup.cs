/*
 * Shows a reward popup with a title, a description and the reward's icon drawn over a background
 * sprite. Create builds the popup from its prefab, fills both labels and assigns the head, cloth,
 * item and heart properties through their private setters. Each setter stores its value and then
 * adds a child icon under spriteIconBg at 70% of its size. The public amount setter shows the "x"
 * and number sprites only for counts above one. Create never sets amount, so callers set it after
 * Create returns.
 */
using UnityEngine;

namespace Popup
{
    public class LuckyWheelPopup : PopupDialog
    {
        [SerializeField] private UILabel lTitle;
        [SerializeField] private UILabel lDesc;

        /// <summary>
        /// Every reward icon is added as a child of this sprite, and its depth and size are the
        /// reference for the icon's depth and size.
        /// </summary>
        [SerializeField] private UISprite spriteIconBg;
        [SerializeField] private UISprite spriteX;
        [SerializeField] private UISprite spriteAmount;

        /// <summary>
        /// ITEM_NONE here, EQ_NONE and CL_NONE below, and false for the heart mean that no icon of
        /// that kind is shown.
        /// </summary>
        Constant.ITEMID _itemId = Constant.ITEMID.ITEM_NONE;

        EQ_CLOTH _eqCloth = EQ_CLOTH.EQ_NONE;

        EQ_HEAD _eqHead = EQ_HEAD.CL_NONE;

        bool _isHeart = false;

        int _amount = 0;

        public Constant.ITEMID itemId
        {
            get
            {
                return _itemId;
            }
            private set
            {
                // The backing field is stored before the ITEM_NONE check, so ITEM_NONE clears the value
                // without adding any icon.
                _itemId = value;

                if (itemId == Constant.ITEMID.ITEM_NONE)
                    return;

                // The prefab path comes from the enum member's name, so a member named FOO loads
                // "prefabs/Item/FOO". A prefab with that exact name must exist, because the result
                // is used without a null check.
                UISprite prefab = Resources.Load<UISprite>(string.Format("prefabs/Item/{0}", value.ToString()));
                UISprite clone = NGUITools.AddChild(spriteIconBg.gameObject, prefab.gameObject).GetComponent<UISprite>();
                // One depth above the background makes the icon draw on top of it.
                clone.depth = spriteIconBg.depth + 1;
                // Both sides are scaled by 0.7 and floored, so a 101×100 background gives a 70×70
                // icon.
                clone.width = Mathf.FloorToInt(spriteIconBg.width * 0.7f);
                clone.height = Mathf.FloorToInt(spriteIconBg.height * 0.7f);
            }
        }

        public EQ_CLOTH eqCloth
        {
            get
            {
                return _eqCloth;
            }
            private set
            {
                _eqCloth = value;

                if (eqCloth == EQ_CLOTH.EQ_NONE)
                    return;

                // Equipment icons come from plain textures in UI/Equipment rather than sprite
                // prefabs, so a new UITexture child is created and given that texture.
                Texture texture = Resources.Load<Texture>(string.Format("UI/Equipment/{0}", value.ToString()));
                UITexture icon = NGUITools.AddChild<UITexture>(spriteIconBg.gameObject);
                icon.mainTexture = texture;
                icon.depth = spriteIconBg.depth + 1;
                icon.width = Mathf.FloorToInt(spriteIconBg.width * 0.7f);
                icon.height = Mathf.FloorToInt(spriteIconBg.height * 0.7f);
            }
        }

        public EQ_HEAD eqHead
        {
            get
            {
                return _eqHead;
            }
            private set
            {
                _eqHead = value;

                if (eqHead == EQ_HEAD.CL_NONE)
                    return;

                // Head items use the same folder and sizing as cloth, so the two enums' names must
                // not collide with each other's file names.
                Texture texture = Resources.Load<Texture>(string.Format("UI/Equipment/{0}", value.ToString()));
                UITexture icon = NGUITools.AddChild<UITexture>(spriteIconBg.gameObject);
                icon.mainTexture = texture;
                icon.depth = spriteIconBg.depth + 1;
                icon.width = Mathf.FloorToInt(spriteIconBg.width * 0.7f);
                icon.height = Mathf.FloorToInt(spriteIconBg.height * 0.7f);
            }
        }

        public bool isHeart
        {
            get
            {
                return _isHeart;
            }
            private set
            {
                _isHeart = value;

                // False only stores the value. True adds a sprite cloned from the fixed "HEART"
                // item prefab. Nothing in these setters removes an icon added earlier.
                if (isHeart)
                {
                    UISprite prefab = Resources.Load<UISprite>(string.Format("prefabs/Item/{0}", "HEART"));
                    UISprite clone = NGUITools.AddChild(spriteIconBg.gameObject, prefab.gameObject).GetComponent<UISprite>();
                    clone.depth = spriteIconBg.depth + 1;
                    clone.width = Mathf.FloorToInt(spriteIconBg.width * 0.7f);
                    clone.height = Mathf.FloorToInt(spriteIconBg.height * 0.7f);
                }
            }
        }

        public int amount
        {
            get
            {
                return _amount;
            }
            set
            {
                _amount = value;
                // Amounts of 0 or 1 hide both the multiplier sign and the number.
                spriteX.gameObject.SetActive(amount > 1);
                spriteAmount.gameObject.SetActive(amount > 1);

                if (amount > 1)
                {
                    // The sprite name is built from the count, so 3 selects "no_3".
                    // MakePixelPerfect then resizes the widget to that sprite's native size.
                    spriteAmount.spriteName = string.Format("no_{0}", amount);
                    spriteAmount.MakePixelPerfect();
                }
            }
        }

        /// <summary>
        /// The touched object is not used; any touch routed here dismisses the popup.
        /// </summary>
        void ButtonTouch(GameObject gO)
        {
            Dismiss();
        }

        /// <summary>
        /// Each argument that is not the empty value (or isHeart true) adds its own icon, in head, cloth, item,
        /// heart order, each one depth above the background.
        /// </summary>
        public static Popup.LuckyWheelPopup Create(GameObject parent, string text, string desc, Constant.ITEMID itemId, EQ_CLOTH eqCloth, EQ_HEAD eqHead, bool isHeart, DialogDidDismissDelegate dismissCallback)
        {
            // The prefab must carry a LuckyWheelPopup component whose serialized label and sprite
            // references are set, because they are used directly below.
            GameObject prefab = Resources.Load<GameObject>("UI/Popup/popup_reward");
            GameObject clone = NGUITools.AddChild(parent, prefab);
            Popup.LuckyWheelPopup dialog = clone.GetComponent<Popup.LuckyWheelPopup>();
            dialog.lTitle.text = text;
            dialog.lDesc.text = desc;
            dialog.eqHead = eqHead;
            dialog.eqCloth = eqCloth;
            dialog.itemId = itemId;
            dialog.isHeart = isHeart;
            // The callback is added with +=, so it is invoked together with any handlers already
            // attached to the prefab's dialog.
            dialog.dismissCallback += dismissCallback;
            return dialog;
        }
    }
}
