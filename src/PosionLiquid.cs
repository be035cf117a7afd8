using UnityEngine;

public class PosionLiquid : MonoBehaviour {
	
	public float lifetime = 3 ;
	public PLAYERID pid = PLAYERID.CHA004;
	
	void OnTriggerEnter(Collider c)
	{
		// Same as lava, but the skill needs level 3; only the player's collider takes this branch.
		if (c.tag == "Player" && ((PlayerControl.instance.mainplayer.playerid == pid &&  PlayerControl.instance.mainplayer.level >= 3 )|| PlayerControl.instance.mainplayer.playerid == PLAYERID.CHA007 )) {//使用技能製造
			
			Player pc = c.gameObject.GetComponent<Player>();
			// This counts under the same skill subtarget as lava, MTS_SKILLC4.
			MissionControl.instance.SendMissionTargetAdd(MISSION_TARGET.USESKILL, MT_SUBTARGET.MTS_SKILLC4, MT_SUBTARGET.MTS_NONE );
		} else  if (c.tag == "Player") {
			// Other poison deals one hit on entry, never again while inside.
			Player pc = c.GetComponent<Player>();			
			pc.OnHit(1);

		}
	}

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		// Always expires, because unlike lava there is no lifetime floor here.
		if (!MazeGenerator.instance.isPause()) {
			lifetime -= Time.deltaTime;
			
			if (lifetime < 0) {
				DestroyObject(this.gameObject);
			}
		}

	}
}
