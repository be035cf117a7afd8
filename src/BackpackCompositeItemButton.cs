/*
 * Shows one item icon on an NGUI button and reports that item's id to a single registered callback
 * when the button is clicked or Select is called. Assigning item rebuilds the icon child from a
 * prefab, and isComposed tints that icon, so item has to be set before isComposed.
 */
using UnityEngine;

[RequireComponent(typeof(UIButtonMessage))]
public class BackpackCompositeItemButton : MonoBehaviour
{
    public delegate void ItemSelected(Constant.ITEMID itemId);

    private Constant.ITEMID _item;
    private bool _isComposed = true;

    private GameObject gO_item;

    /// <summary>
    /// Starts as a no-op so _callback can be invoked before any SetCallback.
    /// </summary>
    private ItemSelected _callback = new ItemSelected(itemId => { });

    public Constant.ITEMID item
    {
        get { return _item; }

        set
        {
            _item = value;
            if (gO_item != null)
            {
                Destroy(gO_item);
            }

            // The prefab path uses the name of the enum value, so each item id needs a prefab of
            // that name under prefabs/Item.
            GameObject prefab = Resources.Load<GameObject>(string.Format("prefabs/Item/{0}", _item));
            gO_item = NGUITools.AddChild(this.gameObject, prefab);

            UISprite uiSprite = gO_item.GetComponent<UISprite>();
            // One step above the button's own widget depth so the icon draws over the button
            // background.
            uiSprite.depth = GetComponent<UIWidget>().depth + 1;
        }
    }

    public bool isComposed
    {
        get { return _isComposed; }

        set
        {
            _isComposed = value;
            SetColor(isComposed == true ? Color.white : Color.gray);
        }
    }

    public void SetCallback(ItemSelected callback)
    {
        // Resetting to the no-op first makes each call replace the previous listener instead of
        // adding to it; a null callback leaves just the no-op.
        _callback = new ItemSelected(itemId => { });
        _callback += callback;
    }

    public void Select()
    {
        ButtonClicked(this.gameObject);
    }

    private void ButtonClicked(GameObject gO)
    {
        if (gO == this.gameObject)
        {
            _callback(item);
        }
    }

    private void SetColor(Color color)
    {
        gO_item.GetComponent<UISprite>().color = color;
    }
}
