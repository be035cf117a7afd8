// Stand-in for NGUI: TweenAlpha, tweens the alpha of the widget on its object.
using UnityEngine;

public class TweenAlpha : UITweener
{
    public float from = 1f;
    public float to = 1f;

    protected override void OnUpdate(float t)
    {
        UIWidget widget = GetComponent<UIWidget>();
        if (widget != null)
        {
            Color c = widget.color;
            c.a = Mathf.Lerp(from, to, t);
            widget.color = c;
        }
    }
}
