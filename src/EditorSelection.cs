/*
 * Turns the mouse position over the plan-view camera into editing actions on the maze grid. Each
 * Check method casts a ray from planview through the mouse. When the ray hits a collider tagged
 * Grid, the method takes the MazeGrid on that collider's parent and the hit point's offset from
 * the grid's position. The offset picks a wall side or, for small obstacles, a quadrant slot.
 * CheckPreSelectionWall moves the shadow wall preview and can build a wall,
 * CheckPreSelectionEnterExit places an obstacle directly, and CheckPreSelectionObject validates a
 * placement and commits it only when asked. The instance is set in Start, so it is still null
 * while other objects run Awake.
 */
using UnityEngine;
using System.Collections.Generic;

public class EditorSelection : MonoBehaviour {
	public static EditorSelection instance;
	public Camera planview;
	public MazeWall shadowwall;
	public GameObject gplan;
	/// <summary>
	/// Last object passed to renew_sel; its highlight is undone once a different object replaces
	/// it.
	/// </summary>
	GameObject lastobj;

	// Use this for initialization
	void Start () {
		// Half-transparent red tint for the gplan marker, which CheckPreSelectionWall shows on a
		// grid hit.
		gplan.renderer.material.SetColor("_Color", new Color(1f,0f,0f,0.5f));
		instance = this;
	}

