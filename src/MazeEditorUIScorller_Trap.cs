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
	/// A value of -1 means no cost filter.
	/// </summary>
	int currentcostmin=-1,currentcostmax=-1;
	// Use this for initialization
	void Awake () {
		instance = this;
	}
	
	public void togglefilterr(){
		filter.SetActive(!filter.active);
	}

	/// <summary>
	/// Reloads with the last filter only while the panel is open.
	/// </summary>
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
		Transform[] ch=scrollroot.GetComponentsInChildren<Transform>();
		for (int i=0;i<ch.Length;i++) {
			if(ch[i].gameObject != scrollroot){
				DragObjBn dobn=ch[i].GetComponent<DragObjBn>();
				if(dobn)DestroyObject(dobn.dragicon);
				DestroyObject(ch[i].gameObject);
			}
		}
		TrapBn.SetActive(true);
		filterbn.SetActive(false);
	}
	
	public void loadTrap(int costmin,int costmax){
		currentcostmin=costmin;
		currentcostmax=costmax;
		UIScrollView sv= TrapScorllview.GetComponentInChildren<UIScrollView>();
		Transform[] ch=scrollroot.GetComponentsInChildren<Transform>();
		for (int i=0;i<ch.Length;i++) {
			if(ch[i].gameObject != scrollroot){
				DragObjBn dobn=ch[i].GetComponent<DragObjBn>();
				if(dobn)DestroyObject(dobn.dragicon);
				DestroyObject(ch[i].gameObject);
			}
		}
		GameObject icon=(GameObject)Resources.Load("prefabs/EditorIcon/obatacleIItem");
		
		int ch2=0;
		for (int i=0;i<traplist.Count;i++) {
			MazeObstacle mob=MazeObjResMgr.LoadMazeObstacle(traplist[i]);
			if(mob==null)continue;
			// With costmax at -1 the filter is off; otherwise both cost bounds are inclusive.
			if(costmax==-1|| (mob.cost>=costmin && mob.cost<=costmax)){
				GameObject pvt_obj = NGUITools.AddChild(scrollroot, icon);
				UIDragScrollView dv = pvt_obj.GetComponent<UIDragScrollView>();
				dv.scrollView=sv;
				pvt_obj.transform.localPosition=new Vector3(0, 150*ch2, 0);

				ObstacleScollItem ob=pvt_obj.GetComponent<ObstacleScollItem>();
				ob.title.text=mob.name;
				ob.iconsprite.spriteName=mob.spriteName;

				// Each list entry gets a hidden sprite on the drag plane that is shown during a
				// drag. These sprites are destroyed with their entry when the list clears.
				UISprite draguiicon=NGUITools.AddSprite(DrapPlane,ob.iconsprite.atlas,mob.spriteName);
				draguiicon.gameObject.SetActive(false);    
				
				UIDragObject uidobj=pvt_obj.GetComponent<UIDragObject>();
				uidobj.target=draguiicon.gameObject.transform;
				DragObjBn dobn=pvt_obj.GetComponent<DragObjBn>();
				dobn.dragicon=draguiicon.gameObject;
				dobn.dragobj=mob.gameObject;
				ch2++;
			}
		}
	}
	
	/// <summary>
	/// Appends without clearing, so each call adds the ids again.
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
