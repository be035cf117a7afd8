using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Applies per-zone environment effects. ApplyEnviromentEffect runs for a maze to set ice-cave
/// slipping, the dark-forest mask and random clouds. UpdateHandler is ticked with the frame time
/// and drops lava traps near the player in the lava cave. Both methods read the shared
/// MazeGenerator and the main player from PlayerControl.
/// </summary>
public class MazeZoneEnvironmentHandler : MonoBehaviour {
	
	public static MazeZoneEnvironmentHandler instance;
	public GameObject lava;
	public GameObject darkmask;
	/// <summary>
	/// Starts at 0, so the first lava tick after entering a lava cave spawns a trap at once.
	/// </summary>
	float lavaTimer=0;
	public float icecavescratch = 0.4f;
	public float firelavecooldown = 8.0f;
	// Use this for initialization
	void Awake () {
		instance = this;
	}
	
	// Use this for initialization
	void Start () {
	
	}
	
	
	public void ApplyEnviromentEffect(MazeInfo info){
		#region 地城 1 (銅之洞窟)

		if(info.zone == MAZEZONE.PLAIN)
		{
			
		}
		#endregion
		
		#region 地城 2 (冰風洞窟)
		if(info.zone == MAZEZONE.ICECAVE && PlayerControl.instance.mainplayer!=null)
		{
			// Equipment effect 25, or the characters CHA004 and CHA007, halve the slip rate, so
			// the default 0.4 becomes 0.2.
			if(PlayerControl.instance.mainplayer.hasEqEffect(EQ_EFFECT.EQ_EFFECT_25) ||
				PlayerControl.instance.mainplayer.playerid == PLAYERID.CHA004 || PlayerControl.instance.mainplayer.playerid == PLAYERID.CHA007)
			{
				PlayerControl.instance.mainplayer.currentscratchrate = icecavescratch*0.5f;
				PlayerControl.instance.mainplayer.scratchrate = icecavescratch*0.5f;
			}
			else
			{
				PlayerControl.instance.mainplayer.currentscratchrate = icecavescratch;
				PlayerControl.instance.mainplayer.scratchrate  = icecavescratch;
			}
		}
		
		#endregion
		
		#region 地城 4 (暗黑森林)
		if(info.zone == MAZEZONE.DARKFOREST)
		{
			darkmask.SetActive(true);

			// Effect 15 doubles the mask's scale; without it the scale is reset to 1, so an
			// earlier value does not carry over.
			if(PlayerControl.instance.mainplayer.hasEqEffect(EQ_EFFECT.EQ_EFFECT_15))
			{
				darkmask.SetActive(true);
				
				
				
				darkmask.transform.localScale = new Vector3(2,2,2);
				

			}
			else{
				darkmask.transform.localScale = new Vector3(1,1,1);
				darkmask.SetActive(true);
			}
		}
		#endregion
		
		#region other zone
		List<MazeGrid> cloudGrids = new List<MazeGrid>();
		// Cloud candidates are all grids except the start and exit grids.
		for(int i=0;i<MazeGenerator.instance.mazegrids.Length;++i)
		{
			
			if(MazeGenerator.instance.mazegrids[i] != MazeGenerator.instance.startgrid && 
			   MazeGenerator.instance.mazegrids[i] != MazeGenerator.instance.exitgrid )
			{
				cloudGrids.Add(MazeGenerator.instance.mazegrids[i]);
			}
		}
		
		// The int Random.Range excludes its max, so min 2 and max 5 give 2 to 4 clouds.
		int total = Random.Range((int)info.cloudnumbermin,(int)info.cloudnumbermax);
		for(int i=0;i<total;++i)
		{
			GameObject cloud;
			
			if(info.zone == MAZEZONE.DARKFOREST)
				cloud = (GameObject)Object.Instantiate(Resources.Load("prefabs/AE/Cloud_Z4"));
			else if(info.zone == MAZEZONE.ICECAVE)
				cloud = (GameObject)Object.Instantiate(Resources.Load("prefabs/AE/Cloud_Z2"));
			else if(info.zone == MAZEZONE.LAVACAVE)
				cloud = (GameObject)Object.Instantiate(Resources.Load("prefabs/AE/Cloud_Z3"));
			else
				cloud = (GameObject)Object.Instantiate(Resources.Load("prefabs/AE/Cloud_Z1"));
			// The chosen grid is removed after use, so no two clouds share a grid.
			int index = Random.Range(0,123112)%cloudGrids.Count;
			cloud.transform.position = cloudGrids[index].transform.position;
			cloudGrids.Remove(cloudGrids[index]);
		}
		#endregion
	}
	
