using UnityEngine;

/// <summary>
/// One of the three item slots of the maze screen: shows the item and how many the backpack
/// holds, and uses one on click.
/// </summary>
public class MainGameItemButton : MainGameButton {
    public const string NAME_PREFIX = "ItemButton_";

    private BoxCollider boxCollider;
    private UILabel l_num;
    private int numOfItem;

    private Constant.ITEMID _item;
    public Constant.ITEMID item {
        get {
            return _item;
        }
        private set {
            _item = value;
        }
    }

    public Vector2 size {
        get {
            return new Vector2(boxCollider.size.x, boxCollider.size.y);
        }
    }

    /// <summary>
    /// An empty slot, an item the backpack no longer holds, or one whose effect is still running
    /// (PlayerControl.checkItem) cannot be used.
    /// </summary>
    public bool canUse {
        get {
            return item != Constant.ITEMID.ITEM_NONE && numOfItem > 0 && PlayerControl.instance.checkItem(item);
        }
    }

    /// <summary>
    /// The effect is applied only after the server side has taken one item away.
    /// </summary>
    public void UseItem() {
        Constant.ITEMID itemId = item;
        Connection.RAMClient.instance.UserItem(itemId, useItemReponse => {
            if (useItemReponse.success) {
                PlayerControl.instance.useItem(itemId);
            }
        });
    }

    /// <summary>
    /// Create button. The prefab needs a BoxCollider (size reads from it) and a UILabel for the
    /// count; the item icon is its prefab under prefabs/Item. callback may be null.
    /// </summary>
    public static MainGameItemButton Create(Constant.ITEMID item, GameObject parent, ButtonEvenDelegate callback) {
        var prefab = Resources.Load<GameObject>("UI/MainGame/Item/btn_item");
        var obj = NGUITools.AddChild(parent, prefab);
        obj.name = NAME_PREFIX + item;
        var button = obj.AddComponent<MainGameItemButton>();
        button.boxCollider = (BoxCollider)obj.collider;
        button.l_num = obj.GetComponentInChildren<UILabel>();
        button.item = item;
        button.callback += callback;
        SetupButtonHandler(obj);
        // The hotkey sends ButtonHandleClick with its own object, so it sits on the button itself.
        obj.AddComponent<Hotkey>();

        button.l_num.text = string.Empty;
        if (item != Constant.ITEMID.ITEM_NONE) {
            NGUITools.AddChild(obj, Resources.Load<GameObject>(string.Format("prefabs/Item/{0}", item)));
            UserItemData.GetItemDatas(items => {
                int count = System.Array.FindAll(items, temp => temp.itemType == item).Length;
                button.numOfItem = count;
                button.l_num.text = count.ToString();
            });
        }

        return button;
    }
}
