/*
 * Equipment button for a cloth slot: assigning item loads that cloth's texture into a child
 * UITexture, and clicks or Select pass the button itself to one registered callback. The texture
 * child is made on the first assignment, which is also what lets the base class's isWearing tint
 * take effect.
 */
using UnityEngine;

public class BackpackEquipClothButton : BackpackEquipmentButton
{
    private EQ_CLOTH _item;

    public delegate void ClothSelected(BackpackEquipClothButton button);
    private ClothSelected _callback = new ClothSelected(button => { });

    public EQ_CLOTH item
    {
        get { return _item; }

        set
        {
            _item = value;
            if (uiTexture == null)
            {
                // Created once, at 90% of the button's size rounded up (a 101x60 button gives
                // 91x54), one depth above the button so it draws on top.
                uiTexture = NGUITools.AddChild<UITexture>(gameObject);
                uiTexture.width = Mathf.CeilToInt(0.9f * GetComponent<UIWidget>().width);
                uiTexture.height = Mathf.CeilToInt(0.9f * GetComponent<UIWidget>().height);
                uiTexture.depth = GetComponent<UIWidget>().depth + 1;
            }
            if (uiTexture.mainTexture != null)
            {
                // Unloads the previous item's texture before the new one is loaded.
                Resources.UnloadAsset(uiTexture.mainTexture);
            }

            Texture texture = Resources.Load<Texture>(string.Format("UI/Equipment/{0}", item));
            uiTexture.mainTexture = texture;
        }
    }

    public void SetCallback(ClothSelected callback)
    {
        // Each call replaces the earlier listener; the no-op keeps _callback callable even for a
        // null argument.
        _callback = new ClothSelected(button => { });
        _callback += callback;
    }

    protected override void ButtonClicked(GameObject gO)
    {
        if (gO == this.gameObject)
        {
            _callback(this);
        }
    }

    public override void Select()
    {
        ButtonClicked(this.gameObject);
    }
}
