/*
 * Pushes the main player each update while they share the trap's grid row or column within range
 * grids. No push happens if a wall stands between them, if the player is dead or if the player has
 * a given equipment effect. A looping sound starts with the object. The push is power world units
 * per second, scaled by dt.
 */
using UnityEngine;

public class Trap021 :  MazeObstacle {
	// Use this for initialization
	public float range = 5;
	public float power = 0.5f;

	void Start () {
		// Setting loop on the returned audio source keeps the sound repeating.
		MajorAudio.Playsfx(gameObject, "SFX/MainGame/OB021_041").loop = true;
	}
	/// <summary>
	/// Returns true when the push is blocked: a wall lies on any cell between trap and player, or
	/// the player is not on the line matching the trap's direction. Values up to LOWER pair only
	/// with a shared column, and values from LEFT on pair only with a shared row, by the enum
	/// order.
	/// </summary>
	bool hasWall(){
		Player p = PlayerControl.instance.mainplayer.GetComponent<Player> ();
		MazeGrid nowgrid = p.GetCurrentGrid ();
		if ( nowgrid.grid_x == trapgrid.grid_x && direction <= WALLDIRECTION.LOWER ) {
			if (nowgrid.grid_y > trapgrid.grid_y) {
				for (int i = (int)trapgrid.grid_y; i < (int)nowgrid.grid_y; i++) {
					MazeGrid grid = MazeGenerator.instance.GetGrid ((int)nowgrid.grid_x, i);
					if (grid.GetUpperWall () != null)
						return true;
				}
			}
			if (nowgrid.grid_y < trapgrid.grid_y) {
				for (int i = (int)trapgrid.grid_y; i > (int)nowgrid.grid_y; i--) {
					MazeGrid grid = MazeGenerator.instance.GetGrid ((int)nowgrid.grid_x, i);
					if (grid.GetlowerWall () != null)
						return true;
				}
			}
			return false;
		} else if (nowgrid.grid_y == trapgrid.grid_y && direction >= WALLDIRECTION.LEFT ) {
			if (nowgrid.grid_x > trapgrid.grid_x) {
				for (int i = (int)trapgrid.grid_x; i < (int)nowgrid.grid_x; i++) {
					MazeGrid grid = MazeGenerator.instance.GetGrid (i, (int)nowgrid.grid_y);
					if (grid.GetRightWall () != null)
						return true;
				}
			}
			if (nowgrid.grid_x < trapgrid.grid_x) {
				for (int i = (int)trapgrid.grid_x; i > (int)nowgrid.grid_x; i--) {
					MazeGrid grid = MazeGenerator.instance.GetGrid (i, (int)nowgrid.grid_y);
					if (grid.GetLeftWall () != null)
						return true;
				}
			}
			return false;
		}
		// Every other position counts as blocked, so no push is applied.
		return true;
	}
	public override void UpdateObj (float dt) {
		if (!PlayerControl.instance.mainplayer.alive) {
			return;
		}
		if( PlayerControl.instance.mainplayer.hasEqEffect(EQ_EFFECT.EQ_EFFECT_30,false)){
			return;
		}
		Vector3 playerpos = PlayerControl.instance.mainplayer.gameObject.transform.position;
		Vector3 trappos = gameObject.transform.position;
		Vector3 offset = playerpos - trappos;
		offset.y = 0;
		Player p = PlayerControl.instance.mainplayer.GetComponent<Player> ();
		MazeGrid nowgrid = p.GetCurrentGrid ();
		if (nowgrid.grid_x == trapgrid.grid_x || nowgrid.grid_y == trapgrid.grid_y) {
			
			float distance = offset.magnitude;
			if (distance < (range * MazeGenerator.grid_size)) {
				if (hasWall()) {
					return;
				}
				// UPPER pushes toward -z, LOWER toward +z, LEFT toward +x and RIGHT toward -x. For
				// example, power 0.5 at dt 0.02 moves the player 0.01 per frame.
				if (direction == WALLDIRECTION.UPPER && nowgrid.grid_x == trapgrid.grid_x) {
					PlayerControl.instance.mainplayer.gameObject.transform.localPosition += new Vector3 (0, 0, -power * dt);
				}
				if (direction == WALLDIRECTION.LOWER && nowgrid.grid_x == trapgrid.grid_x) {
					PlayerControl.instance.mainplayer.gameObject.transform.localPosition += new Vector3 (0, 0, power * dt);
				}
				if (direction == WALLDIRECTION.LEFT && nowgrid.grid_y == trapgrid.grid_y) {
					PlayerControl.instance.mainplayer.gameObject.transform.localPosition += new Vector3 (power * dt, 0, 0);	
				}  
				if (direction == WALLDIRECTION.RIGHT && nowgrid.grid_y == trapgrid.grid_y) {
					PlayerControl.instance.mainplayer.gameObject.transform.localPosition += new Vector3 (-power * dt, 0, 0);	
				}


			}
		}
	}
}
