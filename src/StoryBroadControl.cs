/*
 * Drives one story board's tweens. Play starts each position and scale tween forward, and Finish
 * sets all their durations to zero to jump them to their end.
 */
using UnityEngine;

public class StoryBroadControl : MonoBehaviour
{
    public TweenPosition[] tp;
    public TweenScale[] ts;

	public void Play(){
		for(int i =0;i<tp.Length;i++){
            tp[i].PlayForward();
        }
		for(int i =0;i<ts.Length;i++){
            ts[i].PlayForward();
        }
    }
    public void Finish()
    {
        for (int i = 0; i < tp.Length; i++)
        {
            tp[i].duration = 0;
        }
		for(int i =0;i<ts.Length;i++){
            ts[i].duration = 0;
        }
    }
}
