/*
 * Base for backpack equipment slot buttons: holds the icon texture that subclasses create and
 * tints it gray while the item is worn, white otherwise.
 */
using UnityEngine;

[RequireComponent(typeof(UIButtonMessage))]
[RequireComponent(typeof(Collider))]
public abstract class BackpackEquipmentButton : MonoBehaviour
{
    private bool _isWearing;

    protected UITexture uiTexture;

    public bool isWearing
    {
        get { return _isWearing; }

        set
        {
            _isWearing = value;
            SetColor(isWearing == true ? Color.gray : Color.white);
        }
    }

    private void SetColor(Color color)
    {
        // uiTexture is null until a subclass assigns an item; the exception is swallowed, so
        // setting isWearing earlier leaves the colour unapplied.
        try
        {
            uiTexture.color = color;
        }
        catch { }
    }

    protected abstract void ButtonClicked(GameObject gO);
    public abstract void Select();
}
