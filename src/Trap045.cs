/*
 * While a player stays in its trigger, applies INVERT unless the main player has EQ_EFFECT_27 or
 * the colliding player already has INVERT.
 */
using UnityEngine;


public class Trap045:MazeObstacle {
	
	public override void OnStay(Collider c){
		var player = c.gameObject.GetComponent<Player>();
		if(player!=null){

			if(PlayerControl.instance.mainplayer.hasEqEffect(EQ_EFFECT.EQ_EFFECT_27)){
				return;
			}
			if(		!player.HasEffect(StateEffect.EFFECTTYPE.INVERT)
				){
				player.AddStateEffect(PlayerControl.instance.GetStateEffect(StateEffect.EFFECTTYPE.INVERT));
			}
		}
	}
	void Start () {
	
	}
	
	void Update () {
	
	}
}
