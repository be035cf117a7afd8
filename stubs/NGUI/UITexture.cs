// Stand-in for NGUI: UITexture, a widget that holds its texture.
using UnityEngine;

public class UITexture : UIWidget
{
    public Texture mainTexture;
}
