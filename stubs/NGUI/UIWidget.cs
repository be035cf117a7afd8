// Stand-in for NGUI: UIWidget, the base of the drawn widgets; holds depth, colour and size.
using UnityEngine;

public class UIWidget : MonoBehaviour
{
    public int depth;
    public Color color = Color.white;
    public int width;
    public int height;

    // Orders by the depth of the widget's panel (nearest UIPanel above it), then by its own depth.
    public static int PanelCompareFunc(UIWidget left, UIWidget right)
    {
        int result = PanelDepth(left).CompareTo(PanelDepth(right));
        return result != 0 ? result : left.depth.CompareTo(right.depth);
    }

    static int PanelDepth(UIWidget widget)
    {
        for (Transform t = widget.transform; t != null; t = t.parent)
        {
            UIPanel panel = t.GetComponent<UIPanel>();
            if (panel != null)
            {
                return panel.depth;
            }
        }
        return 0;
    }
}
