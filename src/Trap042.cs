/*
 * Springs when the player enters its trigger, then rearms resettime seconds after its action clip
 * finishes.
 */
using UnityEngine;

public class Trap042 : MazeObstacle {
	bool trapactive;
	float t;
	public float resettime = 2f;

	void Start () {
		anim.wrapMode = WrapMode.Once;
		anim.Stop ();
	}
	/// <summary>
	/// With EQ_EFFECT_7 equipped the hit is absorbed, which puts the item on cooldown and grants
	/// HITCOOLDOWN; otherwise the collider receives OnHit.
	/// </summary>
	public override void OnHit(Collider c){

			if(PlayerControl.instance.mainplayer.hasEqEffect(EQ_EFFECT.EQ_EFFECT_7)){

				PlayerControl.instance.mainplayer.SetEqEffectColldown(EQ_EFFECT.EQ_EFFECT_7);
				PlayerControl.instance.mainplayer.AddStateEffect (PlayerControl.instance.GetStateEffect (StateEffect.EFFECTTYPE.HITCOOLDOWN));
				return;
			}

			c.SendMessage("OnHit");
			

		}

	void OnTriggerEnter (Collider c){
		// trapactive blocks retriggering until the reset completes.
		if (c.tag == "Player" && !trapactive) {
			anim.Play ("OB042_Action");
			MajorAudio.Playsfx(gameObject,"SFX/MainGame/OB042");
			trapactive = true;
			t = resettime;
		
		}
	}
	public override void UpdateObj(float dt){
		Vector3 playerpos = PlayerControl.instance.mainplayer.gameObject.transform.position;
		Vector3 trappos = gameObject.transform.position;
		Vector3 offset = trappos - playerpos;
		offset.y = 0; 
		if(trapactive&&!anim.IsPlaying ("OB042_Action")){
			// The reset delay counts down only after the clip stops playing.
			t-=dt;
			if(t<=0){
				anim.Play("OB042_Idle");
				trapactive= false;
			}
		}

	}
}
