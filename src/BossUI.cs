using UnityEngine;

/// <summary>
/// Boss head and health bar of the maze screen. Once the maze is built it takes the boss from the
/// maze's obstacles; the bar shows only while a boss is set.
/// </summary>
public class BossUI : MonoBehaviour
{
	public static BossUI instance;
	public NPC boss;
	public UISprite head;
	public UISprite hpbar;
	public int maxhp = 100;

	int hp;
	bool found = false;

	void Awake()
	{
		instance = this;
		hp = maxhp;
	}

	void Update()
	{
		if (!found && MazeGenerator.instance.state == GENSTATE.FINISH)
		{
			found = true;
			for (int i = 0; i < MazeGenerator.instance.traplist.Count; i++)
			{
				MazeObstacle obstacle = MazeGenerator.instance.traplist[i];
				if (obstacle is Boss01 || obstacle is Boss02)
				{
					boss = (NPC)obstacle;
					break;
				}
			}
		}
		// The bosses clear boss when their last line is closed, which hides the bar.
		head.gameObject.SetActive(boss != null);
		hpbar.gameObject.SetActive(boss != null);
	}

	/// <summary>
	/// Each hit stuns the boss; the hit that empties the bar kills it and counts for KILLBOSS
	/// goals. Hits after that are ignored.
	/// </summary>
	public void ReduceHP(int damage)
	{
		if (boss == null || hp <= 0)
			return;

		hp -= damage;
		if (hp <= 0)
		{
			hp = 0;
			boss.gotostage(NPC.AIState.DIE);
			MissionControl.instance.SendMissionTargetAdd(MISSION_TARGET.KILLBOSS, MT_SUBTARGET.MTS_NONE, MT_SUBTARGET.MTS_NONE, 1);
		}
		else
		{
			boss.gotostage(NPC.AIState.STRAG);
		}
		hpbar.transform.localScale = new Vector3((float)hp / maxhp, 1f, 1f);
	}

	/// <summary>
	/// The boss's second form has its own head.
	/// </summary>
	public void changehead()
	{
		head.spriteName = "btn_boss_2";
	}
}
