/*
 * Only the first skill callback counts. It reports a mission target, disables the collider,
 * removes the grid wall on the trap's side, plays the break animation and sound, hides the skill
 * button and removes the skill pop-up.
 */
using UnityEngine;

public class Trap025 : MazeObstacle {
	public BoxCollider bcollider;
	public PLAYERID pid = PLAYERID.CHA001;

	bool alive = true;

	void UseSkillCallback() {
		if (alive) {
			MissionControl.instance.SendMissionTargetAdd(MISSION_TARGET.ACTIVETRAP, MT_SUBTARGET.MTS_TRAP025, MT_SUBTARGET.MTS_NONE);
			bcollider.enabled = false;
			trapgrid.RemoveWall (direction);
			anim.Play ("OB005_Boken");
			alive = false;
			MajorAudio.Playsfx(gameObject, "SFX/MainGame/HitWall");
			PlayerControl.instance.playerSkillbn.gameObject.SetActive (false);
			CharSkillPopUpControl skillpopup = gameObject.GetComponent<CharSkillPopUpControl> ();
			if (skillpopup != null) {
				Destroy(skillpopup);		
			}
		}
	}
	void Start() {
	}

	void Update() {

	}
}
