/*
 * Shows one material needed for a skill upgrade: it loads the item's icon prefab by the ID's name,
 * adds it under this object, prints "have/need" and tints the background, label and icon by
 * whether the stock covers the need. Clear restores the grey "-/-" look and destroys the icon.
 * SetData calls Clear first, so only one icon exists at a time. IsAvailable answers from the
 * counts SetData stored.
 */
using UnityEngine;

namespace BackpackModule
{
    public class PageCharacterUpgradeSkill : MonoBehaviour
    {

        private const string PATH = "prefabs/Item/{0}";
        [SerializeField]
        private UILabel labelAmount;
        [SerializeField]
        private UISprite spriteBg;

        
        private UISprite spriteItem;
        private int amountNeeded = 0;
        private int amountContain = 0;
        private Constant.ITEMID itemId;
        
        readonly Color COLOR_OFF = new Color(161f / 255f, 161f / 255f, 161f / 255f);
        readonly Color COLOR_ON_BG = new Color(126f / 255f, 233f / 255f, 220f / 255f);


        public void Clear()
        {
            spriteBg.color = COLOR_OFF;
            labelAmount.color = COLOR_OFF;

            labelAmount.text = "-/-";

            if (spriteItem != null)
            {
                Destroy(spriteItem.gameObject);
            }
        }

        public void SetData(Constant.ITEMID itemId, int amountNeeded, int amountContain)
        {
            Clear();

            this.itemId = itemId;
            // When no prefab matches the ID, need 0 and have -1 are stored, so IsAvailable returns
            // false (-1 < 0) unless the ID is ITEM_NONE; the label keeps the "-/-" that Clear set.
            var itemGo = Resources.Load<GameObject>(string.Format(PATH, itemId.ToString()));
            if (itemGo == null)
            {
                this.amountNeeded = 0;
                this.amountContain = -1;
                return;
            }
            spriteItem = NGUITools.AddChild(this.gameObject, itemGo).GetComponent<UISprite>();
            this.amountNeeded = amountNeeded;
            this.amountContain = amountContain;
            labelAmount.text = string.Format("{0}/{1}", this.amountContain, this.amountNeeded);


            // Having exactly enough counts as met: have 3, need 3 gives the teal background and
            // white text, while have 2 stays grey.
            if (this.amountContain >= this.amountNeeded)
            {
                spriteBg.color = COLOR_ON_BG;
                labelAmount.color = Color.white;
                spriteItem.color = Color.white;
            }
            else
            {
                spriteBg.color = COLOR_OFF;
                labelAmount.color = COLOR_OFF;
                spriteItem.color = COLOR_OFF;
            }

            // The icon draws one depth above the background and fills 90% of it; a 100×80
            // background gives a 90×72 icon.
            spriteItem.depth = spriteBg.depth + 1;
            spriteItem.width = Mathf.FloorToInt(spriteBg.width * 0.9f);
            spriteItem.height = Mathf.FloorToInt(spriteBg.height * 0.9f);
        }

        public bool IsAvailable()
        {
            // An ITEM_NONE slot counts as met whatever the stored counts are.
            if (itemId == Constant.ITEMID.ITEM_NONE)
                return true;
            else
                return amountContain >= amountNeeded;
        }

    }
}
