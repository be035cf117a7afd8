/*
 * Removes itself when a Player-tagged collider enters while the main player's id equals pid.
 */
using UnityEngine;

public class Trap024 : MazeObstacle {
	public PLAYERID pid = PLAYERID.CHA001;
	
	void OnTriggerEnter(Collider c) {
		if (c.tag == "Player") {
			if (PlayerControl.instance.mainplayer.playerid == pid) {
				Delete ();
			}
		}
	}
	
	void Start() {
		
	}
	
	void Update() {
		
	}
}
