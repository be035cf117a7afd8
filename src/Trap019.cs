/*
 * When the main player comes within 0.25 horizontally, it plays its action animation and arms a
 * hit. OnHit sends that hit to the collider unless an equipment effect absorbs it and grants a hit
 * cooldown. The trap resets to idle once the player is more than 3 away.
 */
using UnityEngine;

public class Trap019 : MazeObstacle {
	bool trapactive = false;
	bool canhit = true;
	// Use this for initialization
	void Start () {
		anim.wrapMode = WrapMode.Once;
		anim.Stop ();
	}

	public override void OnHit (Collider c) {
		if (trapactive == canhit) {
			if( PlayerControl.instance.mainplayer.hasEqEffect(EQ_EFFECT.EQ_EFFECT_7)){
				PlayerControl.instance.mainplayer.SetEqEffectColldown(EQ_EFFECT.EQ_EFFECT_7);
				PlayerControl.instance.mainplayer.AddStateEffect(PlayerControl.instance.GetStateEffect(StateEffect.EFFECTTYPE.HITCOOLDOWN));
				return;
			}
			c.SendMessage("OnHit");
			// Clearing canhit blocks further hits from the same activation.
			canhit = false;
		}
	}

	// Update is called once per frame
	public override void UpdateObj (float dt) {
		Vector3 playerpos = PlayerControl.instance.mainplayer.gameObject.transform.position;
		Vector3 trappos = gameObject.transform.position;
		Vector3 offset = trappos - playerpos;
		offset.y = 0;
		if (offset.magnitude < 0.25 && !anim.IsPlaying ("OB019_Action")&& !trapactive) {
			anim.Play ("OB019_Action");
			MajorAudio.Playsfx(gameObject, "SFX/MainGame/OB019");
			trapactive = true;
			canhit =true;
		} else if (!anim.IsPlaying ("OB019_Action")) {
			canhit = false;
		}
		// trapactive stays set after the animation ends, so the trap cannot fire again until the
		// player has moved more than 3 away and it resets.
		if (offset.magnitude > 3f && !anim.IsPlaying ("OB019_Action")) {
			anim.Play ("OB019_Idle");
			trapactive = false;
		}

	}
}
