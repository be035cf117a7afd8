/*
 * When a main player matching pid at level 2 or higher is hit, or any CHA007 player, a skill-use
 * mission target is counted. Other players take one damage unless an equipment effect absorbs the
 * hit and grants a hit cooldown.
 */
using UnityEngine;

public class Trap028 : MazeObstacle {
	public PLAYERID pid = PLAYERID.CHA001;

	void Start() {
	}

	public override void OnHit(Collider c){
		// Because && binds before ||, the CHA007 test stands alone and does not need the Player
		// tag.
		if (c.tag == "Player" && 
		    PlayerControl.instance.mainplayer.playerid == pid &&
		    (PlayerControl.instance.mainplayer.level)>=2 || PlayerControl.instance.mainplayer.playerid == PLAYERID.CHA007) {
			Player p = (Player)c.gameObject.GetComponent ("Player");
			MissionControl.instance.SendMissionTargetAdd(MISSION_TARGET.USESKILL, MT_SUBTARGET.MTS_SKILLC4, MT_SUBTARGET.MTS_NONE);
		} else if (c.tag == "Player") {
			if( PlayerControl.instance.mainplayer.hasEqEffect(EQ_EFFECT.EQ_EFFECT_8)){
				PlayerControl.instance.mainplayer.SetEqEffectColldown(EQ_EFFECT.EQ_EFFECT_8);
				PlayerControl.instance.mainplayer.AddStateEffect(PlayerControl.instance.GetStateEffect(StateEffect.EFFECTTYPE.HITCOOLDOWN));

				return;
			}
			PlayerControl.instance.mainplayer.OnHit(1);

		}
	}

	// Update is called once per frame
	void Update () {
	
	}
}
