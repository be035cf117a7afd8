// Stand-in for NGUI: UIPanel, holds its depth and clip range.
using UnityEngine;

public class UIPanel : MonoBehaviour
{
    public int depth;
    public Vector4 clipRange;

    public static int CompareFunc(UIPanel a, UIPanel b)
    {
        return a.depth.CompareTo(b.depth);
    }

    // Nothing is drawn, so there is nothing to rebuild.
    public void Refresh()
    {
    }
}
