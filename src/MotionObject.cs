using UnityEngine;

/// <summary>
/// One tween on its object: MotionManager advances it each frame and calls the Set methods.
/// Before it is started it counts as finished.
/// </summary>
public class MotionObject : MonoBehaviour
{
	public MOTIONSTATE astate = MOTIONSTATE.FINISH;
	public MOTIONTYPE animtype = MOTIONTYPE.Linear;

	public float curtime;
	public float delay;
	public float duration = 1f;
	public int loop;
	public int curloop;
	public bool reverse;
	public bool reverseCycle;
	public bool RemoveWhenFinish;

	public bool changepos;
	public bool changescale;
	public bool changeAphla;
	public bool changeRotation;
	public bool jump;

	public Vector3 startpos;
	public Vector3 endposition;
	public Vector3 startScale = Vector3.one;
	public Vector3 endScale = Vector3.one;
	public Vector3 startrot;
	public Vector3 endrot;
	public Vector3 jumpheigh;
	public float startaphla = 1f;
	public float endaphla = 1f;

	public GameObject motionCB;

	public void SetPositionMotion(Vector3 from, Vector3 to)
	{
		startpos = from;
		endposition = to;
		changepos = true;
	}

	public void SetJumpMotion(Vector3 height)
	{
		jumpheigh = height;
		jump = true;
	}

	/// <summary>
	/// Restarts from the first pass and hands the motion to MotionManager, which ignores a second
	/// Add of the same motion.
	/// </summary>
	public void StartMotion()
	{
		curtime = 0;
		curloop = 0;
		astate = MOTIONSTATE.START;
		MotionManager.Add(this);
	}

	public void SetPostition(Vector3 pos)
	{
		transform.localPosition = pos;
	}

	/// <summary>
	/// Adds the jump height on top of the position set this frame, so a jump runs after a position
	/// motion on the same object.
	/// </summary>
	public void SetPostitionOffset(Vector3 offset)
	{
		transform.localPosition = transform.localPosition + offset;
	}

	public void SetScale(Vector3 scale)
	{
		transform.localScale = scale;
	}

	public void SetRotation(Vector3 rotation)
	{
		transform.localEulerAngles = rotation;
	}

	public void SetAphla(float alpha)
	{
		UIWidget widget = GetComponent<UIWidget>();
		if (widget != null)
		{
			Color color = widget.color;
			color.a = alpha;
			widget.color = color;
		}
		else if (renderer != null)
		{
			Color color = renderer.material.color;
			color.a = alpha;
			renderer.material.color = color;
		}
	}
}
