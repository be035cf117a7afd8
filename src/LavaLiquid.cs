using UnityEngine;

public class LavaLiquid : MonoBehaviour {

	public float lifetime = 3 ;
	public PLAYERID pid = PLAYERID.CHA004;
	
	void OnTriggerEnter(Collider c)
	{
		// Skill-made lava: the main player matches pid at level 2 or higher, or is CHA007; only
		// the player's collider takes this branch.
		if (c.tag == "Player" && ((PlayerControl.instance.mainplayer.playerid == pid &&  PlayerControl.instance.mainplayer.level >= 2 )|| PlayerControl.instance.mainplayer.playerid == PLAYERID.CHA007 )) {//使用技能製造
			
			Player pc = c.gameObject.GetComponent<Player>();
			// Entering your own skill lava counts toward the skill mission instead of dealing
			// damage.
			MissionControl.instance.SendMissionTargetAdd(MISSION_TARGET.USESKILL, MT_SUBTARGET.MTS_SKILLC4, MT_SUBTARGET.MTS_NONE );
		} else  if (c.tag == "Player") {
			// Lava from any other source deals one hit on entry only, not per frame.
			Player pc = c.GetComponent<Player>();			
			pc.OnHit(1);
		}
	}

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		// Setting lifetime to -99 or below keeps this lava forever, since the countdown then never
		// runs.
		if (!MazeGenerator.instance.isPause() && lifetime > -99) {
			lifetime -= Time.deltaTime;
			
			if (lifetime < 0) {
				DestroyObject(this.gameObject);
			}
		}

	}
}
