using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Applies per-zone effects at level start and spawns the timed lava traps in the lava cave.
/// </summary>
public class MazeZoneEnvironmentHandler : MonoBehaviour {
	
	public static MazeZoneEnvironmentHandler instance;
	public GameObject lava;
	public GameObject darkmask;
	float t=0;
	public float icecavescratch = 0.4f;
	public float firelavecooldown = 8.0f;
	// Use this for initialization
	void Awake () {
		instance = this;
	}
	
	// Use this for initialization
	void Start () {
	
	}
	
	
	public void ApplyEnviromentEffect(MazeInfo minfo_){
		#region 地城 1 (銅之洞窟)

		if(minfo_.zone == MAZEZONE.PLAIN)
		{
			
		}
		#endregion
		
		#region 地城 2 (冰風洞窟)
		// Equipment effect 25 or characters CHA004/CHA007 get half the ice slide rate, for example
		// 0.4 becomes 0.2. Both current and base rates are set.
		if(minfo_.zone == MAZEZONE.ICECAVE && PlayerControl.instance.mainplayer!=null)
		{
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
		if(minfo_.zone == MAZEZONE.DARKFOREST)
		{
			darkmask.SetActive(true);

			// Equipment effect 15 doubles the dark mask scale, which widens the visible area
			// around the player.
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
		// Clouds never spawn on the start or exit grid.
		List<MazeGrid> MazeGrids = new List<MazeGrid>();
		for(int i=0;i<MazeGenerator.instance.mazegrids.Length;++i)
		{
			
			if(MazeGenerator.instance.mazegrids[i] != MazeGenerator.instance.startgrid && 
			   MazeGenerator.instance.mazegrids[i] != MazeGenerator.instance.exitgrid )
			{
				MazeGrids.Add(MazeGenerator.instance.mazegrids[i]);
			}
		}
		
		// The int Random.Range excludes its max, so min 2 and max 5 gives 2 to 4 clouds. Equal
		// values give exactly min.
		int total = Random.Range((int)minfo_.cloudnumbermin,(int)minfo_.cloudnumbermax);
		for(int i=0;i<total;++i)
		{
			GameObject g;
			
			if(minfo_.zone == MAZEZONE.DARKFOREST)
				g = (GameObject)Object.Instantiate(Resources.Load("prefabs/AE/Cloud_Z4"));
			else if(minfo_.zone == MAZEZONE.ICECAVE)
				g = (GameObject)Object.Instantiate(Resources.Load("prefabs/AE/Cloud_Z2"));
			else if(minfo_.zone == MAZEZONE.LAVACAVE)
				g = (GameObject)Object.Instantiate(Resources.Load("prefabs/AE/Cloud_Z3"));
			else
				g = (GameObject)Object.Instantiate(Resources.Load("prefabs/AE/Cloud_Z1"));
			int j = Random.Range(0,123112)%MazeGrids.Count;
			g.transform.position = MazeGrids[j].transform.position;
			// Removing the used grid keeps two clouds off the same cell.
			MazeGrids.Remove(MazeGrids[j]);
		}
		#endregion
	}
	
	public void UpdateHandler(MazeInfo minfo_,float dt){
		if(minfo_ == null) return;
		// t counts down every frame. A lava trap spawns each time it drops below 0, then t resets
		// to firelavecooldown (8 s by default).
		if(minfo_.zone == MAZEZONE.LAVACAVE)
		{
			t-=dt;
				
			if(t<0 && PlayerControl.instance.mainplayer!=null)
			{
				t = firelavecooldown;
				
				List<MazeGrid> g = new List<MazeGrid>();
				MazeGrid _g = PlayerControl.instance.mainplayer.GetCurrentGrid();

				MazeGrid __g = _g.GetNeighbourGrid(WALLDIRECTION.UPPER);
				if(__g!= null && __g.floor != null)
					g.Add(__g);
				
				__g = _g.GetNeighbourGrid(WALLDIRECTION.LOWER);
				if(__g!= null && __g.floor != null)
					g.Add(__g);
				
				__g = _g.GetNeighbourGrid(WALLDIRECTION.RIGHT);
				if(__g!= null && __g.floor != null)
					g.Add(__g);
				
				__g = _g.GetNeighbourGrid(WALLDIRECTION.LEFT);
				if(__g!= null && __g.floor != null)
					g.Add(__g);
				
				//corner
				__g = MazeGenerator.instance.GetGrid(_g.grid_x+1,_g.grid_y+1);
				if(__g!= null && __g.floor != null)
					g.Add(__g);
				
				__g = MazeGenerator.instance.GetGrid(_g.grid_x-1,_g.grid_y+1);
				if(__g!= null && __g.floor != null)
					g.Add(__g);
				
				__g = MazeGenerator.instance.GetGrid(_g.grid_x+1,_g.grid_y-1);
				if(__g!= null && __g.floor != null)
					g.Add(__g);
				
				__g = MazeGenerator.instance.GetGrid(_g.grid_x-1,_g.grid_y-1);
				if(__g!= null && __g.floor != null)
					g.Add(__g);
				
				if(g.Count>0)
				{
					int intex = Random.Range(0,g.Count);
					
					GameObject lavaobj = (GameObject)GameObject.Instantiate(lava);
					
					MazeObstacle ttt = lavaobj.GetComponent<MazeObstacle>();
					// Integer range 0 to 2, passed to SetVirtualTrap with no wall direction.
					int rrr = Random.Range(0,3);
					
					g[intex].SetVirtualTrap(ttt,WALLDIRECTION.NONE,rrr);
				}
					
			}
			
		}
		
	}
}
