/*
 * Builds the NGUI scroll lists for picking a maze. GetMazeList loads MazeInfo components from
 * prefabs under Resources/prefabs/Maze into mazeinfolist and shows them all. loadMazeInfo rebuilds
 * the visible list for one zone, and GetTypeList adds theme icons to a second scroll view.
 * OpenTheme plays the width and position tweens forward and hides the button that opened them.
 */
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

	public void loadMazeInfo(MAZEZONE zone){
		UIScrollView scrollView= MazeScorllview.GetComponentInChildren<UIScrollView>();
		// GetComponentsInChildren also returns scrollroot itself, hence the check; the old items
		// are destroyed before new ones are added.
		Transform[] children=scrollroot.GetComponentsInChildren<Transform>();
		for (int i=0;i<children.Length;i++) {
			if(children[i].gameObject != scrollroot){
				DestroyObject(children[i].gameObject);
			}
		}
		GameObject icon=(GameObject)Resources.Load("prefabs/Maze/ScrollItem");

		int placed=0;
		for (int i=0;i<mazeinfolist.Count;i++) {
			MazeInfo info = mazeinfolist[i];
			// MAZEZONE.MAX matches every zone. Items are spaced 150 apart on x by match count, so
			// the third match lands at x = 300.
			if(zone==info.zone ||zone==MAZEZONE.MAX){
				GameObject item = NGUITools.AddChild(scrollroot, icon);
				UIDragScrollView dragScroll = item.GetComponent<UIDragScrollView>();
				dragScroll.scrollView=scrollView;
				item.transform.localPosition=new Vector3(150*placed, 0, 0);
				MazePackIcon packIcon= item.GetComponent<MazePackIcon>();
				packIcon.title.text=info.mazename;
				if(info.locked){
					packIcon.locked.enabled=true;
				}else{
					packIcon.locked.enabled=false;
				}
				packIcon.mp=info;
				placed++;
			}
		}
		Resources.UnloadUnusedAssets();
	}
	public void GetTypeList(){
		List<string> list=new List<string>();
		list.Add("Theme1");
		list.Add("Theme2");
		UIScrollView scrollView= TypeScorllview.GetComponentInChildren<UIScrollView>();
		
		// Typeroot is not cleared first, so each call adds another set of icons; the two themes
		// sit at x = -150 and 0.
		for (int i=0;i<list.Count;i++) {
			GameObject icon=(GameObject)Resources.Load("prefabs/Maze/"+list[i]);
			GameObject item = NGUITools.AddChild(Typeroot, icon);
			UIDragScrollView dragScroll = item.GetComponent<UIDragScrollView>();
			dragScroll.scrollView=scrollView;
			item.transform.localPosition=new Vector3((-150+150*i), 0, 0);
			
		}
		Resources.UnloadUnusedAssets();
	}

	public void GetMazeList(){
		List<string> list=new List<string>();
		list.Add("6x6Glass");
		list.Add("9x9Glass");
		list.Add("12x6Glass");
		// Names repeat, and each load is added again, so the same maze shows up as separate
		// entries.
		list.Add("6x6Glass");
		list.Add("9x9Glass");
		list.Add("12x6Glass");
		list.Add("6x6Glass");
		list.Add("9x9Glass");
		list.Add("12x6Glass");
		
		for (int i=0;i<list.Count;i++) {
			GameObject prefab=(GameObject)Resources.Load("prefabs/Maze/"+list[i]);
			MazeInfo info=prefab.GetComponent<MazeInfo>();
			mazeinfolist.Add(info);
			
		}
		loadMazeInfo (MAZEZONE.MAX);
	}


}
