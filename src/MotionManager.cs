/*
 * Drives tweens for MotionObject components held in one static list. Each frame, every START or
 * RUNNING motion advances its curtime and interpolates position, rotation, scale and alpha between
 * its start and end values, with an optional jump offset. On completion it snaps to the final
 * values and then loops, ping-pongs or finishes. Finishing motions notify motionCB and are removed
 * and destroyed if RemoveWhenFinish is set.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class MotionManager : MonoBehaviour
{
	public static MotionManager instance;
	/// <summary>
	/// The list is static, so it is shared by every MotionManager and survives scene changes until
	/// Clear runs.
	/// </summary>
	static List<MotionObject> animlist = new List<MotionObject>();
	
	void Awake()
	{
		instance = this;
	}

	public static void Clear()
	{
		// Only RemoveWhenFinish motions are destroyed; the others stay alive but are no longer
		// updated once the list is emptied.
		for (int i = 0; i < animlist.Count; i++)
		{
			if (animlist[i].RemoveWhenFinish)
				GameObject.Destroy(animlist[i]);
		}
		animlist.Clear();
	}


	public static void Add(MotionObject motion)
	{
		if (!animlist.Contains(motion))
		{
			animlist.Add(motion);
		}
	}

	public static void Remove(MotionObject motion)
	{
		motion.astate = MOTIONSTATE.FINISH;
		animlist.Remove(motion);
	}

	public static bool IsGameObjectExsit(GameObject target)
	{
		for (int i = 0; i < animlist.Count; i++)
		{
			if (animlist[i].gameObject == target)
				return true;
		}
		return false;
	}

	public static bool IsMotionExsit(MotionObject motion)
	{
		for (int i = 0; i < animlist.Count; i++)
		{
			if (animlist[i] == motion)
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
			MotionObject motion = animlist[i];
			// A motion goes from START to RUNNING and advances in the same frame.
			if (motion.astate == MOTIONSTATE.START)
			{
				motion.astate = MOTIONSTATE.RUNNING;
			}
			if (motion.astate == MOTIONSTATE.RUNNING)
			{


				motion.curtime += dt;
				// Elapsed time counts only after the delay: with delay 1 and duration 2, the cycle
				// ends at curtime 3.
				if (Mathf.Max(motion.curtime - motion.delay, 0) >= motion.duration)
				{
					motion.astate = MOTIONSTATE.FINISH;
					if (motion.reverse)
					{
						if (motion.changepos)
							motion.SetPostition(motion.startpos);
						if (motion.changescale)
							motion.SetScale(motion.startScale);
						if (motion.changeAphla)
							motion.SetAphla(motion.startaphla);
						if (motion.changeRotation)
							motion.SetRotation(motion.startrot);
					}
					else
					{
						if (motion.changepos)
							motion.SetPostition(motion.endposition);

						if (motion.changescale)
							motion.SetScale(motion.endScale);

						if (motion.changeAphla)
							motion.SetAphla(motion.endaphla);

						if (motion.changeRotation)
							motion.SetRotation(motion.endrot);
					}

					// With reverseCycle, only the end of the backward half counts as a loop, so
					// one loop is there and back. A loop of -1 never counts.
					if ((motion.reverseCycle && motion.reverse) || !motion.reverseCycle)
					{
						if (motion.loop != -1)
							motion.curloop++;
					}
					
					if (!motion.reverseCycle)
					{
						if (motion.loop > motion.curloop || motion.loop == -1)
						{
							motion.astate = MOTIONSTATE.START;
							// Resetting curtime to delay rather than zero means the delay applies
							// only to the first cycle.
							motion.curtime = motion.delay;
							// The continue skips the finish callback for cycles that restart.
							continue;
						}
					}

					if (motion.reverseCycle)
					{
						if (motion.loop > motion.curloop || motion.loop == -1)
						{
							motion.astate = MOTIONSTATE.START;
							motion.curtime = motion.delay;
							// Flipping reverse makes the next cycle run backward, producing the
							// ping-pong.
							motion.reverse = !motion.reverse;
							continue;
						}
					}


				}
				else
				{
					// Example: with curtime 1.5, delay 0.5 and duration 2, value is 0.5. Ease
					// turns that into sin(π/4) ≈ 0.707.
					float value = Mathf.Max(motion.curtime - motion.delay, 0) / motion.duration;
					if (motion.reverse)
						value = 1 - value;
					if (motion.animtype == MOTIONTYPE.Ease)
					{
						value = Mathf.Sin(value * Mathf.PI * 0.5f);
					}

					if (motion.changepos)
					{
						Vector3 newpos = motion.endposition - motion.startpos;
						newpos = motion.startpos + newpos * value;
						motion.SetPostition(newpos);
					}

					if (motion.changeRotation)
					{
						Vector3 newrot = motion.endrot - motion.startrot;
						newrot = motion.startrot + newrot * value;
						motion.SetRotation(newrot);
					}
					
					if (motion.jump)
					{
                        Vector3 newy;
						// This runs at twice the main rate without clamping. Halfway through,
						// jumpvalue is 1, then sin(π/2) = 1, and the offset is sin(1) ≈ 0.84 ×
						// jumpheigh. At the end it returns to 0.
						float jumpvalue = Mathf.Max((motion.curtime - motion.delay) * 2, 0) / motion.duration;
                        if (motion.reverse)
                        {
                            jumpvalue = 1 - jumpvalue;
                        }

                        jumpvalue = Mathf.Sin(jumpvalue * Mathf.PI * 0.5f);
                        
                        newy = motion.jumpheigh * Mathf.Sin(jumpvalue);
                        motion.SetPostitionOffset(newy);
                    }

					if (motion.changescale)
					{
						Vector3 newscale = motion.endScale - motion.startScale;
						newscale = motion.startScale + newscale * value;
						motion.SetScale(newscale);
					}

					if (motion.changeAphla)
					{
						float newaphla = motion.endaphla - motion.startaphla;
						newaphla = motion.startaphla + newaphla * value;
						motion.SetAphla(newaphla);
					}
				}

				// Motions that finished without removal stay in the list with FINISH state and are
				// skipped on later frames.
				if (motion.astate == MOTIONSTATE.FINISH)
				{
					if (motion.motionCB != null)
						motion.motionCB.SendMessage("FinishMotion", motion);

					if (motion.RemoveWhenFinish && motion.curloop>= motion.loop)
					{
						Remove(motion);
						GameObject.Destroy(motion);
						// Remove shifted the list down, so the index steps back to avoid skipping
						// the next motion.
						i--;
					}
				}
			}

		}

	}

}
