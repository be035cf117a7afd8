/*
 * A rolling stone. While idle, each update checks whether the main player lines up with it along a
 * grid row or column, between half a grid and range grids away, with no wall in between. If so, it
 * picks an axis direction, turns to face it, starts rolling and alerts the player. While rolling
 * it moves by dir each second. Touching a wall hides the stone and spawns an explosion, and
 * touching the player sends OnHit unless an equipment effect absorbs it. When the explosion
 * animation ends, both the explosion and the trap are removed.
 */
using UnityEngine;

public class Trap020 : MazeObstacle {
	bool actived = false;

	public GameObject trapexplore = null;
	public GameObject stone =null;
	float range = 3;
	float speed = 1.5f;
	bool alive = true;
	/// <summary>
	/// Movement per second, added to the local position scaled by dt; zero until activation.
	/// </summary>
	Vector3 dir = new Vector3 (0,0,0);

	void OnTriggerEnter(Collider c){
		if (c.tag == "Wall"&& alive ) {
			anim.Stop();
			stone.renderer.enabled = false;
			// Once alive is false, later trigger contacts are ignored and UpdateObj only waits on
			// the explosion.
			alive = false;
				trapexplore  = (GameObject)Instantiate(Resources.Load("prefabs/trap/OB020_explosive"));

				trapexplore.transform.position = gameObject.transform.position;
				trapexplore.animation.Play();
		}
		else if (c.tag == "Player"&& alive) {
			if( PlayerControl.instance.mainplayer.hasEqEffect(EQ_EFFECT.EQ_EFFECT_12)){
				PlayerControl.instance.mainplayer.SetEqEffectColldown(EQ_EFFECT.EQ_EFFECT_12);
				PlayerControl.instance.mainplayer.AddStateEffect(PlayerControl.instance.GetStateEffect(StateEffect.EFFECTTYPE.HITCOOLDOWN));
				return;
			}
			c.SendMessage("OnHit");
		}
	}

	void Start () {
		anim.wrapMode = WrapMode.Loop;
		anim.Stop ();
	}
	/// <summary>
	/// Returns true only when the player shares the trap's column or row and no wall lies between
	/// them; the same cell or a diagonal gives false. It walks from the trap's cell toward the
	/// player's and checks each cell's wall on the side facing the player. For example, with the
	/// trap at y 2 and the player at y 5, it checks the upper walls of cells 2, 3 and 4.
	/// </summary>
	bool isNoWall(){
		Player p = PlayerControl.instance.mainplayer.GetComponent<Player> ();
		MazeGrid nowgrid = p.GetCurrentGrid ();
		if (nowgrid.grid_x == trapgrid.grid_x && nowgrid.grid_y == trapgrid.grid_y) {
			return false;
		}
		if (nowgrid.grid_x == trapgrid.grid_x) {
				if (nowgrid.grid_y > trapgrid.grid_y) {
						for (int i = (int)trapgrid.grid_y; i < (int)nowgrid.grid_y; i++) {
								MazeGrid grid = MazeGenerator.instance.GetGrid ((int)nowgrid.grid_x, i);
								if (grid.GetUpperWall () != null)
										return false;
						}
				}
				if (nowgrid.grid_y < trapgrid.grid_y) {
						for (int i = (int)trapgrid.grid_y; i > (int)nowgrid.grid_y; i--) {
								MazeGrid grid = MazeGenerator.instance.GetGrid ((int)nowgrid.grid_x, i);
								if (grid.GetlowerWall () != null)
										return false;
						}
				}
				return true;
		} else if (nowgrid.grid_y == trapgrid.grid_y) {
				if (nowgrid.grid_x > trapgrid.grid_x) {
						for (int i = (int)trapgrid.grid_x; i < (int)nowgrid.grid_x; i++) {
								MazeGrid grid = MazeGenerator.instance.GetGrid (i, (int)nowgrid.grid_y);
								if (grid.GetRightWall () != null)
										return false;
						}
				}
				if (nowgrid.grid_x < trapgrid.grid_x) {
						for (int i = (int)trapgrid.grid_x; i > (int)nowgrid.grid_x; i--) {
								MazeGrid grid = MazeGenerator.instance.GetGrid (i, (int)nowgrid.grid_y);
								if (grid.GetLeftWall () != null)
										return false;
						}
				}
				return true;
		}
		return false;
	}
	public override void UpdateObj (float dt) {
		if (!alive) {
			if (!trapexplore.animation.isPlaying) {
				DestroyObject (trapexplore);
				Delete ();
			}
		} else {
			Vector3 playerpos = PlayerControl.instance.mainplayer.gameObject.transform.position;
			Vector3 trappos = gameObject.transform.position;
			Vector3 offset = playerpos - trappos;
			offset.y = 0;
			if (actived) {
				gameObject.transform.localPosition += dir * dt;
			} else {
				// The player must be within a quarter grid of the trap on one axis and beyond half
				// a grid on the other; && binds tighter than ||, so the two halves are
				// alternatives. With grid_size 2, offset (0.3, 0, 4) passes the first half.
				if (Mathf.Abs (offset.x) < MazeGenerator.grid_size * 0.25 && Mathf.Abs (offset.z) > MazeGenerator.grid_size * 0.5 || Mathf.Abs (offset.x) > MazeGenerator.grid_size * 0.5 && Mathf.Abs (offset.z) < MazeGenerator.grid_size * 0.25) {
						float distance = offset.magnitude;
						// With range 3 and grid_size 2, the distance must fall between 1 and 6.
						if ((distance > MazeGenerator.grid_size * 0.5) && (distance < (range * MazeGenerator.grid_size))) {
								if (!isNoWall ()) {
										return;
								}
								// The larger offset component picks the axis. Rotations turn the
								// stone to face its travel, and +z keeps the current rotation.
								if (Mathf.Abs (offset.x) > Mathf.Abs (offset.z)) {
										
										if (offset.x > 0) {
												dir = new Vector3 (speed, 0, 0);
												gameObject.transform.rotation = Quaternion.Euler (0, 90, 0);
										} else {
												dir = new Vector3 (-speed, 0, 0);
												gameObject.transform.rotation = Quaternion.Euler (0, 270, 0);
										}
								} else {
										
										if (offset.z > 0) {
												dir = new Vector3 (0, 0, speed);
										} else {
												dir = new Vector3 (0, 0, -speed);
												gameObject.transform.rotation = Quaternion.Euler (0, 180, 0);
										}
								}
								MajorAudio.Playsfx(gameObject, "SFX/MainGame/OB020_Rock Rolling");
								anim.Play ("OB020_Action");
								PlayerControl.instance.mainplayer.Alram ();
								actived = true;
			
						}
			 

				}
			}
		}
	}
}
