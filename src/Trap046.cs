/*
 * Runs a cage door that holds a still-locked character and opens with a matching key, with
 * dialogue from the caged character. Start spawns a static copy of that character, and GetTwinsObj
 * creates the paired key object linked to this door. lv indexes the dialogue: UpdateObj shows the
 * first line, popUpbubble shows each line and advances lv, and StartLvEvent continues from lv.
 * Opening the door removes the wall on its side and unlocks the character.
 */
using UnityEngine;

public class Trap046:MazeObstacle {
	public PLAYERID pid;
	public bool opened;
	[SerializeField] private GameObject goEffectDoor;

public GameObject keyobj;
	public int keyid = 1;
	Player trapplayer;
	public int lv = 0;
	EventPopUp epop;
	string iconname;


	public override MazeObstacle GetTwinsObj(){
		GameObject key= (GameObject)GameObject.Instantiate (keyobj);
		MazeObstacle twin = key.GetComponent<MazeObstacle>();
		twinstrap = twin;
		twin.twinstrap = this;
		return twin;
	}
	public override void OnTwinsActive ()
	{

	}
	void Start () {

		// Characters that are already unlocked get no caged copy, and trapplayer stays null.
		if (GameData.Islocked (pid) == false) {
			return;
				}
				

		if (pid == PLAYERID.CHA003) {
			GameObject caged = (GameObject)GameObject.Instantiate (Resources.Load("prefabs/Player/Player3"));
			caged.transform.position = gameObject.transform.position;
			trapplayer =  caged.GetComponent<Player>();
			// Removing the rigidbody and disabling the collider leaves the copy as a figure that
			// physics and triggers ignore.
			Destroy (trapplayer.gameObject.rigidbody);
			trapplayer.gameObject.collider.enabled = false;
				}

		if (pid == PLAYERID.CHA004) {
			GameObject caged = (GameObject)GameObject.Instantiate (Resources.Load("prefabs/Player/Player4"));
			caged.transform.position = gameObject.transform.position;
			trapplayer =  caged.GetComponent<Player>();
			Destroy (trapplayer.gameObject.rigidbody);
			trapplayer.gameObject.collider.enabled = false;
		}

		if (pid == PLAYERID.CHA005) {
			GameObject caged = (GameObject)GameObject.Instantiate (Resources.Load("prefabs/Player/Player5"));
			caged.transform.position = gameObject.transform.position;
			trapplayer =  caged.GetComponent<Player>();
			Destroy (trapplayer.gameObject.rigidbody);
			trapplayer.gameObject.collider.enabled = false;
				}


	}
	void OnTriggerEnter (Collider c){
	

		bool haskey = false;

		// Only key ids 1 to 4 are checked; any other keyid leaves haskey false, so the door never
		// opens.
		if (keyid == 1) {
			haskey = PlayerControl.instance.key001 > 0;
				}
		if (keyid == 2) {
			haskey = PlayerControl.instance.key002 > 0;
				}
		if (keyid == 3) {
			haskey = PlayerControl.instance.key003 > 0;
				}
		if (keyid == 4) {
			haskey = PlayerControl.instance.key004 > 0;
				}
		// At lv 1 without a key, the player's entry shows the next dialogue line instead of opening.
		if (!haskey && lv==1 && c.tag=="Player") {
			// This moves lv to 2, so later keyless entries do nothing.
			popUpbubble();
			return;
		}
		// opened ensures a key is spent at most once, and colliders other than the player never
		// spend one.
		if (haskey && !opened ) {
			if(c.tag=="Player"){
			Player p = c.gameObject.GetComponent<Player>();
	
				if (keyid == 1) {
						PlayerControl.instance.key001--;
						}
				if (keyid == 2) {
					PlayerControl.instance.key002--;
						}
				if (keyid == 3) {
					PlayerControl.instance.key003--;
						}
				if (keyid == 4) {
					PlayerControl.instance.key004--;
						}
		
			anim.Play ();
			opened = true;
			// Opens the maze passage in this door's direction.
			trapgrid.RemoveWall(direction);
		
			// The bubble and the unlock happen only when the door opens on a character that is
			// still locked.
			if (GameData.Islocked (pid)) {

				popUpbubble();
				GameData.SetCharUnlock (pid, true);
				Achievement.CheckAchievenemt ();
					}


				}

		}
	}

	void popUpbubble(){
		string linktxt = LangueControl.GetCaveContent (pid, lv);
				// A null line shows nothing and leaves lv unchanged; when called from UpdateObj at
				// lv 0, this retries every frame.
				if (linktxt != null) {
					lv++;
					GameObject bubbleprefab = (GameObject)Resources.Load ("prefabs/event/bubble_player");
					GameObject bubble = NGUITools.AddChild (EventControl.instance.root, bubbleprefab);
					bubble.transform.localScale = new Vector3(0.75f,0.75f,0f);
					epop = bubble.GetComponentInChildren<EventPopUp>();
					epop.tutorialtext.text = linktxt; 
					epop.callbackobj = gameObject;
					epop.autodes = false;
					epop.headiconL.gameObject.SetActive(false);
					epop.headiconR.gameObject.SetActive(true);
				
					

				if(pid== PLAYERID.CHA003){
					epop.headiconR.spriteName = iconname ="btn_char003";
				}
				if(pid== PLAYERID.CHA004){
					epop.headiconR.spriteName = iconname ="btn_char004";
				}

				if(pid== PLAYERID.CHA005){
					epop.headiconR.spriteName = iconname ="btn_char005";
				}
				// The maze stays paused until StartLvEvent closes the bubble.
				MazeGenerator.instance.Pause (true);
				} 
			}
	public override void UpdateObj (float dt)
	{
		if (lv == 0 && GameData.Islocked(pid)) {
			popUpbubble();
				}

	}
	void StartLvEvent(){
		if (pid == PLAYERID.CHA004) {
			// Chooses which head icon shows for the coming line: CHA004 uses the left icon at lv 3
			// and 4, and the other characters use it at lv 3 and 5.
			if(lv==3||lv==4){
				epop.headiconL.gameObject.SetActive(true);
				epop.headiconR.gameObject.SetActive(false);
			}else{
				epop.headiconL.gameObject.SetActive(false);
				epop.headiconR.gameObject.SetActive(true);
			}
		} else if(lv==3||lv==5){
				epop.headiconL.gameObject.SetActive(true);
				epop.headiconR.gameObject.SetActive(false);
			}else{
				epop.headiconL.gameObject.SetActive(false);
				epop.headiconR.gameObject.SetActive(true);
				}

			// At lv 1 or 2 with the door still shut, the bubble closes and the maze resumes, so
			// the remaining lines wait until the door opens.
			if(lv == 1 || lv == 2){
				if(!opened){
					MazeGenerator.instance.Pause (false);
					GameObject.DestroyObject (epop.gameObject);
					return;
				}

				}

			string linktxt = LangueControl.GetCaveContent (pid, lv);
			if (linktxt != null) {
			
			lv++;
						epop.tutorialtext.text = linktxt;
						epop.callbackobj = gameObject;
					} else {
						MazeGenerator.instance.Pause (false);
						// After the last line, GoHome is called on the caged copy.
						trapplayer.GoHome();
						GameObject.DestroyObject (epop.gameObject);
					}
	}

}