	void renew_sel(GameObject gobj){
		// Only a change of selection resets the previous object: a Wall gets its grey back and a
		// Grid hides gplan, while passing the same object again just stores it.
		if (lastobj && lastobj != gobj && lastobj.tag.Equals("Wall")) {
			lastobj.renderer.material.SetColor("_Color", new Color(0.5f, 0.5f, 0.5f, 1f));
		}
		if (lastobj && lastobj != gobj && lastobj.tag.Equals("Grid")) {
			gplan.renderer.enabled=false;
		}
		lastobj = gobj;

	}
	public bool CheckPreSelectionEnterExit(GameObject mobj){
		Ray ray = planview.ScreenPointToRay(Input.mousePosition);
		RaycastHit hit;
		if (Physics.Raycast(ray, out hit, 1000f)) {
			if(hit.collider.gameObject.tag.Equals("Grid")){
				MazeGrid mg=hit.transform.parent.gameObject.GetComponent<MazeGrid>();
				MazeObstacle ob=mobj.GetComponent<MazeObstacle>();
				BoxCollider[] boxes=ob.gameObject.GetComponentsInChildren<BoxCollider>();
				// Layer 2 is Unity's built-in Ignore Raycast layer, so the obstacle's own box
				// colliders no longer catch the planview ray on later checks.
				for(int i=0;i<boxes.Length;i++){
					boxes[i].gameObject.layer=2;
				}
				// Only x and z of this offset are read. The side tests split the cell along its
				// diagonals: with offset (0.2, 0, 0.5), z > x and z >= 0 give UPPER, while a point
				// on the diagonal such as (0.3, 0, 0.3) matches no branch and leaves NONE.
				Vector3 offset=hit.point - mg.gameObject.transform.position;
				WALLDIRECTION direction=WALLDIRECTION.NONE;
				if(ob.size==MazeObstacle.TRAPSIZE.LARGE){
					if(ob.hasdirection){
						if(ob.dirtype==MazeObstacle.TRAPDIRTYPE.ONWALL){
							// ONWALL traps pick a side only where a wall exists. If the matching
							// side has no wall the direction stays NONE and nothing is set.
							if (offset.z > offset.x && offset.z >= 0f && mg.hasWall(WALLDIRECTION.UPPER)) {
								direction=WALLDIRECTION.UPPER;
							} else if (offset.z > offset.x && offset.z <= 0f && mg.hasWall(WALLDIRECTION.LEFT)) {
								direction=WALLDIRECTION.LEFT;
							} else if (offset.z < offset.x && offset.x >= 0f && mg.hasWall(WALLDIRECTION.RIGHT)) {
								direction=WALLDIRECTION.RIGHT;
							} else if(offset.z < offset.x && offset.x <= 0f && mg.hasWall(WALLDIRECTION.LOWER)){
								direction=WALLDIRECTION.LOWER;
							}
						}else if(ob.dirtype==MazeObstacle.TRAPDIRTYPE.ONPATH){

							// ONPATH traps are the reverse of ONWALL: they only take a side that
							// has no wall.
							if (offset.z > offset.x && offset.z >= 0f && !mg.hasWall(WALLDIRECTION.UPPER)) {
								direction=WALLDIRECTION.UPPER;
							} else if (offset.z > offset.x && offset.z <= 0f && !mg.hasWall(WALLDIRECTION.LEFT)) {
								direction=WALLDIRECTION.LEFT;
							} else if (offset.z < offset.x && offset.x >= 0f&& !mg.hasWall(WALLDIRECTION.RIGHT)) {
								direction=WALLDIRECTION.RIGHT;
							} else if(offset.z < offset.x && offset.x <= 0f && !mg.hasWall(WALLDIRECTION.LOWER)){
								direction=WALLDIRECTION.LOWER;
							}
						}
						// The side's enum value doubles as the trap slot index.
						if(direction!=WALLDIRECTION.NONE){
							ob.setDirection(direction);
							mg.SetTrap(ob,direction,(int)direction);
						}
					}else{
						// Non-directional large traps go into slot 0 with no side.
						mg.SetTrap(ob,WALLDIRECTION.NONE,0);
					}

					// Any Grid hit with a large obstacle counts as handled, even when no side
					// qualified and nothing was set.
					return true;
				}else if(ob.size==MazeObstacle.TRAPSIZE.SMALL){
					// Quadrant slot: 0 upper-left, 1 upper-right, 2 lower-left, 3 lower-right. On
					// an axis the later test wins, so offset = (0, 0, 0) gives 3.
					int slot=0;
					if(offset.x<=0&& offset.z>=0f){
						slot=0;
					}
					if(offset.x>=0&& offset.z>=0f){
						slot=1;
					}
					if(offset.x<=0&& offset.z<=0f){
						slot=2;
					}
					if(offset.x>=0&& offset.z<=0f){
						slot=3;
					}
					// A small obstacle is placed only if its quadrant is free; the slot number is
					// cast to WALLDIRECTION to ask hasTrap.
					if(!mg.hasTrap((WALLDIRECTION)slot)){

						WALLDIRECTION dir = ob.FindAllowDirection(mg,(TRAPPOSTION)slot);

						mg.SetTrap(ob,dir,slot);
					}
					return true;
				}

			}
		}
		// False when the ray misses, when the hit is not tagged Grid, or when the obstacle's size
		// is neither LARGE nor SMALL.
		return false;
	}
	
