/*
 * Selection slot button that can be locked, hold an item icon with a count, or be empty. Locking
 * shows the lock backgrounds, hides the count, destroys the icon and disables clicks, while
 * canSelect greys the unlocked slot and turns its collider off. A click passes the slot and its
 * item to addSelectCallback; a double click empties the slot and then calls
 * removeSelectionCallback.
 */
using UnityEngine;

[RequireComponent(typeof(BoxCollider))]
[RequireComponent(typeof(UIButtonMessage))]
public class BackpackItemSelectButton : MonoBehaviour
{
    public delegate void AddToSelectionCallback(BackpackItemSelectButton button, Constant.ITEMID itemId);
    public AddToSelectionCallback addSelectCallback;

    public delegate void RemoveSelectionCallback(BackpackItemSelectButton button);
    public RemoveSelectionCallback removeSelectionCallback;

    [SerializeField]
    private GameObject gO_lockPlus;

    [SerializeField]
    private GameObject gO_lockBg;

    [SerializeField]
    private GameObject gO_unlockBg;

    [SerializeField]
    private UILabel l_number;

    private GameObject gO_item;
    private Constant.ITEMID _item;
    private int _number;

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
            // ITEM_EMPTY makes no icon and blanks the count; the number setter fills the label
            // again.
            if (item != Constant.ITEMID.ITEM_EMPTY)
            {
                GameObject prefab = Resources.Load<GameObject>(string.Format("prefabs/Item/{0}", item));
                // Parented under the unlocked background, so the icon is hidden with it when
                // locked; it keeps the prefab's colour until canSelect is set again.
                gO_item = NGUITools.AddChild(gO_unlockBg, prefab);
            }
            else
            {
                l_number.text = string.Empty;
            }
        }
    }

    private bool _isLock { get; set; }

    public bool isLock
    {
        get { return _isLock; }

        set
        {
            // canSelect is set before the flag stops it, so locking turns the collider and
            // colours off; unlocking turns them back on below, once the flag is cleared.
            canSelect = !value;
            _isLock = value;

            // Locking swaps the backgrounds and hides the count.
            gO_lockPlus.SetActive(isLock);
            gO_lockBg.SetActive(isLock);
            gO_unlockBg.SetActive(!isLock);
            l_number.gameObject.SetActive(!isLock);

            // The flag is already true when locked, so this assignment has effect only when
            // unlocking.
            canSelect = !isLock;

            if(isLock == true && gO_item != null)
            {
                Destroy(gO_item);
            }
        }
    }

    private bool _canSelect { get; set; }

    public bool canSelect
    {
        get { return _canSelect; }

        set
        {
            // Ignored while locked, so a locked slot keeps its collider off and its stored value
            // until isLock is cleared.
            if (isLock == false)
            {
                _canSelect = value;

                // With the collider off, clicks stop reaching ButtonClicked; Select still calls it
                // directly but then fails the canSelect check.
                collider.enabled = _canSelect;
                gO_unlockBg.GetComponent<UISprite>().color = _canSelect == true ? Color.white : Color.gray;
                if (gO_item != null)
                {
                    gO_item.GetComponent<UISprite>().color = _canSelect == true ? Color.white : Color.gray;
                }
                Color textColor = l_number.color;
                // Half opacity for the count when unselectable, keeping the label's RGB.
                textColor.a = _canSelect == true ? 1 : 0.5f;
                l_number.color = textColor;
            }
        }
    }

    public int number
    {
        get { return _number; }

        set
        {
            _number = value;
            l_number.text = string.Format("{0}", number);
        }
    }

    private void ButtonClicked(GameObject gO)
    {
        // A missing addSelectCallback makes a click do nothing.
        if (gO == this.gameObject && canSelect == true && addSelectCallback != null)
        {
            addSelectCallback(this, item);
        }
    }

    private void ButtonDoubleClick(GameObject gO)
    {
        Debug.Log("double clicked : " + item);
        if (gO == this.gameObject && canSelect == true)
        {
            // Emptying first destroys the icon and blanks the count before the listener is told.
            item = Constant.ITEMID.ITEM_EMPTY;
            removeSelectionCallback(this);
        }
    }

    public void Select()
    {
        ButtonClicked(this.gameObject);
    }

    public void DoubleClick()
    {
        ButtonDoubleClick(this.gameObject);
    }
}
