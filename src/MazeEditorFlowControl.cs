/*
 * Drives the maze editor through its steps. gotoState switches which UI panels and step indicators
 * are active for SELECTZONE, EDITZONE, EDITRAP and TWINSTRAP; entering EDITZONE also places the
 * entrance and exit and sets the shadow wall's zone. Awake sets the instance, prepares the
 * resource manager, fills the maze and trap lists and starts in SELECTZONE. A chosen MazeInfo is
 * built by genEditormaze. GenDone then enters EDITZONE and runs CheckEditZoneRule, which reports
 * the first broken rule in Textmsg.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class MazeEditorFlowControl : MonoBehaviour
{
	public static MazeEditorFlowControl instance;
	public MazeObjResMgr mormgr;
	
	public MazeEditorUIScorller_Maze mazepackUI;

	public MazeEditorUIScorller_Trap TrapUI;
	public MazeEditorUIScorller_Item ItemUI;
	public GameObject ButtonUI;
	public GameObject ZoneEditUI;
	public GameObject WallUI;
	public GameObject ZoomUI;
	public GameObject TwinsUI;
	public UILabel Textmsg;
	public List<MazeInfo> mazepacklist = new List<MazeInfo> ();
	
	public GameObject SetpControlBack;
	public GameObject SetpControlNext;
	public GameObject SetpControlstep1;
	public GameObject SetpControlstep2;
	public GameObject SetpControlstep3;
	public UILabel mazepointui;
	public UILabel mazename;

	public EDITORSTATE state;
	public enum EDITORSTATE {
		NONE=0,
		SELECTZONE=1,
		EDITZONE,
		EDITRAP,
		TWINSTRAP,
	}
	/// <summary>
	/// Hides only the pack, wall, button, zoom and zone panels; the trap, item and twin panels and
	/// the step widgets keep their state.
	/// </summary>
	public void hideAll(){
		mazepackUI.gameObject.SetActive (false);
		WallUI.SetActive (false);
		ButtonUI.SetActive (false);
		ZoomUI.SetActive (false);
		ZoneEditUI.SetActive(false);
	}

	public void updatepoint(){
		if(MazeGenerator.instance.mazeinfo){
			// Shows used points over the budget, for example 12/30 when CalMazePt gives 12 and
			// maze_point is 30; skipped while no MazeInfo is assigned.
			mazepointui.text=MazeGenerator.instance.CalMazePt().ToString()+"/"+MazeGenerator.instance.mazeinfo.maze_point;
		}
	}
	public void updatemazename(){

	}
	/// <summary>
	/// Each state sets every panel it lists, so the screen does not depend on the previous state;
	/// NONE only stores the state. EDITZONE needs MazeGenerator's mazeinfo assigned and
	/// EditorSelection.instance set, which happens in that script's Start.
	/// </summary>
	public void gotoState(EDITORSTATE newState){	
		state = newState;
		if(state == EDITORSTATE.SELECTZONE){
			mazepackUI.gameObject.SetActive (true);
			WallUI.SetActive (false);
			ButtonUI.SetActive (false);	
			ZoomUI.SetActive (false);
			ZoneEditUI.SetActive(false);
			TrapUI.gameObject.SetActive (false);
			ItemUI.gameObject.SetActive (false);
			TwinsUI.SetActive(false);
			SetpControlBack.SetActive(false);
			SetpControlNext.SetActive(false);
			SetpControlstep1.SetActive(true);
			SetpControlstep2.SetActive(false);
			SetpControlstep3.SetActive(false);
		}
		if(state == EDITORSTATE.EDITZONE){
			mazepackUI.gameObject.SetActive (false);
			ButtonUI.SetActive (false);
			ZoomUI.SetActive (true);
			WallUI.SetActive (true);
			ZoneEditUI.SetActive(true);
			TrapUI.gameObject.SetActive (false);
			ItemUI.gameObject.SetActive (false);
			TwinsUI.SetActive(false);
			EnterPointDragBn.instance.SetEnterDoor();
			ExitPointDragBn.instance.SetExitDoor();
			// The wall raycast setting is false only in EDITZONE; both trap states pass true.
			MazeGenerator.instance.SetAllwallIngroneRaycast(false);
			SetpControlBack.SetActive(true);
			SetpControlNext.SetActive(true);
			SetpControlstep1.SetActive(false);
			SetpControlstep2.SetActive(true);
			SetpControlstep3.SetActive(false);
			EditorSelection.instance.shadowwall.ChangeZone(MazeGenerator.instance.mazeinfo.zone);
		}
		if(state == EDITORSTATE.EDITRAP){
			mazepackUI.gameObject.SetActive (false);
			ButtonUI.SetActive (true);
			ZoomUI.SetActive (true);
			WallUI.SetActive (false);
			ZoneEditUI.SetActive(true);
			TrapUI.gameObject.SetActive (true);
			ItemUI.gameObject.SetActive (true);
			TwinsUI.SetActive(false);
			MazeGenerator.instance.SetAllwallIngroneRaycast(true);
			SetpControlBack.SetActive(true);
			SetpControlNext.SetActive(false);
			SetpControlstep1.SetActive(false);
			SetpControlstep2.SetActive(false);
			SetpControlstep3.SetActive(true);
		}
		if(state == EDITORSTATE.TWINSTRAP){
			mazepackUI.gameObject.SetActive (false);
			ButtonUI.SetActive (false);
			ZoomUI.SetActive (true);
			WallUI.SetActive (false);
			ZoneEditUI.SetActive(false);
			TrapUI.gameObject.SetActive (false);
			ItemUI.gameObject.SetActive (false);
			TwinsUI.SetActive(true);
			MazeGenerator.instance.SetAllwallIngroneRaycast(true);
			SetpControlBack.SetActive(false);
			SetpControlNext.SetActive(false);
			SetpControlstep1.SetActive(false);
			SetpControlstep2.SetActive(false);
			SetpControlstep3.SetActive(true);
		}
	}

	public void GenDone(){
		gotoState(EDITORSTATE.EDITZONE);
		CheckEditZoneRule();
	}

	public void genEditormaze(MazeInfo info){
		MazeGenerator.instance.mazeinfo = info;
		MazeGenerator.instance.genGrid();
		MazeGenerator.instance.initObjectList();
		MazeGenerator.instance.buildmaze();
	}
	
	/// <summary>
	/// Checks the start grid, the exit grid, a path between them and the point budget, in that
	/// order, and returns false at the first failure with its message. The point label is refreshed
	/// only after the path check passes.
	/// </summary>
	public bool CheckEditZoneRule(){
		if(MazeGenerator.instance.startgrid==null){
			Textmsg.text="Enter point is missing !!";
			return false;
		}
		if(MazeGenerator.instance.exitgrid==null){
			Textmsg.text="exit point is missing !!";
			return false;
		}
		List<Path_node> path=PathFinding.FindPath(MazeGenerator.instance.startgrid,MazeGenerator.instance.exitgrid,-1,1);
		for(int i=0;i<MazeGenerator.instance.mazegrids.Length;i++){
			// Every grid is reset to grey before the path check, so an old route's red is cleared
			// even when validation fails.
			MazeGenerator.instance.mazegrids[i].changeNodeColor(new Color(0.5f,0.5f,0.5f,1f));
		}
				
		// A path of at most one node is refused as too close.
		if(path==null || path.Count<=1){
			Textmsg.text="exit is too close or No way out!!";
			return false;
		}else{
			// The route is painted red only while editing the zone.
			if(path!=null && state==EDITORSTATE.EDITZONE){
				for(int i=0;i<path.Count;i++){
					path[i].changeNodeColor(new Color(1f,0f,0f,1f));
				}
			}
			
		}	
		instance.updatepoint();
		

		if(MazeGenerator.instance.currentmazept>MazeGenerator.instance.mazeinfo.maze_point){
			Textmsg.text="you r run out of point";
			return false;
		}
		
		Textmsg.text="Everything Fine!!";
		return true;
	}
	public static void showmessage(string message){
		instance.Textmsg.text = message;
	}
	/// <summary>
	/// Runs in Awake so the lists are filled and SELECTZONE is active before any Start.
	/// TrapUI.GetTrapList appends without clearing, so calling it again would list every id twice.
	/// </summary>
	void Awake(){
		instance = this;
		mormgr.init();
		mazepackUI.GetMazeList ();
		TrapUI.GetTrapList ();
		gotoState (EDITORSTATE.SELECTZONE);
	}

	void Start ()
	{
		
	}
	
	// Update is called once per frame
	void Update ()
	{

	}
}
