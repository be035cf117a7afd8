// Stand-in for NGUI: TweenPosition, tweens the local position.
using UnityEngine;

public class TweenPosition : UITweener
{
    public Vector3 from;
    public Vector3 to;

    protected override void OnUpdate(float t)
    {
        transform.localPosition = Vector3.Lerp(from, to, t);
    }
}
