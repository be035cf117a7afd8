/*
 * Retextures its floor and cliff materials per zone. Each update, once the main player stands over
 * it horizontally, it plays the Idle animation with a break sound.
 */
using UnityEngine;

public class Trap018d : MazeObstacle {

	bool trapactive = false;
	public Material[] objmaterial;
	public override void ChangeZone(MAZEZONE mz_){
		int number = (int)mz_;
		number = number + 1;
		objmaterial[1].SetTexture("_MainTex", Resources.Load<Texture>("prefabs/wall/zone"+number+"/floor_zone"+number));
		objmaterial[0].SetTexture("_MainTex", Resources.Load<Texture>("prefabs/wall/zone"+number+"/cliff_zone"+number));
		
	}
	// Use this for initialization
	void Start () {
		
	}
	public override void UpdateObj (float dt) {
		Vector3 playerpos = PlayerControl.instance.mainplayer.gameObject.transform.position;
		Vector3 trappos = gameObject.transform.position;
		Vector3 offset = trappos - playerpos;
		// Height is dropped so only horizontal distance counts against the 0.25 threshold.
		offset.y = 0;
		// The IsPlaying check stops the animation and sound from restarting every frame while Idle
		// runs.
		if (offset.magnitude < 0.25 && !anim.IsPlaying ("Idle")) {
			anim.Play ("Idle");
			MajorAudio.Playsfx(gameObject, "SFX/MainGame/Breakfloor");
		}
	}
	
}
