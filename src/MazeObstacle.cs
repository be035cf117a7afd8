/*
 * Base component for objects placed in maze cells. FindAllowPosition picks a free slot in a cell,
 * FindAllowDirection turns a slot into a facing, and setGridpos and setDirection then place and
 * rotate the object. Delete undoes the registration: it clears the cell slots, the wall entry, the
 * generator's start and exit references and the twin link, then removes the object from the
 * generator's trap list. Subclasses override the empty virtual hooks, and CheckActiveObj switches
 * the GameObject on or off by its distance to the main player.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MazeObstacle : MonoBehaviour {

	public enum TRAPTYPE{NORMAL,SERIAL,DOOR,DOORCHILD,CHARGATE,MAX};
	public enum TRAPDIRTYPE{ONWALL,ONPATH};
	public enum TRAPSIZE{SMALL,LARGE};

	public Animation anim;
	public MazeGrid trapgrid;

	public string spriteName = "NoName";
	public int cost = 1;

	/// <summary>
	/// SMALL objects are offset into a quarter of the cell by setGridpos and shrunk by
	/// genNotAllowIcon; LARGE ones sit at the cell centre.
	/// </summary>
	public TRAPSIZE size = TRAPSIZE.SMALL;
	public bool hasdirection = false;
	public TRAPDIRTYPE dirtype = TRAPDIRTYPE.ONWALL;
	public TRAPTYPE type = TRAPTYPE.NORMAL;
	public bool floortrap = false;
	public bool Twintrap = false;  
	/// <summary>
	/// When set, FindAllowDirection casts the slot straight to a direction, and FindAllowPosition
	/// also requires a neighbouring cell to exist before it offers a slot.
	/// </summary>
	public bool Link2Grid = false;    
	public bool isWall = false;       
	public bool ischild = false;      
	/// <summary>
	/// Minimum Manhattan distance from the generator's start cell; with 3, a cell 2 steps away
	/// fails in FindAllowPosition and one 3 steps away passes.
	/// </summary>
	public int genfarformplayer = 0;  
	public bool startgrid = false;    
	public bool exitgrid = false;     
	
	/// <summary>
	/// Partner object; Delete clears the partner's link back to this one before deleting it, so the
	/// partner's own Delete does not call back into this object.
	/// </summary>
	public MazeObstacle twinstrap=null;

	
	public WALLDIRECTION direction = WALLDIRECTION.NONE;
	/// <summary>
	/// Slot index 0 to 3 stored by setGridpos; only SMALL objects are offset by it.
	/// </summary>
	public int sub = 0;
	public GameObject NotAllowIcon = null;

	public string objid = string.Empty;

	public bool nocoin=false;
	
	/// <summary>
	/// When true, CheckActiveObj returns true and never changes the active state.
	/// </summary>
	public bool IngorneOpz=false;


	// Use this for initialization
	void Awake() {
		
		// May be null when no child has an Animation; Pasue and Start both check for that.
		anim = gameObject.GetComponentInChildren<Animation>();
	}

	//update per frame
	public virtual void UpdateObj(float dt) {
		
	}
	
	/// <summary>
	/// Sets every animation state to speed 0 to pause and to 1 to resume, so any other speed an
	/// animation had is lost on resume.
	/// </summary>
	public virtual void Pasue(bool yesno){
		if( anim != null ){
			foreach( AnimationState state in anim){
				if( yesno ){
					state.speed = 0.0f;
				}else{
					state.speed = 1f;
				}
				
			}
		}
	}
		
	//zone change !
	public virtual void ChangeZone(MAZEZONE zone) {
		
	}
	//when twin is active
	public virtual void OnTwinsActive() {
		
	}
	// return twins obj
	public virtual MazeObstacle GetTwinsObj(){return null;}
	
	//trigger enter
	public virtual void OnHit(Collider c){}
	//trigger stay
	public virtual void OnStay(Collider c){}
	//trigger exit
	public virtual void OnExit(Collider c){}
	/// <summary>
	/// Loads the icon prefab, parents it to this object 2 units above its origin, and scales it to
	/// a third for SMALL objects; the instance is both stored and returned.
	/// </summary>
	public GameObject genNotAllowIcon(){
		NotAllowIcon=GameObject.Instantiate(Resources.Load("prefabs/EditorIcon/NotAllowIcon")) as GameObject;
		NotAllowIcon.transform.parent = gameObject.transform;
		NotAllowIcon.transform.localPosition = new Vector3(0f,2f,0f);
		if( size==TRAPSIZE.SMALL) {
			NotAllowIcon.transform.localScale = new Vector3(0.33f,0.33f,0.33f);
		}
		return NotAllowIcon;
	}



	//***************************************
	//    functions
	//***************************************
	public IEnumerator DelayDelete(float delay){
		// Runs only as a coroutine, started through StartCoroutine as Starobj does.
		yield return new WaitForSeconds(delay);
		Delete();
	}

	public void Delete() {
		// Cell cleanup runs only when the object is attached to a grid; removal from the trap list
		// and destruction happen either way.
		if(trapgrid != null ) {
			if( startgrid ) {
				MazeGenerator.instance.startgrid = null;
			}
			if( exitgrid ) {
				MazeGenerator.instance.exitgrid = null;
			}
			// With the back link cleared first, the partner's Delete finds a null twin and stops
			// instead of deleting this object again.
			if( Twintrap ) {
				if(( twinstrap != null ) &&( twinstrap.twinstrap == this ) ) {
					twinstrap.twinstrap = null;
				}
				
				if( twinstrap )	twinstrap.Delete();
				twinstrap=null;
			}
			// A wall object is removed through its own direction, once for each entry of the
			// cell's wall array that holds it.
			if( isWall ) {
				MazeWall wall = gameObject.GetComponent<MazeWall>();
				for( int i=0; i<trapgrid.wall.Length;i++){
					if( (wall != null ) && (trapgrid.wall[i]==wall) ) {
						trapgrid.RemoveWall(wall.direction);
					}
				}
			}
			// Every slot of the cell that holds this object is cleared, not only the one in sub.
			for( int i=0; i<trapgrid.mazetrap.Length; i++) {
				if( trapgrid.mazetrap[i] == this ) {
					trapgrid.mazetrap[i] = null;
				}
			}
		}
		MazeGenerator.instance.traplist.Remove(this);
		DestroyObject(gameObject);
	}

	/// <summary>
	/// Chebyshev test with a strict bound: with range = 3, a cell 2 columns and 2 rows away counts as
	/// close, but one 3 columns away does not. Returns false if either cell is unknown.
	/// </summary>
	public bool IsCloseToMainPlayer(int range) {
		MazeGrid trapGrid = trapgrid;
		Player player = PlayerControl.instance.mainplayer.GetComponent<Player>();		
		MazeGrid playerGrid = player.GetCurrentGrid();
		if(( trapGrid == null ) || (playerGrid==null )) return false;
		
		// With range 1 only the same cell counts; with range 0 or less the test is never true.
		if( Mathf.Abs(trapGrid.grid_x - playerGrid.grid_x ) < range &&
		   Mathf.Abs(trapGrid.grid_y - playerGrid.grid_y ) < range ) {
			return true;
		}
		
		return false;
	}
	
	/// <summary>
	/// Returns NONE for objects without a direction. LARGE objects map each slot to one side (UL to
	/// UPPER, UR to LOWER, LL to LEFT, LR to RIGHT); SMALL objects offer the two sides of the
	/// slot's corner. ONWALL needs a wall without a trap on that side (GetNonTrapWall), and a SMALL
	/// ONPATH object needs that side open; a LARGE ONPATH object takes its side without any test.
	/// </summary>
	public WALLDIRECTION FindAllowDirection(MazeGrid grid,TRAPPOSTION position) {
		if( Link2Grid ) {
			// The slot's numeric value is reinterpreted as a WALLDIRECTION value.
			return (WALLDIRECTION)position;
		}
		if( hasdirection ) {
			if( size == TRAPSIZE.LARGE) {
				List<WALLDIRECTION>candidates= new List<WALLDIRECTION>();
				if( dirtype ==TRAPDIRTYPE.ONWALL) {
					if(position==TRAPPOSTION.UL) {
						if( grid.GetNonTrapWall(WALLDIRECTION.UPPER) ) {
							candidates.Add(WALLDIRECTION.UPPER);
						}
					}else if( position==TRAPPOSTION.UR) {
						if( grid.GetNonTrapWall(WALLDIRECTION.LOWER)) {
							candidates.Add(WALLDIRECTION.LOWER);
						}
					}else if( position==TRAPPOSTION.LL) {
						if( grid.GetNonTrapWall(WALLDIRECTION.LEFT)) {
							candidates.Add(WALLDIRECTION.LEFT);
						}
					}else if( position==TRAPPOSTION.LR) {
						if( grid.GetNonTrapWall(WALLDIRECTION.RIGHT) ) {
							candidates.Add(WALLDIRECTION.RIGHT);
						}
					}
				}else if( dirtype == TRAPDIRTYPE.ONPATH) {
					if( position == TRAPPOSTION.UL ) {
						candidates.Add(WALLDIRECTION.UPPER);
					}else if(position==TRAPPOSTION.UR) {
						candidates.Add(WALLDIRECTION.LOWER);
					}else if( position==TRAPPOSTION.LL) {
						candidates.Add(WALLDIRECTION.LEFT);
					}else if( position==TRAPPOSTION.LR) {
						candidates.Add(WALLDIRECTION.RIGHT);
					}
				}
				
				
				if( candidates.Count==0) return WALLDIRECTION.NONE;
				// Random.Range with ints excludes the upper bound, so values run 0 to 2112; with 2
				// candidates that gives 1057 picks of the first and 1056 of the second.
				int pick = (Random.Range(0,2113)%(candidates.Count));
				return candidates[pick];
			}else{
				List<WALLDIRECTION>candidates= new List<WALLDIRECTION>();
				if( dirtype ==TRAPDIRTYPE.ONWALL) {
					if( position == TRAPPOSTION.UR) {
						if( grid.GetNonTrapWall(WALLDIRECTION.UPPER)) {
							candidates.Add(WALLDIRECTION.UPPER);
						}
						if( grid.GetNonTrapWall(WALLDIRECTION.RIGHT)) {
							candidates.Add(WALLDIRECTION.RIGHT);
						}						
					}else if( position==TRAPPOSTION.UL) {
						if( grid.GetNonTrapWall(WALLDIRECTION.UPPER)) {
							candidates.Add(WALLDIRECTION.UPPER);
						}
						if( grid.GetNonTrapWall(WALLDIRECTION.LEFT)) {
							candidates.Add(WALLDIRECTION.LEFT);
						}						
					}else if( position==TRAPPOSTION.LL) {
						if( grid.GetNonTrapWall(WALLDIRECTION.LOWER)) {
							candidates.Add(WALLDIRECTION.LOWER);
						}
						if( grid.GetNonTrapWall(WALLDIRECTION.LEFT)) {
							candidates.Add(WALLDIRECTION.LEFT);
						}						
					}else if( position==TRAPPOSTION.LR) {
						if( grid.GetNonTrapWall(WALLDIRECTION.LOWER)) {
							candidates.Add(WALLDIRECTION.LOWER);
						}
						if( grid.GetNonTrapWall(WALLDIRECTION.RIGHT)) {
							candidates.Add(WALLDIRECTION.RIGHT);
						}						
					}
				}else if( dirtype == TRAPDIRTYPE.ONPATH) {
					if( position==TRAPPOSTION.UR) {
						if(!grid.hasWall(WALLDIRECTION.UPPER)) {
							candidates.Add(WALLDIRECTION.UPPER);
						}
						if(!grid.hasWall(WALLDIRECTION.RIGHT)) {
							candidates.Add(WALLDIRECTION.RIGHT);
						}
					}else if( position == TRAPPOSTION.UL) {
						if(!grid.hasWall(WALLDIRECTION.UPPER)) {
							candidates.Add(WALLDIRECTION.UPPER);
						}
						if(!grid.hasWall(WALLDIRECTION.LEFT)) {
							candidates.Add(WALLDIRECTION.LEFT);
						}						
					}else if( position==TRAPPOSTION.LL) {
						if(!grid.hasWall(WALLDIRECTION.LOWER)) {
							candidates.Add(WALLDIRECTION.LOWER);
						}
						if(!grid.hasWall(WALLDIRECTION.LEFT)) {
							candidates.Add(WALLDIRECTION.LEFT);
						}
					}else if( position==TRAPPOSTION.LR) {
						if(!grid.hasWall(WALLDIRECTION.LOWER)) {
							candidates.Add(WALLDIRECTION.LOWER);
						}
						if(!grid.hasWall(WALLDIRECTION.RIGHT)) {
							candidates.Add(WALLDIRECTION.RIGHT);
						}
					}
				}
				
				// Either side can be returned when both qualify; NONE means the slot suits no
				// facing.
				if( candidates.Count==0) return WALLDIRECTION.NONE;
				int pick = (Random.Range(0,2113)%(candidates.Count));
				return candidates[pick];
				
				
			}
		}
		return WALLDIRECTION.NONE;
	}

	
	public TRAPPOSTION FindAllowPosition(MazeGrid grid) {
		// Manhattan distance from the generator's start cell, so startgrid must be set before this
		// is called.
		if( genfarformplayer > Mathf.Abs(MazeGenerator.instance.startgrid.grid_x - grid.grid_x )+
		   Mathf.Abs( MazeGenerator.instance.startgrid.grid_y - grid.grid_y ) ) {
			return TRAPPOSTION.FAIL;
		}
		// LARGE directed objects need a cell with no trap at all, and one slot per qualifying
		// side, using the same slot-to-side mapping as FindAllowDirection.
		if( size == TRAPSIZE.LARGE && hasdirection) {
			List<TRAPPOSTION> candidates = new List<TRAPPOSTION>();
			if( dirtype==TRAPDIRTYPE.ONWALL) {
				MazeGrid neighbour;
				if( grid.GetNonTrapWall(WALLDIRECTION.UPPER) && !grid.hasTrap()) {
					neighbour = grid.GetNeighbourGrid(WALLDIRECTION.UPPER);
					// With Link2Grid, the neighbour across that side must exist and hold no trap
					// on the side facing back into this cell.
					if(( !Link2Grid)||((neighbour)&&( !neighbour.hasTrap(MazeWall.GetOppositeDirection(WALLDIRECTION.UPPER)))) ) {
						candidates.Add(TRAPPOSTION.UL);
					}
				}
				if( grid.GetNonTrapWall(WALLDIRECTION.LOWER) && !grid.hasTrap() ) {
					// Here the neighbour is looked up by coordinates (y - 1 for LOWER, x - 1 for
					// LEFT, x + 1 for RIGHT) rather than through GetNeighbourGrid.
					neighbour = MazeGenerator.instance.GetGrid(grid.grid_x, grid.grid_y - 1f );
					if(( !Link2Grid)||((neighbour)&&( !neighbour.hasTrap(MazeWall.GetOppositeDirection(WALLDIRECTION.LOWER)))) ) {
						candidates.Add(TRAPPOSTION.UR);
					}
				}
				if( grid.GetNonTrapWall(WALLDIRECTION.LEFT) && !grid.hasTrap()) {
					neighbour = MazeGenerator.instance.GetGrid(grid.grid_x - 1f, grid.grid_y );
					if(( !Link2Grid)||((neighbour)&&( !neighbour.hasTrap(MazeWall.GetOppositeDirection(WALLDIRECTION.LEFT)))) ) {
						candidates.Add(TRAPPOSTION.LL);
					}
				}
				if( grid.GetNonTrapWall(WALLDIRECTION.RIGHT) && !grid.hasTrap()) {
					neighbour = MazeGenerator.instance.GetGrid(grid.grid_x + 1f, grid.grid_y );
					if(( !Link2Grid)||((neighbour)&&( !neighbour.hasTrap(MazeWall.GetOppositeDirection(WALLDIRECTION.RIGHT)))) ) {
						candidates.Add(TRAPPOSTION.LR);
					}
				}			
			}else if( dirtype == TRAPDIRTYPE.ONPATH) {
				MazeGrid neighbour;
				if( grid.GetUpperWall()==null && !grid.hasTrap()) {
					neighbour = grid.GetNeighbourGrid(WALLDIRECTION.UPPER);
					if(( !Link2Grid)||((neighbour)&&( !neighbour.hasTrap(MazeWall.GetOppositeDirection(WALLDIRECTION.UPPER)))) ) {
						candidates.Add(TRAPPOSTION.UL);
					}
				}
				if( grid.GetlowerWall()==null && !grid.hasTrap()) {
					neighbour = grid.GetNeighbourGrid(WALLDIRECTION.LOWER);
					if(( !Link2Grid)||((neighbour)&&( !neighbour.hasTrap(MazeWall.GetOppositeDirection(WALLDIRECTION.LOWER)))) ) {
						candidates.Add(TRAPPOSTION.UR);
					}
				}
				if( grid.GetLeftWall()==null && !grid.hasTrap()) {
					neighbour = grid.GetNeighbourGrid(WALLDIRECTION.LEFT);
					if(( !Link2Grid)||((neighbour)&&( !neighbour.hasTrap(MazeWall.GetOppositeDirection(WALLDIRECTION.LEFT)))) ) {
						candidates.Add(TRAPPOSTION.LL);
					}
				}
				if( grid.GetRightWall()==null && !grid.hasTrap()) {
					neighbour = grid.GetNeighbourGrid(WALLDIRECTION.RIGHT);
					if(( !Link2Grid)||((neighbour)&&( !neighbour.hasTrap(MazeWall.GetOppositeDirection(WALLDIRECTION.RIGHT)))) ) {
						candidates.Add(TRAPPOSTION.LR);
					}
				}			
			}
			
			if( candidates.Count ==0 ) return TRAPPOSTION.FAIL;
			int pick = (Random.Range(0,2113)%(candidates.Count));
			return candidates[pick];
		}else if( size == TRAPSIZE.SMALL && hasdirection ) {
			// SMALL directed objects take any empty corner slot where at least one of the corner's
			// two sides qualifies; with Link2Grid, UL needs the cell at y + 1, UR at y - 1, LR at
			// x + 1 and LL at x - 1 to exist.
			List<TRAPPOSTION> candidates = new List<TRAPPOSTION>();
			if( dirtype == TRAPDIRTYPE.ONWALL ) {
				if( grid.GetNonTrapWall(WALLDIRECTION.UPPER)!=null  ||
					grid.GetNonTrapWall(WALLDIRECTION.LEFT)!=null ) {
					if( grid.mazetrap[(int)TRAPPOSTION.UL] ==null ) {
						if( !Link2Grid ||(MazeGenerator.instance.GetGrid(grid.grid_x,grid.grid_y+1)) ) {
							candidates.Add(TRAPPOSTION.UL);
						}
					}
				}
				if( grid.GetNonTrapWall(WALLDIRECTION.UPPER)!=null  ||
				    grid.GetNonTrapWall(WALLDIRECTION.RIGHT)!=null ) {
					if( grid.mazetrap[(int)TRAPPOSTION.UR] ==null ) {
						if( !Link2Grid ||(MazeGenerator.instance.GetGrid(grid.grid_x,grid.grid_y-1)) ) {
							candidates.Add(TRAPPOSTION.UR);
						}
					}
				}
				if( grid.GetNonTrapWall(WALLDIRECTION.LOWER)!=null  ||
				    grid.GetNonTrapWall(WALLDIRECTION.RIGHT)!=null ) {
					if( grid.mazetrap[(int)TRAPPOSTION.LR] ==null ) {
						if( !Link2Grid || MazeGenerator.instance.GetGrid(grid.grid_x + (1f),grid.grid_y)!=null   ) {
							candidates.Add(TRAPPOSTION.LR);
						}
					}
				}
				if( grid.GetNonTrapWall(WALLDIRECTION.LOWER)!=null  ||
				    grid.GetNonTrapWall(WALLDIRECTION.LEFT)!=null ) {
					if( grid.mazetrap[(int)TRAPPOSTION.LL] ==null ) {
						if( !Link2Grid ||MazeGenerator.instance.GetGrid(grid.grid_x + (-1f),grid.grid_y )!=null    ) {
							candidates.Add(TRAPPOSTION.LL);
						}
					}
				}
			}else if( dirtype == TRAPDIRTYPE.ONPATH ) {
				if( grid.GetUpperWall()==null  ||
					grid.GetLeftWall()==null ) {
					if( grid.mazetrap[(int)TRAPPOSTION.UL] ==null ) {
						if( !Link2Grid ||(MazeGenerator.instance.GetGrid(grid.grid_x,grid.grid_y+1))!=null   ) {
							candidates.Add(TRAPPOSTION.UL);
						}
					}
				}
				if( grid.GetUpperWall()==null  ||
				    grid.GetRightWall()==null ) {
					if( grid.mazetrap[(int)TRAPPOSTION.UR] ==null ) {
						if( !Link2Grid ||(MazeGenerator.instance.GetGrid(grid.grid_x,grid.grid_y-1)) !=null  ) {
							candidates.Add(TRAPPOSTION.UR);
						}
					}
				}
				if( grid.GetlowerWall()==null ||
				    grid.GetRightWall()==null ) {
					if( grid.mazetrap[(int)TRAPPOSTION.LR] ==null ) {
						if( !Link2Grid || MazeGenerator.instance.GetGrid(grid.grid_x + (1f),grid.grid_y)!=null    ) {
							candidates.Add(TRAPPOSTION.LR);
						}
					}
				}
				if( grid.GetlowerWall()==null ||
				    grid.GetLeftWall()==null ) {
					if( grid.mazetrap[(int)TRAPPOSTION.LL] ==null ) {
						if( !Link2Grid ||(MazeGenerator.instance.GetGrid(grid.grid_x + (-1f),grid.grid_y)) != null   ) {
							candidates.Add(TRAPPOSTION.LL);
						}
					}
				}
			}
			
			if( candidates.Count ==0  ) return TRAPPOSTION.FAIL;
			// Same pick as above over the range 0 to 3212.
			int pick = (Random.Range(0,3213)%(candidates.Count));
			return candidates[pick];			
		}else{
			// Objects without a direction defer to the cell's own choice of free slot, cast to
			// TRAPPOSTION.
			return (TRAPPOSTION)grid.RandomAExsitTrapSpace();
		}
	}
	
	/// <summary>
	/// The slot is always stored in sub, but only SMALL objects move by it: 0 goes to (-0.25,
	/// +0.25), 1 to (+0.25, +0.25), 2 to (-0.25, -0.25) and 3 to (+0.25, -0.25) in x and z; any
	/// other slot stays at the cell centre.
	/// </summary>
	public void setGridpos(int x,int y,int slot) {
		sub = slot;
		if( size == TRAPSIZE.SMALL) {
			Vector3 pos = MazeGenerator.instance.GetGridpos(x,y);
			gameObject.transform.localPosition = pos; 
			// Lifts the object slightly along its own up axis above the cell's surface.
			gameObject.transform.Translate(new Vector3(0f,0.01f,0f));
			if( sub==1) {
				gameObject.transform.localPosition +=new Vector3(0.25f,0f,0.25f);
			}
			if( sub==0) {
				gameObject.transform.localPosition +=new Vector3(-0.25f,0f,0.25f);
			}			
			if( sub==3) {
				gameObject.transform.localPosition +=new Vector3(0.25f,0f,-0.25f);
			}			
			if( sub==2) {
				gameObject.transform.localPosition +=new Vector3(-0.25f,0f,-0.25f);
			}
		}else if( size  == TRAPSIZE.LARGE) {
			Vector3 pos = MazeGenerator.instance.GetGridpos(x,y);
			gameObject.transform.localPosition = pos;
			gameObject.transform.Translate(new Vector3(0f,0.01f,0f));
		}
		
	}
	
	/// <summary>
	/// Rotates about the Y axis: UPPER to 180, LOWER to 0, LEFT to 90, RIGHT to 270 degrees; any
	/// other value is stored without changing the rotation.
	/// </summary>
	public void setDirection(WALLDIRECTION dir) {
		direction = dir;
		
		if( dir == WALLDIRECTION.UPPER) {
			gameObject.transform.localRotation = Quaternion.Euler(0f,180f,0f);
		}
		if( dir == WALLDIRECTION.LOWER) {
			gameObject.transform.localRotation = Quaternion.Euler(0f,0f,0f);
		}
		if( dir == WALLDIRECTION.LEFT) {
			gameObject.transform.localRotation = Quaternion.Euler(0f,90f,0f);
		}
		if( dir == WALLDIRECTION.RIGHT) {
			gameObject.transform.localRotation = Quaternion.Euler(0f,270f,0f);
		}
		
	}

	public bool CheckActiveObj() {
		if( IngorneOpz) return true;
		Vector3 offset = gameObject.transform.position - PlayerControl.instance.mainplayer.transform.position;
		float distance = offset.magnitude;
		// At exactly 7.5 neither branch runs, and the current active state is returned unchanged.
		if( gameObject.active && distance>7.5f ) {
			gameObject.SetActive(false);
			return false;
		}else if( gameObject.active==false && distance<7.5f ) {
			gameObject.SetActive(true);
			return true;
		}
		return gameObject.active;
	}
	// Use this for initialization
	void Start () {
		if( anim != null ) {
			anim.wrapMode = WrapMode.Loop;
			anim.Play();
			
		}
		if( hasdirection == false ) {
			// The remainder is 0 to 3, so only the first four WALLDIRECTION values can be chosen.
			int facing = ((Random.Range(0,34249)))%(4);
			setDirection((WALLDIRECTION)facing);
		}
		// Unity stops sending Update to this component; UpdateObj is a plain virtual method, so
		// this does not affect it.
		enabled = false;
	}

}
