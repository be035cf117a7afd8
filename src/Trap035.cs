/*
 * Runs a maze trap that waits for the player to line up with it along a grid row or column, then
 * charges at them and explodes. UpdateObj moves through the states in order: detection with a
 * range check and isNoWall, the Attack_In wind-up, a timed chase, and a countdown to Delete. die
 * is reached when the chase timer expires or when OnTriggerEnter meets a wall or the player. Both
 * paths share t, which serves first as the chase fuse and then as the removal delay.
 */
using UnityEngine;

public class Trap035:MazeObstacle {


	bool actived;
	/// <summary>
	/// Trigger distance in grid cells; UpdateObj multiplies it by MazeGenerator.grid_size.
	/// </summary>
	float range = 3f;
	float sp = 1.5f;
	public GameObject bomb;
		public GameObject self;
	bool alive = true;
	Vector3 dir = new Vector3 (0, 0, 0);
	public float speed = 0.5f;
	public float deadrange = 2f;
	public float dietime=3f;
	float t = 3f;
	bool attackrdy;

	/// <summary>
	/// Detonates the trap: hides the body, plays the blast, and resets t to 3 seconds so the dead
	/// branch of UpdateObj can count down to Delete.
	/// </summary>
	void  die(){
		anim.Stop ();
		MajorAudio.Playsfx (gameObject,"SFX/MainGame/explosion");
		alive = false;
		bomb.particleSystem.Play ();	
		self.SetActive (false);
		t = 3;
		Vector3 playerpos = PlayerControl.instance.mainplayer.gameObject.transform.position;
		Vector3 trappos = gameObject.transform.position;
		Vector3 offset = playerpos - trappos;
		offset.y = 0; 
			
		float dis = offset.magnitude;
		// The player is hit only within deadrange on the ground plane: with deadrange 2, a player
		// 1.5 units away is hit and one 2.5 units away is not.
		if (dis < deadrange) {
			PlayerControl.instance.mainplayer.gameObject.SendMessage ("OnHit");
				
		}
	}


	void OnTriggerEnter (Collider c){
		if(c.tag=="Wall"||c.tag=="Player"){
			// The alive check stops a second contact from exploding the trap again.
			if(alive){
			die();
			}

		}


	}
	void Start(){
		anim.wrapMode = WrapMode.Loop;
		anim.Play("OB035_Action");

	}
	bool isNoWall(){
		Player p = PlayerControl.instance.mainplayer.GetComponent<Player> ();
		MazeGrid curGrid = p.GetCurrentGrid ();
		
		if (curGrid.grid_x == trapgrid.grid_x && curGrid.grid_y == trapgrid.grid_y) {
			return false;		
		} else {
			if(curGrid.grid_x == trapgrid.grid_x){
				if(curGrid.grid_y > trapgrid.grid_y){
					// Walks from the trap's cell to the cell just below the player's and checks
					// each upper wall; a trap at y 2 and a player at y 5 checks cells 2, 3 and 4.
					for(int i = (int)trapgrid.grid_y;i<curGrid.grid_y;i++){
						MazeGrid grid = MazeGenerator.instance.GetGrid(curGrid.grid_x,i);
						if(grid.GetUpperWall() != null) {

							return false;
						}
					}

				}else if(curGrid.grid_y < trapgrid.grid_y){
					for(int i = (int)trapgrid.grid_y;i>curGrid.grid_y;i--){
						MazeGrid grid = MazeGenerator.instance.GetGrid(curGrid.grid_x,i);
						if(grid.GetlowerWall() != null) {

							return false;
						}
					}
				}
			}else if(curGrid.grid_y == trapgrid.grid_y){
				if(curGrid.grid_x > trapgrid.grid_x){
					for(int i = (int)trapgrid.grid_x;i<curGrid.grid_x;i++){
						MazeGrid grid = MazeGenerator.instance.GetGrid(i,curGrid.grid_y);
						if(grid.GetRightWall() != null) {

							return false;
						}
					}
					
				}else if(curGrid.grid_x < trapgrid.grid_x){
					for(int i = (int)trapgrid.grid_x;i>curGrid.grid_x;i--){
						MazeGrid grid = MazeGenerator.instance.GetGrid(i,curGrid.grid_y);
						if(grid.GetLeftWall() != null) {
							return false;
						}
					}
				}
			} else {

				// A diagonal offset never counts as a clear line.
				return false;
			}

			// no wall between trap & player

			return true;
		}
	
	}

