/*
 * On hit, any collider with a Player component receives a stun state effect from PlayerControl.
 */
using UnityEngine;

public class Trap033 : MazeObstacle {
	// Use this for initialization

	
	void Start () {
		
	}
	
	public override void OnHit(Collider c) {
		Player p = (Player)c.gameObject.GetComponent ("Player");
		if (p != null) {
			p.AddStateEffect(PlayerControl.instance.GetStateEffect(StateEffect.EFFECTTYPE.STUN));
		}
	}
	
	void Update () {
		
	}
}
