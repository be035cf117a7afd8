/*
 * GetTwinsObj creates another OB030 instance to serve as a twin. When the trap is active and the
 * main player matches pid, the skill callback sends the player to twinstrap's position at their
 * own height. The trap then stays inactive for 2 seconds of UpdateObj time. PlayEffect shrinks the
 * player, moves them and grows them back over about 0.4 seconds.
 */
using UnityEngine;
using System.Collections;

public class Trap030 : MazeObstacle {
	public PLAYERID pid = PLAYERID.CHA001;
	bool actived = false;
	private float t;

	[SerializeField] private GameObject goPartical;

	public override MazeObstacle GetTwinsObj() {
		GameObject twin = (GameObject)Instantiate(Resources.Load("prefabs/trap/OB030"));
		return twin.GetComponent<MazeObstacle> ();
	}

	void UseSkillCallback() {
		if (actived && PlayerControl.instance.mainplayer.playerid == pid) {
		
			if (!PlayerControl.instance.mainplayer.HasEffect (StateEffect.EFFECTTYPE.SMALLHITCOOLDOWN)) {
				PlayerControl.instance.mainplayer.AddStateEffect (PlayerControl.instance.GetStateEffect (StateEffect.EFFECTTYPE.SMALLHITCOOLDOWN));				
			}
			GameData.SetEventState (POPUPEVENT.EVENT_USESKILL, 1);		
			MissionControl.instance.SendMissionTargetAdd(MISSION_TARGET.ACTIVETRAP, MT_SUBTARGET.MTS_TRAP030, MT_SUBTARGET.MTS_PLAYER001);
			MajorAudio.Playsfx(gameObject, "SFX/MainGame/Teleport_trap");
			Off ();
			GameObject player =PlayerControl.instance.mainplayer.gameObject;
			Vector3 teleport = twinstrap.transform.position;
			teleport.y = player.transform.position.y;
			// t serves as the cooldown counted down in UpdateObj, and divided by 5 it gives the
			// 0.4-second effect time.
			t = 2;
			actived = false;
			StartCoroutine(PlayEffect(player.transform, teleport, t / 5));
				
		}
	}
	
	public void On() {
		actived = true;
	}
	
	public void Off() {
		actived = false;
	}
	
	void Start() {
	}
	
	public override void UpdateObj(float dt) {
		if (!actived) {
			t -= dt;
			if (t < 0) {
				actived = true;
			}
		}
	}
	
	private IEnumerator PlayEffect(Transform tran, Vector3 toPosition, float totalTime) {
		tran.rigidbody.isKinematic = true;
		// Each half takes parts steps of 0.025 seconds: 0.4 / 2 / 0.025 gives 8 steps to shrink
		// and 8 to grow.
		int parts = Mathf.RoundToInt(totalTime / 2 / 0.025f);
		if (goPartical != null) {
			goPartical.particleSystem.Play ();
		}
		Vector3 scaleOrig = tran.localScale;
		Vector3 scaleCurr = scaleOrig;
		Vector3 scaleInterval = scaleOrig / parts;
		
		Vector3 fromPosition = tran.position;
		
		// With j = -1, the player shrinks at the start position; with j = 1, they grow at the
		// twin. While kinematic, the rigidbody is not moved by physics.
		for (int j = -1; j <= 1; j += 2) {
			for (int i = 0; i < parts; i++) {
				tran.position = fromPosition;
				
				scaleCurr += scaleInterval * j;
				tran.localScale = scaleCurr;
				yield return new WaitForSeconds(0.025f);
			}
			
			fromPosition = toPosition;
		}
		
		tran.position = toPosition;
		tran.localScale = scaleOrig;
		tran.rigidbody.isKinematic = false;
	}
}
