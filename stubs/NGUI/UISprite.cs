// Stand-in for NGUI: UISprite, a widget that holds its atlas and sprite name.
public class UISprite : UIWidget
{
    public UIAtlas atlas;
    public string spriteName;

    // No pixel data here, so the size is left as it is.
    public void MakePixelPerfect()
    {
    }
}
