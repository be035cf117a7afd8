/*
 * Runs a rolling stone that waits for the player to line up with it along a grid row or column,
 * then rolls in a fixed cardinal direction. To trigger, the offset must be close to an axis, the
 * distance must lie between half a cell and range cells, and isNoWall must report a clear line. On
 * wall contact it hides the stone and spawns an explosion prefab, and UpdateObj removes both once
 * that animation ends. Touching the player while alive sends OnHit.
 */
using UnityEngine;

public class Trap044:MazeObstacle {


		bool actived;
		float range = 3f;
		float speed = 1.5f;
		public GameObject trapexplore;
		public GameObject stone;
		bool alive = true;
		Vector3 dir = new Vector3 (0, 0, 0);
		
		
		void OnTriggerEnter (Collider c){
		if(c.tag=="Wall" ){

			
			if(alive){
				anim.Stop ();
				stone.renderer.enabled = false;
				alive =false;
				// Replaces the inspector reference with the spawned explosion instance, which
				// UpdateObj later destroys.
				trapexplore = (GameObject)Instantiate(Resources.Load("prefabs/trap/OB044_explosive")); 
				trapexplore.transform.position = gameObject.transform.position;
				trapexplore.animation.Play();
			
			}

		} else if(c.tag=="Player"){
				// The player is hit only until the stone has burst against a wall.
				if(alive)
				c.SendMessage("OnHit");
			}
		}
		void Start(){
					anim.wrapMode = WrapMode.Loop;
					anim.Stop();
		}
		bool isNoWall(){
			Player p = PlayerControl.instance.mainplayer.GetComponent<Player> ();
			MazeGrid curGrid = p.GetCurrentGrid ();
			
			// Both the same cell and a diagonal offset report a blocked line.
			if (curGrid.grid_x == trapgrid.grid_x && curGrid.grid_y == trapgrid.grid_y) {
				return false;		
			} else {
				if(curGrid.grid_x == trapgrid.grid_x){
					if(curGrid.grid_y > trapgrid.grid_y){
						for(int i = (int)trapgrid.grid_y;i<curGrid.grid_y;i++){
							MazeGrid grid = MazeGenerator.instance.GetGrid(curGrid.grid_x,i);
							if(grid.GetUpperWall() != null) {
								
								return false;
							}
						}
						
					}else if(curGrid.grid_y < trapgrid.grid_y){
						// Walks down from the trap's row and checks each cell's lower wall,
						// stopping before the player's cell: a trap at y 4 and a player at y 1
						// checks cells 4, 3 and 2.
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
					return false;
				}
				
				// no wall between trap & player
				
				return true;
			}
			
		}

	public override void UpdateObj (float dt)
	{
			if(!alive){
				// Removal waits until the explosion animation stops.
				if(!trapexplore.animation.isPlaying){
					GameObject.DestroyObject(trapexplore);
					Delete();
				}
						return;
			}
		
		
			
		Vector3 playerpos = PlayerControl.instance.mainplayer.gameObject.transform.position;
		Vector3 trappos = gameObject.transform.position;
		Vector3 offset = playerpos - trappos;
		offset.y = 0; 
		
	
		if (actived) {
			// dir is fixed when triggered, per second, and scaled by each frame's dt.
			gameObject.transform.localPosition = gameObject.transform.localPosition+dir*dt;
			
			
		} else {
				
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
						
						// The larger horizontal component picks the axis: an offset of (3, 0.2)
						// rolls along +x and faces 90 degrees. Rolling toward +z leaves the
						// current rotation unchanged.
						if(Mathf.Abs(offset.x) > Mathf.Abs(offset.z)){
							if(offset.x>0){
								dir = new Vector3(speed,0,0);
								gameObject.transform.rotation = Quaternion.Euler(0,90,0);
							}else{
								dir = new Vector3(-speed,0,0);
								gameObject.transform.rotation = Quaternion.Euler(0,270,0);
							}
						} else {
							if(offset.z>0){
								dir = new Vector3(0,0,speed);
					
							}else{
								dir = new Vector3(0,0,-speed);	
								gameObject.transform.rotation = Quaternion.Euler(0,180,0);
							}
						}
						anim.Play("OB020_Action");
						PlayerControl.instance.mainplayer.Alram();
						actived = true;
				
					}
					
				} 
				
				
			}

	}
}
