/*
 * Only the first skill callback counts. It disables the collider, removes the grid wall on the
 * trap's side, plays the break animation and sound, reports a mission target, removes the skill
 * pop-up and hides the skill button.
 */
using UnityEngine;

public class Trap023 : MazeObstacle {
	public BoxCollider bcollider;

	public PLAYERID pid = PLAYERID.CHA001;

	bool alive = true;

	void UseSkillCallback() {
		if (alive) {
			bcollider.enabled = false;
			trapgrid.RemoveWall (direction);
			anim.Play ("OB005_Boken");
			alive = false;
			MajorAudio.Playsfx(gameObject, "SFX/MainGame/HitWall");
			MissionControl.instance.SendMissionTargetAdd(MISSION_TARGET.ACTIVETRAP, MT_SUBTARGET.MTS_TRAP023, MT_SUBTARGET.MTS_NONE);
			CharSkillPopUpControl skillpopup = gameObject.GetComponent<CharSkillPopUpControl> ();
			if (skillpopup != null) {
				Destroy(skillpopup);		
			}
			PlayerControl.instance.playerSkillbn.gameObject.SetActive (false);
		}
	}
	void Start() {
	}

	void Update() {
		
	}
}