	/// <summary>
	/// Returns 0 when the placement is allowed, 1 when a rule rejects it, and 2 when the ray finds
	/// no grid or the size is neither LARGE nor SMALL. The SetTrap call with false and the
	/// SetVirtualTrap call run before the checks. The final SetTrap runs only when create is true
	/// and every check passed.
	/// </summary>
	public int CheckPreSelectionObject(GameObject mobj,bool create){
		Ray ray = planview.ScreenPointToRay(Input.mousePosition);
		RaycastHit hit;
		if (Physics.Raycast(ray, out hit, 1000f)) {
			if(hit.collider.gameObject.tag.Equals("Grid")){
				MazeGrid mg=hit.transform.parent.gameObject.GetComponent<MazeGrid>();
				MazeObstacle ob=mobj.GetComponent<MazeObstacle>();
				Vector3 offset=hit.point - mg.gameObject.transform.position;
				WALLDIRECTION direction=WALLDIRECTION.NONE;
				if(ob.size==MazeObstacle.TRAPSIZE.LARGE){
					if(ob.hasdirection){
						// Same diagonal split as CheckPreSelectionWall but with no wall test, so
						// the side follows the mouse and the rules below decide.
						if (offset.z > offset.x && offset.z >= 0f) {
							direction=WALLDIRECTION.UPPER;
						} else if (offset.z > offset.x && offset.z <= 0f) {
							direction=WALLDIRECTION.LEFT;
						} else if (offset.z < offset.x && offset.x >= 0f) {
							direction=WALLDIRECTION.RIGHT;
						} else if(offset.z < offset.x && offset.x <= 0f){
							direction=WALLDIRECTION.LOWER;
						}
						ob.setDirection(direction);
						mg.SetTrap(ob,direction,(int)direction,false);

						// A linked trap is refused when the neighbour across the chosen side
						// already holds a trap on the side facing back.
						if(ob.Link2Grid){//check grid's limit
							MazeGrid neighbour= mg.GetNeighbourGrid(direction);
							if(neighbour  && neighbour.hasTrap(MazeWall.GetOppositeDirection(direction)))
							   return 1;
						}

						// ONWALL needs a wall on the chosen side and ONPATH needs none; a NONE
						// side from the diagonal is refused too.
						if(ob.dirtype==MazeObstacle.TRAPDIRTYPE.ONWALL && !mg.hasWall(direction)){
							return 1;
						}else if(ob.dirtype==MazeObstacle.TRAPDIRTYPE.ONPATH && mg.hasWall(direction)){
							return 1;
						}else if(direction==WALLDIRECTION.NONE){
							return 1;
						}
					}else{
						mg.SetTrap(ob,WALLDIRECTION.NONE,0,false);
					}
					// A DOORCHILD must lie in the list FindArea returns from the start grid and
					// blockGrid. blockGrid is the twin's grid, or that grid's neighbour across the
					// twin's side when the twin has one.
					if(ob.type==MazeObstacle.TRAPTYPE.DOORCHILD){
						MazeGrid blockGrid=ob.twinstrap.trapgrid;
						if(ob.twinstrap.direction!=WALLDIRECTION.NONE){
							blockGrid=ob.twinstrap.trapgrid.GetNeighbourGrid(ob.twinstrap.direction);
						}
						List<Path_node> list = MazeAutoGenLogic.FindArea(MazeGenerator.instance.startgrid,blockGrid);
						int found=0;
						for(int i=0;i<list.Count;i++){
							if((MazeGrid)list[i]==mg){
								found++;
								break;
							}
						}
						if(found==0){
							return 1;
						}
					}
					//the same grid can't have 2 large trap
					for(int i=0;i<mg.mazetrap.Length;i++){
						if(mg.mazetrap[i]!=null && mg.mazetrap[i]!=ob){
							return 1;
						}

					}
					if(create){
						mg.SetTrap(ob,direction,(int)direction);
					}
					return 0;
				}else if(ob.size==MazeObstacle.TRAPSIZE.SMALL){
					int slot=0;
					if(offset.x<=0&& offset.z>=0f){
						slot=0;
					}
					if(offset.x>=0&& offset.z>=0f){
						slot=1;
					}
					if(offset.x<=0&& offset.z<=0f){
						slot=2;
					}
					if(offset.x>=0&& offset.z<=0f){
						slot=3;
					}
					// FindAllowDirection picks the side for this quadrant; a directional obstacle
					// left with NONE is refused further down.
					direction = ob.FindAllowDirection(mg,(TRAPPOSTION)slot);
					mg.SetVirtualTrap(ob,direction,slot);


					//check grid's limit
					if(ob.Link2Grid){

						MazeGrid neighbour= mg.GetNeighbourGrid(direction);
						if(neighbour  && neighbour.hasTrap(MazeWall.GetOppositeDirection(direction)))
							return 1;
					}

					//check link or group
					if(ob.type==MazeObstacle.TRAPTYPE.DOORCHILD){
						List<Path_node> list = MazeAutoGenLogic.FindArea(MazeGenerator.instance.startgrid,ob.twinstrap.trapgrid);
						
						int found=0;
						for(int i=0;i<list.Count;i++){
							if((MazeGrid)list[i]==mg){
								found++;
								break;
							}
						}
						if(found==0){
							
							return 1;
						}
					}


					//check position
					if(ob.hasdirection && direction==WALLDIRECTION.NONE){
						return 1;
					}

					//check the lock
					if(mg.mazetrap[slot]!=null && mg.mazetrap[slot]!=ob){
						// Only the chosen quadrant has to be free of other traps, unlike the large
						// case, which needs every slot free.
						return 1;
					}

					if(ob.type==MazeObstacle.TRAPTYPE.DOORCHILD){
						List<Path_node> list = MazeAutoGenLogic.FindArea(MazeGenerator.instance.startgrid,ob.twinstrap.trapgrid);
						
						int found=0;
						Debug.Log(list.Count);
						for(int i=0;i<list.Count;i++){
							if((MazeGrid)list[i]==mg){
								found++;
								break;
							}
						}
						if(found==0){
							
							return 1;
						}
					}

					//check maze trap size
					
					if(mg.CountTrap()>=MazeGenerator.MAXGRIDTRAP){
						// Reached when the grid already holds MAXGRIDTRAP traps or more.
						Debug.Log("mg.CountTrap()");
						return 1;
					}

					if(create){
						mg.SetTrap(ob,direction,slot);
					}
					return 0;
				}
			}
		}
		// 2 marks no grid under the mouse, or an obstacle of neither size, as distinct from a rule
		// failure.
		return 2;
	}
	
