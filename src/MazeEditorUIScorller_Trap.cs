/*
 * Fills an NGUI scroll list of obstacles that can be dragged into the maze. GetTrapList sets the
 * obstacle ids and opens the panel. openfinish loads the entries for the last cost range while the
 * panel is open, loadTrap rebuilds the entries for a range, and Close removes them. Each entry is
 * wired to a hidden sprite on DrapPlane that follows the drag, and to the obstacle's GameObject.
 */
using UnityEngine;
using System.Collections.Generic;
public class MazeEditorUIScorller_Trap : MonoBehaviour {

	public static MazeEditorUIScorller_Trap instance;
	public GameObject TrapScorllview;
	public GameObject scrollroot;
	public GameObject DrapPlane;
	public GameObject TrapBn;
	public GameObject filter;
	public GameObject filterbn;
	private List<string> traplist = new List<string> ();
	bool open=true;
	/// <summary>
	/// Last range passed to loadTrap. A max of -1 means no filter, so the first load shows every
	/// obstacle.
	/// </summary>
	int currentcostmin=-1,currentcostmax=-1;
	// Use this for initialization
	void Awake () {
		instance = this;
	}
	
	public void togglefilterr(){
		filter.SetActive(!filter.active);
	}

	public void openfinish(){
		if(open){
			loadTrap(currentcostmin,currentcostmax);
		}
	}
	public void Open(){
		open=true;
		TrapBn.SetActive(false);
		filterbn.SetActive(true);
	}
	
	public void Close(){
		open=false;
		// Drag sprites live on DrapPlane, not under their entry, so each one is destroyed through
		// its DragObjBn along with the entry.
		Transform[] children=scrollroot.GetComponentsInChildren<Transform>();
		for (int i=0;i<children.Length;i++) {
			if(children[i].gameObject != scrollroot){
				DragObjBn dragBn=children[i].GetComponent<DragObjBn>();
				if(dragBn)DestroyObject(dragBn.dragicon);
				DestroyObject(children[i].gameObject);
			}
		}
		TrapBn.SetActive(true);
		filterbn.SetActive(false);
	}
	
	public void loadTrap(int costmin,int costmax){
		currentcostmin=costmin;
		currentcostmax=costmax;
		UIScrollView scrollView= TrapScorllview.GetComponentInChildren<UIScrollView>();
		// Same clearing as Close, so a rebuild also removes the previous drag sprites.
		Transform[] children=scrollroot.GetComponentsInChildren<Transform>();
		for (int i=0;i<children.Length;i++) {
			if(children[i].gameObject != scrollroot){
				DragObjBn dragBn=children[i].GetComponent<DragObjBn>();
				if(dragBn)DestroyObject(dragBn.dragicon);
				DestroyObject(children[i].gameObject);
			}
		}
		GameObject icon=(GameObject)Resources.Load("prefabs/EditorIcon/obatacleIItem");
		
		int placed=0;
		for (int i=0;i<traplist.Count;i++) {
			MazeObstacle obstacle=MazeObjResMgr.LoadMazeObstacle(traplist[i]);
			// Ids whose obstacle fails to load are skipped without taking a position.
			if(obstacle==null)continue;
			// The range is inclusive: with 2 to 5, costs 2 and 5 show and 6 does not. Entries
			// stack 150 apart on y.
			if(costmax==-1|| (obstacle.cost>=costmin && obstacle.cost<=costmax)){
				GameObject item = NGUITools.AddChild(scrollroot, icon);
				UIDragScrollView dragScroll = item.GetComponent<UIDragScrollView>();
				dragScroll.scrollView=scrollView;
				item.transform.localPosition=new Vector3(0, 150*placed, 0);

				ObstacleScollItem scrollItem=item.GetComponent<ObstacleScollItem>();
				scrollItem.title.text=obstacle.name;
				scrollItem.iconsprite.spriteName=obstacle.spriteName;

				// Each list entry gets a hidden sprite on the drag plane that is shown during a
				// drag. These sprites are destroyed with their entry when the list clears.
				UISprite draguiicon=NGUITools.AddSprite(DrapPlane,scrollItem.iconsprite.atlas,obstacle.spriteName);
				draguiicon.gameObject.SetActive(false);    
				
				UIDragObject dragObject=item.GetComponent<UIDragObject>();
				dragObject.target=draguiicon.gameObject.transform;
				DragObjBn dragBn=item.GetComponent<DragObjBn>();
				dragBn.dragicon=draguiicon.gameObject;
				dragBn.dragobj=obstacle.gameObject;
				placed++;
			}
		}
	}
	
	/// <summary>
	/// Appends to traplist with no clearing, so a second call lists every id twice.
	/// </summary>
	public void GetTrapList(){
		traplist.Add ("OB004");
		traplist.Add ("OB008");
		traplist.Add ("OB013");
		traplist.Add ("OB003");
		traplist.Add ("OB017");
		traplist.Add ("OB021");
		traplist.Add ("OB001");
		traplist.Add ("NPC001A");
		Open ();
	}
	void Start () {
	}
	
	void Update () {
	}
	
}