	public override void UpdateObj (float dt)
	{
		if (!alive) {
				t -= dt;
				if(t<0){
					Delete();
				}
				return;
		}
		
		
			
		Vector3 playerpos = PlayerControl.instance.mainplayer.gameObject.transform.position;
		Vector3 trappos = gameObject.transform.position;
		Vector3 offset = playerpos - trappos;
		offset.y = 0; 
		
		// This runs only after the Attack_In clip has finished. While that clip plays, no branch
		// matches, so the trap just waits.
		if (!actived &&attackrdy && !anim.IsPlaying ("OB035_Attack_In")) {
				anim.Play("OB035_Attack_Loop");
				anim.wrapMode = WrapMode.Loop;
				actived = true;
				return;
			
			} else if (actived) {
			float dis = offset.magnitude;
			float d = speed * dt;
			t -= dt;
			if(t<0){
				die();
				return;
			
			}
			if (dis >= d) {
				// Moves d units along the line toward the player by weighting the two positions:
				// with dis 4 and d 1, the new point is three quarters trap and one quarter player.
				// When dis is below d the trap does not move.
				gameObject.transform.position = new Vector3((trappos.x*(dis-d) + playerpos.x*d)/dis, trappos.y, (trappos.z*(dis-d) + playerpos.z*d)/dis);
				
				
				float x = (offset.x);
				float y = -(offset.z);
				float radians = Mathf.Atan2 (y, x);
				// Turns the offset into a yaw. A player straight along +x gives atan2 of 0, so the
				// yaw is 90 degrees; a player straight along +z gives -90, so the yaw is 0.
				float reAngle = radians * 180 /3.141592f + 90;
				gameObject.transform.rotation = Quaternion.Euler (new Vector3 (0, reAngle, 0));
			}
			
				
			} else if (!attackrdy) {
				
				// Only positions close to an axis qualify: one horizontal component must be under
				// a quarter cell and the other over half a cell.
				if(
					(Mathf.Abs(offset.x) < MazeGenerator.grid_size*0.25f && Mathf.Abs(offset.z) > MazeGenerator.grid_size*0.5f)
					|| (Mathf.Abs(offset.x) > MazeGenerator.grid_size*0.5f && Mathf.Abs(offset.z) < MazeGenerator.grid_size*0.25f)
				){
					
					float dis = offset.magnitude;
					
					if (dis > MazeGenerator.grid_size * 0.5f && dis < range * MazeGenerator.grid_size) {
						// no wall cehck
						
						if(!isNoWall()){
							return;
						}
						
						float d = offset.magnitude;
				
						float dd = speed * dt;
						float x = (offset.x);
						float y = -(offset.z);
						float radians = Mathf.Atan2 (y, x);
						float reAngle = radians * 180 /3.141592f + 90;
						gameObject.transform.rotation = Quaternion.Euler (new Vector3 (0, reAngle, 0));
						
						// Arms the fuse, which starts counting only once Attack_In ends.
						t = dietime;
						PlayerControl.instance.mainplayer.Alram();
						attackrdy = true;
						anim.Play("OB035_Attack_In");
						MissionControl.instance.SendMissionTargetAdd(MISSION_TARGET.ACTIVETRAP,MT_SUBTARGET.MTS_TRAP035,MissionControl.GetPlayerSub(PlayerControl.instance.mainplayer.playerid));
					}
					
				} 
				
				
			}

	
	}
}
