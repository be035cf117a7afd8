/*
 * Supplies the behaviour shared by the maze NPCs: state and condition enums, player-angle
 * measures, placement on random floor cells, wander-direction choice, and detection of the player
 * along a straight line of cells. Subclasses can call updateCommonAction first each frame; it runs
 * the death, trap and stun timers and returns true when normal AI must be skipped. Kill, stun and
 * Trap enter those conditions, which are left by their timers or by UnTrap, each ending with
 * gotostage(AIState.IDLE). gotostage is the transition point that reports chase start and end to
 * MissionControl.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using EFFECTTYPE = StateEffect.EFFECTTYPE;

public class NPC : MazeObstacle
{
	/// <summary>
	/// Last wander direction as a WALLDIRECTION value; -1 before any move has been chosen.
	/// </summary>
	public int lastdir = -1;
	/// <summary>
	/// Current yaw in degrees; FaceTo and subclasses set it, and AngleOfMe measures against it.
	/// </summary>
	public float angle;
	
	public enum AIState
	{
		IDLE,IDLEWAIT,PARTOL, TRACEING, ATTACKING, RUNAWAY, ALRAM, STRAG, DIE
	};
	
	public enum NPCID
	{
		NPC000A,
		NPC001A,
		NPC002A,
		NPC003A,
		NPC004A,
		NPC005A,
		NPC006A,
		NPC007A,
		NPC008A,
		NPC009A,
		NPC010A
	};
	
	public enum AICondition
	{
		Normal,TRAP,STUN,DIE
	};
	
	public AIState state;
	
	public NPCID npcid;
	
	protected MazeGrid lastgrid = null;
	
	public AICondition acon;
	
	protected float stuntime;
	
	protected float diestagger;
	
	public GameObject icon;

	protected int randomjumpcount;

	public string namepuffix= String.Empty;
	
	/// <summary>
	/// Any target other than TRACEING reports TRACEING done with 0. Entering TRACEING alerts the
	/// player (except for NPC004A) and reports a TRACE add and a TRACEING done, both with 1. The
	/// messages are sent even when state already equals to.
	/// </summary>
	public virtual void gotostage(AIState to){
		state = to;
		MT_SUBTARGET subtarget = MissionControl.GetMonsterSub(npcid);
		if(to != AIState.TRACEING){
			MissionControl.instance.SendMissionTargetDone(MISSION_TARGET.TRACEING, subtarget, MT_SUBTARGET.MTS_NONE, 0);
		}
		if(to == AIState.TRACEING){
			if(npcid != NPCID.NPC004A){
				PlayerControl.instance.mainplayer.Alram();
			}
			MissionControl.instance.SendMissionTargetAdd(MISSION_TARGET.TRACE, subtarget, MT_SUBTARGET.MTS_NONE, 1);
			MissionControl.instance.SendMissionTargetDone(MISSION_TARGET.TRACEING, subtarget, MT_SUBTARGET.MTS_NONE, 1);
		}
		
	}
	
	/// <summary>
	/// Returns 0..180, the gap between this.angle and the bearing from this NPC to the player. With
	/// the player straight along +z the bearing is atan2(-1, 0) = -90, plus 90 = 0, so an NPC with
	/// angle 0 gets 0.
	/// </summary>
	protected float AngleOfMe(){
		Vector3 diff = PlayerControl.instance.mainplayer.transform.position - gameObject.transform.position;
		float dx = diff.x;
		float dy = -diff.z;
		
		float rad = Mathf.Atan2(dy, dx);
		float angle = rad * Mathf.Rad2Deg + 90;
		return Mathf.Abs(Mathf.DeltaAngle(this.angle, angle));
	}
	
	/// <summary>
	/// Same bearing, compared with the player's angle turned by 180, so the result is 0 when the
	/// player's angle points exactly back along this bearing toward the NPC.
	/// </summary>
	protected float AngleOfPlayer(){
		Vector3 diff = PlayerControl.instance.mainplayer.transform.position - gameObject.transform.position;
		float dx = diff.x;
		float dy = -diff.z;
		
		float rad = Mathf.Atan2(dy, dx);
		float angle = rad * Mathf.Rad2Deg + 90;
		return Mathf.Abs(Mathf.DeltaAngle(PlayerControl.instance.mainplayer.angle - 180, angle));
	}
	
	public void FaceTo(Vector3 pt){
		Vector3 dist = pt - gameObject.transform.position;
		float dx = dist.x;
		float dy = -dist.z;
		
		float rad = Mathf.Atan2(dy, dx);
		this.angle = rad * Mathf.Rad2Deg + 90;
		gameObject.transform.rotation = Quaternion.Euler(new Vector3(0f, this.angle, 0f));
	}
	
	/// <summary>
	/// Places the NPC on a random floor cell whose X and Y distances from the player's cell are
	/// both within far..limit; with none, falls back to any floor cell. Height is kept.
	/// </summary>
	public void RandomPositionNearPlayer(int far, int limit){
		MazeGrid playergrid = PlayerControl.instance.mainplayer.GetCurrentGrid();
		
		List<MazeGrid> mazegrids = new List<MazeGrid>();
		for(int i = 0; i < MazeGenerator.instance.mazegrids.Length; ++i){
			// Both axes must be at least far, so whenever far > 0 cells sharing the player's row
			// or column are excluded; e.g. far 2 and limit 4 keep only cells 2..4 away on both
			// axes.
			if( Mathf.Abs(playergrid.grid_x - MazeGenerator.instance.mazegrids[i].grid_x) >= far && 
			   Mathf.Abs(playergrid.grid_y - MazeGenerator.instance.mazegrids[i].grid_y) >= far &&
			   Mathf.Abs(playergrid.grid_x - MazeGenerator.instance.mazegrids[i].grid_x) <= limit && 
			   Mathf.Abs(playergrid.grid_y - MazeGenerator.instance.mazegrids[i].grid_y) <= limit &&
				MazeGenerator.instance.mazegrids[i].floor != null){
					mazegrids.Add(MazeGenerator.instance.mazegrids[i]);
			}
		}
		
		if(mazegrids.Count == 0)
		{
			RandomPosition();
			return;
		}
		
		int toindex = UnityEngine.Random.Range(0, mazegrids.Count);
		
		gameObject.transform.position = new Vector3(mazegrids[toindex].transform.position.x, 
		                                            gameObject.transform.position.y, 
		                                            mazegrids[toindex].transform.position.z);
	}
	
	/// <summary>
	/// Candidates are the floor cells of the 3x3 block around the player, the player's own cell
	/// included.
	/// </summary>
	public void RandomPositionNearPlayer(){
		MazeGrid playergrid = PlayerControl.instance.mainplayer.GetCurrentGrid();
		
		List<MazeGrid> mazegrids = new List<MazeGrid>();
		for(int i = 0; i < MazeGenerator.instance.mazegrids.Length; ++i){
			if( Mathf.Abs(playergrid.grid_x - MazeGenerator.instance.mazegrids[i].grid_x) <= 1 && Mathf.Abs(playergrid.grid_y - MazeGenerator.instance.mazegrids[i].grid_y) <= 1 && MazeGenerator.instance.mazegrids[i].floor != null){
				mazegrids.Add(MazeGenerator.instance.mazegrids[i]);
			}
		}
		
		if(mazegrids.Count == 0)
		{
			RandomPosition();
			return;
		}
		
		int toindex = UnityEngine.Random.Range(0, mazegrids.Count);
		
		gameObject.transform.position = new Vector3(mazegrids[toindex].transform.position.x, 
		                                            gameObject.transform.position.y, 
		                                            mazegrids[toindex].transform.position.z);
	}
	
	
	/// <summary>
	/// Uniform over all floor cells; Kill and both near-player fallbacks land here.
	/// </summary>
	public void RandomPosition(){
		List<MazeGrid> mazegrids = new List<MazeGrid>();
		for(int i = 0; i < MazeGenerator.instance.mazegrids.Length; ++i){
			if(MazeGenerator.instance.mazegrids[i].floor != null){
				mazegrids.Add(MazeGenerator.instance.mazegrids[i]);
			}
		}
		
		int toindex = UnityEngine.Random.Range(0, mazegrids.Count);
		
		gameObject.transform.position = new Vector3(mazegrids[toindex].transform.position.x, 
		                                            gameObject.transform.position.y, 
		                                            mazegrids[toindex].transform.position.z);
	}
	
	/// <summary>
	/// Returns true while dead, trapped or stunned, telling the caller to skip its own AI this
	/// frame.
	/// </summary>
	public bool updateCommonAction(float dt){
		if(acon == AICondition.DIE){
			stuntime -= dt;
			diestagger -= dt;
			
			if(diestagger != -999 && diestagger <= 0){
				anim.gameObject.SetActive(false);
				diestagger = -999;
			}
			
			// In the last 3 seconds the model blinks each third of a second: stuntime 2.5 gives
			// (int)7.5 = 7, odd, so it is shown; 2.2 gives 6, so it is hidden.
			if(stuntime <= 3){
				if((int)(stuntime * 3) % 2 ==1){
					anim.gameObject.SetActive(true);
				}
				else{
					anim.gameObject.SetActive(false);
				}
			}
			
			// Revival shows the model again and restarts the AI from IDLE at the cell Kill already
			// moved it to.
			if(stuntime <= 0){
				anim.gameObject.SetActive(true);

				acon = AICondition.Normal;
				gotostage(AIState.IDLE);
			}
			return true;
		}
		
		if(acon == AICondition.TRAP){
			return true;
		}
		
		if(acon == AICondition.STUN){
			stuntime -= dt;
			// Dizzy_In, started by stun, plays first; the loop starts only once nothing is
			// playing.
			if(!anim.isPlaying){
				anim.Play(namepuffix + "Dizzy_Loop");
			}
			
			if(stuntime <= 0){
				acon = AICondition.Normal;
				gotostage(AIState.IDLE);
			}
			return true;
		}
		
		return false;
	}

	/// <summary>
	/// The IngorneOpz value saved by Trap and restored by UnTrap; calls must alternate, since a
	/// second Trap would save the already forced true.
	/// </summary>
	bool oldingnoreopz = false;
	public virtual void Trap(){
		acon = AICondition.TRAP;
		oldingnoreopz = IngorneOpz;
		IngorneOpz = true;
	}

	public virtual void UnTrap(){
		IngorneOpz = oldingnoreopz;
		acon = AICondition.Normal;
		gotostage(AIState.IDLE);
	}
	
	/// <summary>
	/// Respawns immediately at a random floor cell; time_ is the whole downtime, including the
	/// final 3-second blink.
	/// </summary>
	public virtual void Kill(float time_){
		stuntime = time_;
		acon = AICondition.DIE;
		RandomPosition();
		diestagger = .25f;
	}
	
	public virtual void stun(float time_){
		stuntime = time_;
		acon = AICondition.STUN;
		anim.Play(namepuffix + "Dizzy_In");
	}

	/// <summary>
	/// A side counts as open when it has no wall and the neighbour cell has a floor.
	/// </summary>
	public List<MazeGrid> GetAllExsitpath(MazeGrid mg){
		List<MazeGrid> mgs = new List<MazeGrid>();
		if(mg.GetUpperWall() == null && mg.GetNeighbourGrid(WALLDIRECTION.UPPER).floor != null){
			mgs.Add(mg.GetNeighbourGrid(WALLDIRECTION.UPPER));
		}
		if(mg.GetlowerWall() == null && mg.GetNeighbourGrid(WALLDIRECTION.LOWER).floor != null){
			mgs.Add(mg.GetNeighbourGrid(WALLDIRECTION.LOWER));
		}
		if(mg.GetRightWall() == null && mg.GetNeighbourGrid(WALLDIRECTION.RIGHT).floor != null){
			mgs.Add(mg.GetNeighbourGrid(WALLDIRECTION.RIGHT));
		}
		if(mg.GetLeftWall() == null && mg.GetNeighbourGrid(WALLDIRECTION.LEFT).floor != null){
			mgs.Add(mg.GetNeighbourGrid(WALLDIRECTION.LEFT));
		}
		return mgs;
	}

	/// <summary>
	/// Uses the same openness test but leaves out the reverse of lastdir. With two or more choices
	/// lastdir itself is also removed, so the NPC turns rather than going straight. E.g. lastdir
	/// UPPER in a cell open up, down and right: down is excluded, up is removed, and right is
	/// returned. A dead end returns the reverse of lastdir.
	/// </summary>
	public int RandomAExsitPath(MazeGrid mg){
		List<int> dirs = new List<int>();
		if(mg.GetUpperWall() == null && mg.GetNeighbourGrid(WALLDIRECTION.UPPER).floor != null && lastdir!= (int)WALLDIRECTION.LOWER){
			dirs.Add((int)WALLDIRECTION.UPPER);
		}
		if(mg.GetlowerWall() == null && mg.GetNeighbourGrid(WALLDIRECTION.LOWER).floor != null && lastdir!= (int)WALLDIRECTION.UPPER){
			dirs.Add((int)WALLDIRECTION.LOWER);
		}
		if(mg.GetRightWall() == null && mg.GetNeighbourGrid(WALLDIRECTION.RIGHT).floor != null && lastdir!= (int)WALLDIRECTION.LEFT){
			dirs.Add((int)WALLDIRECTION.RIGHT);
		}
		if(mg.GetLeftWall() == null && mg.GetNeighbourGrid(WALLDIRECTION.LEFT).floor != null && lastdir!= (int)WALLDIRECTION.RIGHT){
			dirs.Add((int)WALLDIRECTION.LEFT);
		}
		if(dirs.Count == 0){
			return (int)MazeWall.GetOppositeDirection( (WALLDIRECTION)lastdir);
		}
		if(dirs.Count > 1)
		{
			for(int i =0; i < dirs.Count; i++)
			{
				if(dirs[i]== lastdir)
				{
					dirs.RemoveAt(i);
					i--;
				}
			}
		}
		// The modulo maps the random value onto the directions that remain.
		int index = UnityEngine.Random.Range(0, 3213) % dirs.Count;
		return dirs[index];
	}
	
	public MazeGrid GetCurrentGrid(){
		// The maze is centred on the origin; the offset shifts world x/z so that integer division
		// by grid_size yields cell indices. E.g. grid_size 2 and maze_w 10 give px = 10 + 1 = 11,
		// so x = 0 maps to (int)(11 / 2) = 5.
		float px = MazeGenerator.grid_size * MazeGenerator.instance.mazeinfo.maze_w * 0.5f + MazeGenerator.grid_size * 0.5f;
		float py = (MazeGenerator.grid_size * MazeGenerator.instance.mazeinfo.maze_h) * 0.5f + MazeGenerator.grid_size * 0.5f;
		int gx = (int)((gameObject.transform.position.x + px) / MazeGenerator.grid_size);
		int gy = (int)((gameObject.transform.position.z + py) / MazeGenerator.grid_size);
		
		return MazeGenerator.instance.GetGrid(gx, gy);
	}
	
	/// <summary>
	/// Returns null when the player is hidden, when either grid is missing, or when the two are not
	/// in a straight line of cells; otherwise returns the PathFinding result, whose node count
	/// callers check.
	/// </summary>
	protected List<Path_node> isFindEnemy(float signlength){
		MazeGrid mg = GetCurrentGrid();
        Player player = PlayerControl.instance.mainplayer;
		if(player.HasEffect(new EFFECTTYPE[]{EFFECTTYPE.HIDDEN})){
			return null;
		}
		MazeGrid playergrid = player.GetCurrentGrid();
		
		if(mg == null||playergrid == null)
			return null;

		// && binds tighter than ||, so this reads as: same column and close on y, or same row and
		// close on x. With signlength 4.5 and grid_size 1.5 the ratio is 3, so offsets of 0..2
		// cells qualify and 12 is passed as the third argument.
		if(mg.grid_x == playergrid.grid_x &&  Mathf.Abs(mg.grid_y - playergrid.grid_y) < (signlength/MazeGenerator.grid_size)|| (mg.grid_y == playergrid.grid_y && Mathf.Abs(mg.grid_x - playergrid.grid_x) < signlength/MazeGenerator.grid_size)){
			
			
			return PathFinding.FindPath (mg, playergrid, (int)(signlength/MazeGenerator.grid_size) * 4, 0);
		}
		return null;
	}
	
	void Start(){
		// Optional child named icon; when it is absent, icon keeps whatever was assigned to it.
		Transform tf = transform.FindChild("icon");
		if(tf != null){
			icon = tf.gameObject;
		}
	}

	void Update(){
	}
}
