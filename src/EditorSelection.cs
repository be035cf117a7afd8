using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Editor-side hit testing on the plan view: turns the mouse position into a grid cell, a wall side
/// or a trap slot, and previews or commits placements.
/// </summary>
public class EditorSelection : MonoBehaviour {
	public static EditorSelection instance;
	public Camera planview;
	public MazeWall shadowwall;
	public GameObject gplan;
	GameObject lastobj;

	// Use this for initialization
	void Start () {
		gplan.renderer.material.SetColor("_Color", new Color(1f,0f,0f,0.5f));
		instance = this;
	}

	/// <summary>
	/// Restores the grey colour of a previously highlighted wall, or hides the grid highlight
	/// plane, once the selection moves to a different object.
	/// </summary>
	void renew_sel(GameObject gobj){
		if (lastobj && lastobj != gobj && lastobj.tag.Equals("Wall")) {
			lastobj.renderer.material.SetColor("_Color", new Color(0.5f, 0.5f, 0.5f, 1f));
		}
		if (lastobj && lastobj != gobj && lastobj.tag.Equals("Grid")) {
			gplan.renderer.enabled=false;
		}
		lastobj = gobj;

	}
	/// <summary>
	/// Used while dragging: computes a direction or slot under the cursor and calls SetTrap for it.
	/// Returns true whenever a grid cell is hit, even if nothing is placed.
	/// </summary>
	public bool CheckPreSelectionEnterExit(GameObject mobj){
		Ray ray = planview.ScreenPointToRay(Input.mousePosition);
		RaycastHit hit;
		if (Physics.Raycast(ray, out hit, 1000f)) {
			if(hit.collider.gameObject.tag.Equals("Grid")){
				MazeGrid mg=hit.transform.parent.gameObject.GetComponent<MazeGrid>();
				MazeObstacle ob=mobj.GetComponent<MazeObstacle>();
				BoxCollider[] boxs=ob.gameObject.GetComponentsInChildren<BoxCollider>();
				for(int i=0;i<boxs.Length;i++){
					// Layer 2 is Unity's built-in Ignore Raycast layer, so the dragged obstacle's
					// own colliders cannot block the ray to the grid below.
					boxs[i].gameObject.layer=2;
				}
				// Hit position relative to the cell centre. Its sign and the comparison of z with
				// x choose the side, e.g. (0.1, 0, 0.4) gives UPPER.
				Vector3 s=hit.point - mg.gameObject.transform.position;
				WALLDIRECTION WALLDIRECTION=WALLDIRECTION.NONE;
				if(ob.size==MazeObstacle.TRAPSIZE.LARGE){
					if(ob.hasdirection){
						if(ob.dirtype==MazeObstacle.TRAPDIRTYPE.ONWALL){
							// ONWALL traps pick a side only where a wall exists. If the matching
							// side has no wall the direction stays NONE and nothing is set.
							if (s.z > s.x && s.z >= 0f && mg.hasWall(WALLDIRECTION.UPPER)) {
								WALLDIRECTION=WALLDIRECTION.UPPER;
							} else if (s.z > s.x && s.z <= 0f && mg.hasWall(WALLDIRECTION.LEFT)) {
								WALLDIRECTION=WALLDIRECTION.LEFT;
							} else if (s.z < s.x && s.x >= 0f && mg.hasWall(WALLDIRECTION.RIGHT)) {
								WALLDIRECTION=WALLDIRECTION.RIGHT;
							} else if(s.z < s.x && s.x <= 0f && mg.hasWall(WALLDIRECTION.LOWER)){
								WALLDIRECTION=WALLDIRECTION.LOWER;
							}
						}else if(ob.dirtype==MazeObstacle.TRAPDIRTYPE.ONPATH){

							// ONPATH traps are the reverse of ONWALL: they only take a side that
							// has no wall.
							if (s.z > s.x && s.z >= 0f && !mg.hasWall(WALLDIRECTION.UPPER)) {
								WALLDIRECTION=WALLDIRECTION.UPPER;
							} else if (s.z > s.x && s.z <= 0f && !mg.hasWall(WALLDIRECTION.LEFT)) {
								WALLDIRECTION=WALLDIRECTION.LEFT;
							} else if (s.z < s.x && s.x >= 0f&& !mg.hasWall(WALLDIRECTION.RIGHT)) {
								WALLDIRECTION=WALLDIRECTION.RIGHT;
							} else if(s.z < s.x && s.x <= 0f && !mg.hasWall(WALLDIRECTION.LOWER)){
								WALLDIRECTION=WALLDIRECTION.LOWER;
							}
						}
						if(WALLDIRECTION!=WALLDIRECTION.NONE){
							ob.setDirection(WALLDIRECTION);
							mg.SetTrap(ob,WALLDIRECTION,(int)WALLDIRECTION);
						}
					}else{
						mg.SetTrap(ob,WALLDIRECTION.NONE,0);
					}

					return true;
				}else if(ob.size==MazeObstacle.TRAPSIZE.SMALL){
					// Quadrant slot: 0 upper-left, 1 upper-right, 2 lower-left, 3 lower-right. On
					// an axis the later test wins, so s = (0, 0, 0) gives 3.
					int ipos=0;
					if(s.x<=0&& s.z>=0f){
						ipos=0;
					}
					if(s.x>=0&& s.z>=0f){
						ipos=1;
					}
					if(s.x<=0&& s.z<=0f){
						ipos=2;
					}
					if(s.x>=0&& s.z<=0f){
						ipos=3;
					}
					// The slot index is cast straight to WALLDIRECTION to query occupancy, so both
					// enums share the numbering 0..3.
					if(!mg.hasTrap((WALLDIRECTION)ipos)){

						WALLDIRECTION dir = ob.FindAllowDirection(mg,(TRAPPOSTION)ipos);

						mg.SetTrap(ob,dir,ipos);
					}
					return true;
				}

			}
		}
		return false;
	}
	
