// Stand-in for NGUI: UITweener, the base of the tweens. Enabled, it runs each Update from `from`
// to `to` (or back) over `duration` seconds of Time.deltaTime, then calls onFinished and disables
// itself. A zero duration ends at once.
using System.Collections.Generic;
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
    public float duration = 1f;
    public int tweenGroup;
    public List<EventDelegate> onFinished = new List<EventDelegate>();

    float factor;
    bool forward = true;

    protected abstract void OnUpdate(float t);

    protected void Update()
    {
        float step = duration > 0f ? Time.deltaTime / duration : 1f;
        factor = Mathf.Clamp(factor + (forward ? step : -step), 0f, 1f);
        OnUpdate(factor);
        if (factor == (forward ? 1f : 0f))
        {
            enabled = false;
            foreach (EventDelegate ed in new List<EventDelegate>(onFinished))
            {
                ed.Execute();
            }
        }
    }

    public void Play()
    {
        PlayForward();
    }

    public void PlayForward()
    {
        forward = true;
        enabled = true;
    }

    public void PlayReverse()
    {
        forward = false;
        enabled = true;
    }

    public void ResetToBeginning()
    {
        factor = forward ? 0f : 1f;
        OnUpdate(factor);
    }
}
