using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// The motion list is static, so it is shared by every manager and outlives any one of them until
/// Clear is called.
/// </summary>
public class MotionManager : MonoBehaviour
{
	public static MotionManager instance;
	static List<MotionObject> animlist = new List<MotionObject>();
	
	void Awake()
	{
		instance = this;
	}

	public static void Clear()
	{
		for (int i = 0; i < animlist.Count; i++)
		{
			// Only entries marked RemoveWhenFinish are destroyed. The others are just dropped from
			// the list.
			if (animlist[i].RemoveWhenFinish)
				GameObject.Destroy(animlist[i]);
		}
		animlist.Clear();
	}


	public static void Add(MotionObject a)
	{
		// Duplicates are ignored so that a motion advances only once per frame.
		if (!animlist.Contains(a))
		{
			animlist.Add(a);
		}
	}

	public static void Remove(MotionObject a)
	{
		// Marking the motion FINISH stops hasMotionRunning from counting it.
		a.astate = MOTIONSTATE.FINISH;
		animlist.Remove(a);
	}

	public static bool IsGameObjectExsit(GameObject a)
	{
		for (int i = 0; i < animlist.Count; i++)
		{
			if (animlist[i].gameObject == a)
				return true;
		}
		return false;
	}

	public static bool IsMotionExsit(MotionObject a)
	{
		for (int i = 0; i < animlist.Count; i++)
		{
			if (animlist[i] == a)
				return true;
		}
		return false;
	}

    public static bool hasMotionRunning()
    {
        for (int i=0;i<animlist.Count;i++)
        {
            if (animlist[i].astate == MOTIONSTATE.RUNNING
                || animlist[i].astate == MOTIONSTATE.START)
                return true;
        }
        return false;
    }

	public void Update()
	{
		UpdateMgr(Time.deltaTime);
	}

	public void UpdateMgr(float dt)
	{
		for (int i = 0; i < animlist.Count; i++)
		{
			MotionObject a = animlist[i];
			// START becomes RUNNING in the same frame, so time already advances on the first
			// frame.
			if (a.astate == MOTIONSTATE.START)
			{
				a.astate = MOTIONSTATE.RUNNING;
			}
			if (a.astate == MOTIONSTATE.RUNNING)
			{


				a.curtime += dt;
				// Delay is included in curtime. With delay 0.5 and duration 2, the motion finishes
				// when curtime reaches 2.5.
				if (Mathf.Max(a.curtime - a.delay, 0) >= a.duration)
				{
					a.astate = MOTIONSTATE.FINISH;
					if (a.reverse)
					{
						if (a.changepos)
							a.SetPostition(a.startpos);
						if (a.changescale)
							a.SetScale(a.startScale);
						if (a.changeAphla)
							a.SetAphla(a.startaphla);
						if (a.changeRotation)
							a.SetRotation(a.startrot);
					}
					else
					{
						if (a.changepos)
							a.SetPostition(a.endposition);

						if (a.changescale)
							a.SetScale(a.endScale);

						if (a.changeAphla)
							a.SetAphla(a.endaphla);

						if (a.changeRotation)
							a.SetRotation(a.endrot);
					}

					// With reverseCycle, a loop counts only after the backward half, so one loop
					// is forward plus back. A loop value of -1 repeats forever.
					if ((a.reverseCycle && a.reverse) || !a.reverseCycle)
					{
						if (a.loop != -1)
							a.curloop++;
					}
					
					if (!a.reverseCycle)
					{
						if (a.loop > a.curloop || a.loop == -1)
						{
							a.astate = MOTIONSTATE.START;
							// A restart sets curtime to delay, so the delay applies only before
							// the first pass.
							a.curtime = a.delay;
							continue;
						}
					}

					if (a.reverseCycle)
					{
						if (a.loop > a.curloop || a.loop == -1)
						{
							a.astate = MOTIONSTATE.START;
							a.curtime = a.delay;
							a.reverse = !a.reverse;
							continue;
						}
					}


				}
				else
				{
					// For example, curtime 1.5, delay 0.5 and duration 2 give 0.5. Ease turns that
					// into sin(pi/4), about 0.707.
					float value = Mathf.Max(a.curtime - a.delay, 0) / a.duration;
					if (a.reverse)
						value = 1 - value;
					if (a.animtype == MOTIONTYPE.Ease)
					{
						value = Mathf.Sin(value * Mathf.PI * 0.5f);
					}

					if (a.changepos)
					{
						Vector3 newpos = a.endposition - a.startpos;
						newpos = a.startpos + newpos * value;
						a.SetPostition(newpos);
					}

					if (a.changeRotation)
					{
						Vector3 newrot = a.endrot - a.startrot;
						newrot = a.startrot + newrot * value;
						a.SetRotation(newrot);
					}
					
					if (a.jump)
					{
                        Vector3 newy;
						// Time is doubled here. With delay 0 and duration 2, curtime 0.5 gives
						// 0.5.
						float jumpvalue = Mathf.Max((a.curtime - a.delay) * 2, 0) / a.duration;
                        if (a.reverse)
                        {
                            jumpvalue = 1 - jumpvalue;
                        }

                        jumpvalue = Mathf.Sin(jumpvalue * Mathf.PI * 0.5f);
                        
                        newy = a.jumpheigh * Mathf.Sin(jumpvalue);
                        a.SetPostitionOffset(newy);
                    }

					if (a.changescale)
					{
						Vector3 newscale = a.endScale - a.startScale;
						newscale = a.startScale + newscale * value;
						a.SetScale(newscale);
					}

					if (a.changeAphla)
					{
						float newaphla = a.endaphla - a.startaphla;
						newaphla = a.startaphla + newaphla * value;
						a.SetAphla(newaphla);
					}
				}

				// This is reached only on a final pass, because restarted loops continue above.
				if (a.astate == MOTIONSTATE.FINISH)
				{
					if (a.motionCB != null)
						a.motionCB.SendMessage("FinishMotion", a);

					if (a.RemoveWhenFinish && a.curloop>= a.loop)
					{
						Remove(a);
						GameObject.Destroy(a);
						// Remove shifts the later entries down by one, so the index steps back to
						// avoid skipping the next entry.
						i--;
					}
				}
			}

		}

	}

}