	/// <summary>
	/// Validates a placement and commits it only when create is true. Returns 0 for allowed, 1 for
	/// rejected by a rule, 2 when no grid cell is under the cursor.
	/// </summary>
	public int CheckPreSelectionObject(GameObject mobj,bool create){
		Ray ray = planview.ScreenPointToRay(Input.mousePosition);
		RaycastHit hit;
		if (Physics.Raycast(ray, out hit, 1000f)) {
			if(hit.collider.gameObject.tag.Equals("Grid")){
				MazeGrid mg=hit.transform.parent.gameObject.GetComponent<MazeGrid>();
				MazeObstacle ob=mobj.GetComponent<MazeObstacle>();
				Vector3 s=hit.point - mg.gameObject.transform.position;
				WALLDIRECTION WALLDIRECTION=WALLDIRECTION.NONE;
				if(ob.size==MazeObstacle.TRAPSIZE.LARGE){
					if(ob.hasdirection){
						if (s.z > s.x && s.z >= 0f) {
							WALLDIRECTION=WALLDIRECTION.UPPER;
						} else if (s.z > s.x && s.z <= 0f) {
							WALLDIRECTION=WALLDIRECTION.LEFT;
						} else if (s.z < s.x && s.x >= 0f) {
							WALLDIRECTION=WALLDIRECTION.RIGHT;
						} else if(s.z < s.x && s.x <= 0f){
							WALLDIRECTION=WALLDIRECTION.LOWER;
						}
						ob.setDirection(WALLDIRECTION);
						// Preview assignment, with the final argument false. The real SetTrap
						// happens at the end only when every check passes.
						mg.SetTrap(ob,WALLDIRECTION,(int)WALLDIRECTION,false);

						// Link2Grid obstacles are rejected when the neighbour across that side
						// already holds a trap facing back.
						if(ob.Link2Grid){//check grid's limit
							MazeGrid otherg= mg.GetNeighbourGrid(WALLDIRECTION);
							if(otherg  && otherg.hasTrap(MazeWall.GetOppositeDirection(WALLDIRECTION)))
							   return 1;
						}

						if(ob.dirtype==MazeObstacle.TRAPDIRTYPE.ONWALL && !mg.hasWall(WALLDIRECTION)){
							return 1;
						}else if(ob.dirtype==MazeObstacle.TRAPDIRTYPE.ONPATH && mg.hasWall(WALLDIRECTION)){
							return 1;
						}else if(WALLDIRECTION==WALLDIRECTION.NONE){
							return 1;
						}
					}else{
						mg.SetTrap(ob,WALLDIRECTION.NONE,0,false);
					}
					// A door child must lie in the area reachable from the start grid toward its
					// twin's cell, or the cell beyond the twin when the twin has a direction.
					if(ob.type==MazeObstacle.TRAPTYPE.DOORCHILD){
						MazeGrid exone=ob.twinstrap.trapgrid;
						if(ob.twinstrap.direction!=WALLDIRECTION.NONE){
							exone=ob.twinstrap.trapgrid.GetNeighbourGrid(ob.twinstrap.direction);
						}
						List<Path_node> list = MazeAutoGenLogic.FindArea(MazeGenerator.instance.startgrid,exone);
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
						mg.SetTrap(ob,WALLDIRECTION,(int)WALLDIRECTION);
					}
					return 0;
				}else if(ob.size==MazeObstacle.TRAPSIZE.SMALL){
					int ipos=0;
					if(s.x<=0&& s.z>=0f){
						ipos=0;
					}
					if(s.x>=0&& s.z>=0f){
						ipos=1;
					}
					if(s.x<=0&& s.z<=0f){
						ipos=2;
					}
					if(s.x>=0&& s.z<=0f){
						ipos=3;
					}
					// Small traps are previewed through SetVirtualTrap before the rules run.
					WALLDIRECTION = ob.FindAllowDirection(mg,(TRAPPOSTION)ipos);
					mg.SetVirtualTrap(ob,WALLDIRECTION,ipos);


					//check grid's limit
					if(ob.Link2Grid){

						MazeGrid otherg= mg.GetNeighbourGrid(WALLDIRECTION);
						if(otherg  && otherg.hasTrap(MazeWall.GetOppositeDirection(WALLDIRECTION)))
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
					if(ob.hasdirection && WALLDIRECTION==WALLDIRECTION.NONE){
						return 1;
					}

					//check the lock
					if(mg.mazetrap[ipos]!=null && mg.mazetrap[ipos]!=ob){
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
						Debug.Log("mg.CountTrap()");
						return 1;
					}

					if(create){
						mg.SetTrap(ob,WALLDIRECTION,ipos);
					}
					return 0;
				}
			}
		}
		return 2;
	}
	
	public void ShowPreSelectionWall(bool yesno){
		shadowwall.gameObject.renderer.enabled=yesno;
	}
		
	/// <summary>
	/// Moves the shadow wall to the side under the cursor. With create set, it also builds the wall
	/// and links it to matching walls. Returns true for any raycast hit.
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
				Vector3 s=hit.point - mg.gameObject.transform.position;
				shadowwall.parent=mg;
				WALLDIRECTION WALLDIRECTION=WALLDIRECTION.NONE;
				if (s.z > s.x && s.z >= 0f) {
					WALLDIRECTION=WALLDIRECTION.UPPER;
				} else if (s.z > s.x && s.z <= 0f) {
					WALLDIRECTION=WALLDIRECTION.LEFT;
				} else if (s.z < s.x && s.x >= 0f) {
					WALLDIRECTION=WALLDIRECTION.RIGHT;
				} else if(s.z < s.x && s.x <= 0f){
					WALLDIRECTION=WALLDIRECTION.LOWER;
				}
				shadowwall.ChangeDirection(WALLDIRECTION);
				
				// ChangeDirection is expected to set a cell-local position, and this line offsets
				// it to the cell's world position.
				shadowwall.gameObject.transform.position+=mg.gameObject.transform.position;
				if(create){
					mg.CreateWall(WALLDIRECTION);
					mg.LinkSameWall();
				}
			}
			return true;
		}else{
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