	public void UpdateHandler(MazeInfo info,float dt){
		if(info == null) return;
		// lavaTimer counts down every frame. A lava trap spawns each time it drops below 0, then it resets
		// to firelavecooldown (8 s by default).
		if(info.zone == MAZEZONE.LAVACAVE)
		{
			lavaTimer-=dt;
				
			if(lavaTimer<0 && PlayerControl.instance.mainplayer!=null)
			{
				lavaTimer = firelavecooldown;
				
				List<MazeGrid> lavaGrids = new List<MazeGrid>();
				// Candidates are the four side neighbours and the four diagonal grids that exist
				// and have a floor, up to eight in all.
				MazeGrid playerGrid = PlayerControl.instance.mainplayer.GetCurrentGrid();

				MazeGrid neighbour = playerGrid.GetNeighbourGrid(WALLDIRECTION.UPPER);
				if(neighbour!= null && neighbour.floor != null)
					lavaGrids.Add(neighbour);
				
				neighbour = playerGrid.GetNeighbourGrid(WALLDIRECTION.LOWER);
				if(neighbour!= null && neighbour.floor != null)
					lavaGrids.Add(neighbour);
				
				neighbour = playerGrid.GetNeighbourGrid(WALLDIRECTION.RIGHT);
				if(neighbour!= null && neighbour.floor != null)
					lavaGrids.Add(neighbour);
				
				neighbour = playerGrid.GetNeighbourGrid(WALLDIRECTION.LEFT);
				if(neighbour!= null && neighbour.floor != null)
					lavaGrids.Add(neighbour);
				
				//corner
				neighbour = MazeGenerator.instance.GetGrid(playerGrid.grid_x+1,playerGrid.grid_y+1);
				if(neighbour!= null && neighbour.floor != null)
					lavaGrids.Add(neighbour);
				
				neighbour = MazeGenerator.instance.GetGrid(playerGrid.grid_x-1,playerGrid.grid_y+1);
				if(neighbour!= null && neighbour.floor != null)
					lavaGrids.Add(neighbour);
				
				neighbour = MazeGenerator.instance.GetGrid(playerGrid.grid_x+1,playerGrid.grid_y-1);
				if(neighbour!= null && neighbour.floor != null)
					lavaGrids.Add(neighbour);
				
				neighbour = MazeGenerator.instance.GetGrid(playerGrid.grid_x-1,playerGrid.grid_y-1);
				if(neighbour!= null && neighbour.floor != null)
					lavaGrids.Add(neighbour);
				
				if(lavaGrids.Count>0)
				{
					int index = Random.Range(0,lavaGrids.Count);
					
					GameObject lavaobj = (GameObject)GameObject.Instantiate(lava);
					
					MazeObstacle lavaTrap = lavaobj.GetComponent<MazeObstacle>();
					// Slot is 0, 1 or 2, because the int max is exclusive.
					int slot = Random.Range(0,3);
					
					// The trap is placed with no wall direction on one randomly chosen candidate.
					lavaGrids[index].SetVirtualTrap(lavaTrap,WALLDIRECTION.NONE,slot);
				}
					
			}
			
		}
		
	}
}
