/*
 * Equipment button for a head slot: assigning item shows that head piece's texture in a child
 * UITexture, and clicks or Select hand this button to one registered callback. The UITexture is
 * built on the first assignment and reused afterwards, so isWearing tints nothing until an item
 * has been set.
 */
using UnityEngine;

public class BackpackEquipHeadButton : BackpackEquipmentButton
{
    private EQ_HEAD _item;

    public delegate void HeadSelected(BackpackEquipHeadButton button);
    private HeadSelected _callback = new HeadSelected(button => { });

    public EQ_HEAD item
    {
        get { return _item; }

        set
        {
            _item = value;
            if (uiTexture == null)
            {
                // Made on first use only, sized to 90% of the button rounded up (e.g. 80x80 gives
                // 72x72) and one depth above it.
                uiTexture = NGUITools.AddChild<UITexture>(gameObject);
                uiTexture.width = Mathf.CeilToInt(0.9f * GetComponent<UIWidget>().width);
                uiTexture.height = Mathf.CeilToInt(0.9f * GetComponent<UIWidget>().height);
                uiTexture.depth = GetComponent<UIWidget>().depth + 1;
            }
            if (uiTexture.mainTexture != null)
            {
                // Frees the texture of the previous head item before loading the next from
                // UI/Equipment by the enum value's name.
                Resources.UnloadAsset(uiTexture.mainTexture);
            }

            Texture texture = Resources.Load<Texture>(string.Format("UI/Equipment/{0}", item));
            uiTexture.mainTexture = texture;
        }
    }

    public void SetCallback(HeadSelected callback)
    {
        // Replaces any earlier listener rather than stacking a second one.
        _callback = new HeadSelected(button => { });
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
