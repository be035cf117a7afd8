using UnityEngine;

/// <summary>
/// Rocket fired at the boss by the launcher traps: it falls along mobj and hurts the boss when the
/// motion ends.
/// </summary>
public class BossRocket : MonoBehaviour
{
	public MotionObject mobj;
	public float damage = 10f;

	void Awake()
	{
		mobj.motionCB = gameObject;
		mobj.RemoveWhenFinish = true;
	}

	/// <summary>
	/// Sent by MotionManager when the fall is over. A boss that is already gone takes no damage.
	/// </summary>
	void FinishMotion()
	{
		if (BossUI.instance.boss != null)
		{
			BossUI.instance.ReduceHP((int)damage);
		}
		Destroy(gameObject);
	}
}
