using UnityEngine;
using System.Collections.Generic;

public class MazeEditorUIScorller_Maze : MonoBehaviour {	
	public static MazeEditorUIScorller_Maze instance;
	public GameObject MazeScorllview;
	public GameObject scrollroot;
	public GameObject TypeScorllview;
	public GameObject Typeroot;
	public GameObject typebn;
	public TweenWidth tw;
	public TweenPosition tp;
	public List<MazeInfo> mazeinfolist = new List<MazeInfo> ();
	
	
	// Use this for initialization
	void Awake () {
		instance = this;
	}

	public void LoadThemeToScorll(){
		GetTypeList ();
	}
	public void OpenTheme(){
		tw.PlayForward();
		tp.PlayForward();
		typebn.SetActive (false);
	}

	/// <summary>
	/// Rebuilds the maze icons for one zone; MAZEZONE.MAX means every zone. Icons are laid out 150
	/// units apart on x.
	/// </summary>
	public void loadMazeInfo(MAZEZONE mz_){
		UIScrollView sv= MazeScorllview.GetComponentInChildren<UIScrollView>();
		Transform[] ch=scrollroot.GetComponentsInChildren<Transform>();
		for (int i=0;i<ch.Length;i++) {
			if(ch[i].gameObject != scrollroot){
				// Existing icons are cleared first so that repeated calls do not stack duplicates.
				DestroyObject(ch[i].gameObject);
			}
		}
		GameObject icon=(GameObject)Resources.Load("prefabs/Maze/ScrollItem");

		int ch2=0;
		for (int i=0;i<mazeinfolist.Count;i++) {
			MazeInfo mi = mazeinfolist[i] as MazeInfo;
			if(mz_==mi.zone ||mz_==MAZEZONE.MAX){
				GameObject pvt_obj = NGUITools.AddChild(scrollroot, icon);
				UIDragScrollView dv = pvt_obj.GetComponent<UIDragScrollView>();
				dv.scrollView=sv;
				pvt_obj.transform.localPosition=new Vector3(150*ch2, 0, 0);
				MazePackIcon ob= pvt_obj.GetComponent<MazePackIcon>();
				ob.title.text=mi.mazename;
				if(mi.locked){
					ob.locked.enabled=true;
				}else{
					ob.locked.enabled=false;
				}
				ob.mp=mi;
				ch2++;
			}
		}
		Resources.UnloadUnusedAssets();
	}
	public void GetTypeList(){
		List<string> list=new List<string>();
		list.Add("Theme1");
		list.Add("Theme2");
		UIScrollView sv= TypeScorllview.GetComponentInChildren<UIScrollView>();
		
		for (int i=0;i<list.Count;i++) {
			GameObject icon=(GameObject)Resources.Load("prefabs/Maze/"+list[i]);
			GameObject pvt_obj = NGUITools.AddChild(Typeroot, icon);
			UIDragScrollView dv = pvt_obj.GetComponent<UIDragScrollView>();
			dv.scrollView=sv;
			// Theme icons are centred around 0, e.g. two themes sit at -150 and 0.
			pvt_obj.transform.localPosition=new Vector3((-150+150*i), 0, 0);
			
		}
		Resources.UnloadUnusedAssets();
	}

	/// <summary>
	/// Loads each maze prefab and lists its MazeInfo; the repeated names give repeated entries.
	/// </summary>
	public void GetMazeList(){
		List<string> list=new List<string>();
		list.Add("6x6Glass");
		list.Add("9x9Glass");
		list.Add("12x6Glass");
		list.Add("6x6Glass");
		list.Add("9x9Glass");
		list.Add("12x6Glass");
		list.Add("6x6Glass");
		list.Add("9x9Glass");
		list.Add("12x6Glass");
		
		for (int i=0;i<list.Count;i++) {
			GameObject icon=(GameObject)Resources.Load("prefabs/Maze/"+list[i]);
			MazeInfo mi=icon.GetComponent<MazeInfo>() as MazeInfo;
			mazeinfolist.Add(mi);
			
		}
		loadMazeInfo (MAZEZONE.MAX);
	}


}