	public void ShowPreSelectionWall(bool visible){
		shadowwall.gameObject.renderer.enabled=visible;
	}
		
	/// <summary>
	/// Previews a wall on the grid side nearest the mouse. When create is true, it builds that wall
	/// and then runs LinkSameWall on the grid, in that order.
	/// </summary>
	public bool CheckPreSelectionWall(bool create){
		Ray ray = planview.ScreenPointToRay(Input.mousePosition);
		RaycastHit hit;
		if (Physics.Raycast(ray, out hit, 1000f)) {
			
			if(hit.collider.gameObject.tag.Equals("Grid")){
				ShowPreSelectionWall(true);
				gplan.renderer.enabled=true;
				Vector3 v=hit.collider.gameObject.transform.position;
				v.y+=0.001f;
				MazeGrid mg=hit.transform.parent.gameObject.GetComponent<MazeGrid>();
				Vector3 offset=hit.point - mg.gameObject.transform.position;
				// Records the hovered grid on the shadow wall before its side is changed.
				shadowwall.parent=mg;
				WALLDIRECTION direction=WALLDIRECTION.NONE;
				if (offset.z > offset.x && offset.z >= 0f) {
					direction=WALLDIRECTION.UPPER;
				} else if (offset.z > offset.x && offset.z <= 0f) {
					direction=WALLDIRECTION.LEFT;
				} else if (offset.z < offset.x && offset.x >= 0f) {
					direction=WALLDIRECTION.RIGHT;
				} else if(offset.z < offset.x && offset.x <= 0f){
					direction=WALLDIRECTION.LOWER;
				}
				shadowwall.ChangeDirection(direction);
				
				shadowwall.gameObject.transform.position+=mg.gameObject.transform.position;
				if(create){
					mg.CreateWall(direction);
					mg.LinkSameWall();
				}
			}
			// True for any hit, even one not tagged Grid; in that case the shadow wall keeps its
			// earlier visibility.
			return true;
		}else{
			// A miss hides only the shadow wall; gplan stays as it was.
			ShowPreSelectionWall(false);
		}

		return false;
	}
	
	// Update is called once per frame
	void Update () {
		if(MazeEditorFlowControl.instance.state==MazeEditorFlowControl.EDITORSTATE.EDITZONE){
			
		}
	}
}
