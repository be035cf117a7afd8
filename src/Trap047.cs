/*
 * Acts as a one-shot skill object. UseSkillCallback plays its effect, sound and animation. Three
 * seconds later, DelayRocket fires a rocket down onto the boss if one exists, then schedules this
 * object's removal one second after that.
 */
using UnityEngine;
using System.Collections;


public class Trap047 : MazeObstacle {

	public GameObject goEffectDestroy;
	public Animation effanim;
	public PLAYERID pid = PLAYERID.CHA001;
	bool live = true;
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

		// live turns every repeat call into a no-op.
		if (!live) {
			return;
		}

		Player player = PlayerControl.instance.mainplayer.gameObject.GetComponent<Player>();

		if (goEffectDestroy != null) {
			goEffectDestroy.particleSystem.Play(true);
			// The effect object is destroyed 2 seconds after it starts.
			Destroy(goEffectDestroy, 2);
		}
		MajorAudio.Playsfx (gameObject,"SFX/Effect/RocketLauncher");
		anim.Play();
		live = false;
		StartCoroutine(DelayRocket(3));
	}

	public IEnumerator DelayRocket ( float delay ){
		yield return new WaitForSeconds( delay );

		if(BossUI.instance.boss != null){
			GameObject rocket = (GameObject)GameObject.Instantiate(Resources.Load("prefabs/AE/Rocket"));
			BossRocket br = rocket.GetComponent<BossRocket>();
			// The rocket's path runs from 5 units above the boss down to the boss's position.
			br.mobj.SetPositionMotion(BossUI.instance.boss.transform.position +new Vector3(0,5,0),BossUI.instance.boss.transform.position);
			MotionManager.Add(br.mobj);
			br.mobj.StartMotion();
		}
		StartCoroutine(DelayDelete(1));
	}

	void Start () {
	}

	void Update () {
	}

}
