/*
 * Hits any player standing in its trigger on every physics step unless EQ_EFFECT_26 absorbs it,
 * and plays its sound every 5 seconds, the first time after 3 seconds.
 */
using UnityEngine;


public class Trap043:MazeObstacle {
	
	float t=3;
	void OnTriggerStay (Collider c){
		if(c.tag=="Player"){

			if(PlayerControl.instance.mainplayer.hasEqEffect(EQ_EFFECT.EQ_EFFECT_26)){
				
				PlayerControl.instance.mainplayer.SetEqEffectColldown(EQ_EFFECT.EQ_EFFECT_26);
				PlayerControl.instance.mainplayer.AddStateEffect (PlayerControl.instance.GetStateEffect (StateEffect.EFFECTTYPE.HITCOOLDOWN));
				return;
			}


			c.SendMessage("OnHit");
		}
	}
	void Start () {
	
	}
	public override void UpdateObj(float dt){
		t-=dt;
		if(t<0){
			t = 5;
			Debug.Log("OB043");
			MajorAudio.Playsfx(gameObject,"SFX/MainGame/OB043");
		}
	}
	
	void Update () {
	
	}
}
