// Stand-in for NGUI: TweenWidth, tweens the width of the widget on its object.
using UnityEngine;

public class TweenWidth : UITweener
{
    public int from;
    public int to;

    protected override void OnUpdate(float t)
    {
        UIWidget widget = GetComponent<UIWidget>();
        if (widget != null)
        {
            widget.width = Mathf.RoundToInt(Mathf.Lerp(from, to, t));
        }
    }
}
