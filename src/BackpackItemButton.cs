/*
 * Backpack slot button that is in one of three states: empty, a plus slot, or holding a user item
 * whose icon prefab is made as a child. Going empty or plus destroys the icon and clears the
 * selling tick, and canSelect is forced false while empty. The count label and colours are
 * refreshed only by their own setters, so callers set numOfItem and canSelect after changing the
 * state. Clicks and Select reach one registered callback only while canSelect is true.
 */
using UnityEngine;

[RequireComponent(typeof(UIButtonMessage))]
public class BackpackItemButton : MonoBehaviour
{
    [SerializeField]
    private GameObject gO_tick;

    [SerializeField]
    private UILabel l_num;

    [SerializeField]
    private GameObject gO_plus;

    private GameObject gO_item;

    private bool _isEmpty;
    private bool _isPlus;
    private int _numOfItem;
    private UserItemData _item;
    private ItemListData.Category _category;
    private bool _isSelling;

    public delegate void ItemSelected(BackpackItemButton button);
    private ItemSelected _callback = new ItemSelected(button => { });

    private bool _canSelect = true;

    public bool isEmpty
    {
        get { return _isEmpty; }

        set
        {
            _isEmpty = value;
            if (isEmpty == true)
            {
                try
                {
                    Destroy(gO_item);
                }
                catch { }

                // _isEmpty is already true here, so canSelect's setter forces false whatever value
                // it is given.
                canSelect = false;

                isSelling = false;
                gO_plus.SetActive(false);
            }
        }
    }

    public bool isPlus { 
        get { return _isPlus; } 

        set
        {
            _isPlus = value;
            if (isPlus == true)
            {
                try { Destroy(gO_item); }
                catch { }

                gO_plus.SetActive(true);
                isSelling = false;
                // A plus slot stays selectable, unlike an empty one, unless isEmpty is also true.
                canSelect = true;
            }
            else
            {
                gO_plus.SetActive(false);
            }
        }
    }

    public int numOfItem
    {
        get { return _numOfItem; }

        set
        {
            _numOfItem = value;
            // Plus and empty slots show no count; the label is not refreshed when those flags
            // change later, so set this after them.
            if (isPlus == true || isEmpty == true)
            {
                l_num.text = string.Empty;
            }
            else
            {
                l_num.text = numOfItem.ToString();
            }
        }
    }

    public UserItemData item
    {
        get { return _item; }

        set
        {
            _item = value;
            if (gO_item != null)
            {
                Destroy(gO_item);
            }
            // Clearing both flags hides the plus marker but leaves canSelect as it was, so an item
            // placed in a slot that was empty stays unselectable and keeps the prefab's colour
            // until canSelect is set again.
            isPlus = false;
            isEmpty = false;

            // The prefab is found by the name of the item's itemType value.
            GameObject prefab = Resources.Load<GameObject>(string.Format("prefabs/Item/{0}", item.itemType));
            gO_item = NGUITools.AddChild(this.gameObject, prefab);
        }
    }

    public ItemListData.Category category
    {
        get { return _category; }

        set
        {
            _category = value;
            // Only these two categories change the background sprite; any other value keeps the
            // current one.
            switch (category)
            {
                case ItemListData.Category.Consumable:
                    GetComponent<UISprite>().spriteName = "backpack_item_08";
                    break;

                case ItemListData.Category.Material:
                    GetComponent<UISprite>().spriteName = "backpack_item_07";
                    break;
            }
        }
    }

    public bool canSelect
    {
        get { return _canSelect; }

        set
        {
            if (isEmpty == true)
            {
                value = false;
            }

            _canSelect = value;
            SetColor(canSelect == true ? Color.white : Color.gray);
        }
    }
    
    public bool isSelling
    {
        get { return _isSelling; }

        set
        {
            _isSelling = value;
            gO_tick.SetActive(value);
        }
    }


    public void SetCallback(ItemSelected callback)
    {
        _callback = new ItemSelected(button => { });
        _callback += callback;
    }

    public void SetSelectingAnimation(bool isAnimating) 
    {      
    }

    public void Select()
    {
        ButtonClicked(this.gameObject);
    }

    private void ButtonClicked(GameObject gO)
    {
        // An unselectable slot ignores both real clicks and Select.
        if (gO == this.gameObject && canSelect == true)
        {
            _callback(this);
        }
    }

    private void SetColor(Color color)
    {
        if (gO_item != null)
        {
            gO_item.GetComponent<UISprite>().color = color;
        }
        GetComponent<UISprite>().color = color;

        // Only exact white restores the count's full opacity; any other colour, here gray, halves
        // its alpha while keeping its RGB.
        if (color == Color.white)
        {
            Color textColor = l_num.color;
            textColor.a = 1;
            l_num.color = textColor;
        }
        else
        {
            Color textColor = l_num.color;
            textColor.a = 0.5f;
            l_num.color = textColor;
        }

    }
}
