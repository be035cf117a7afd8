/*
 * Acts as a one-shot rocket skill. On the first UseSkillCallback it plays its effect, sound and
 * animation, and 3 seconds later it fires a rocket set to 20 damage down onto the boss if one
 * exists, then detaches floor and schedules its own removal.
 */
using UnityEngine;
using System.Collections;


public class Trap048 : MazeObstacle {

	public PLAYERID pid = PLAYERID.CHA001;
	public GameObject goEffectDestroy;
	public Animation effanim;
	public GameObject floor;
	bool active;
	public enum AIState{
		IDLE,
		C,
		PARTOL,
		TRACEING,
		ATTACKING,
		RUNAWAY,
		ALRAM
	}


	
	void UseSkillCallback() {

		// active turns every later call into a no-op.
		if (!active) {


			Player player = PlayerControl.instance.mainplayer.gameObject.GetComponent<Player>();


			if (goEffectDestroy != null) {
				
				goEffectDestroy.particleSystem.Play(true);
				Destroy(goEffectDestroy, 2);


			}
			MajorAudio.Playsfx (gameObject,"SFX/Effect/RocketLauncher");
			anim.Play();
			active = true;
			StartCoroutine(DelayRocket(3));
		}
	}
	
	public IEnumerator DelayRocket ( float delay ){
		yield return new WaitForSeconds( delay );

		if(BossUI.instance.boss != null){
			GameObject rocket = (GameObject)GameObject.Instantiate(Resources.Load("prefabs/AE/Rocket"));
			BossRocket br = rocket.GetComponent<BossRocket>();
			// This sets the rocket's damage explicitly to 20.
			br.damage = 20f;
			br.mobj.SetPositionMotion(BossUI.instance.boss.transform.position +new Vector3(0,5,0),BossUI.instance.boss.transform.position);
			MotionManager.Add(br.mobj);
			br.mobj.StartMotion();
		}
		// Unparents floor so it leaves this object's hierarchy before DelayDelete runs.
		floor.transform.parent = null;
		StartCoroutine(DelayDelete(1));

		
	}
	
	void Start () {
	}
	
	void Update () {
	}
	
}
