/*
 * Runs a fire vent that alternates between a burning phase, which damages the player on contact,
 * and a hold phase that ends with a spark warning before it reignites. UpdateObj counts t down
 * through both phases and freezes everything while the player is not within range 4. OnTriggerStay
 * deals damage only while cankill is set and the vent is awake.
 */
using UnityEngine;

public class Trap039:MazeObstacle {
	public ParticleSystem pfire;
	public ParticleSystem psmoke;
	public ParticleSystem pspark;

	public bool sleep;
	public float fireduration = 3f;
	public float holdduration =3f;
	public float wraningduration = 1.5f;
	public float fireoffratio = 0.25f;
	public bool cankill =true;
	public 	bool fire = true;

	public int pnumber=100;
	float t;
	float orgpsize_f;
	float orgpsize_s;
	
	void Start () {
		orgpsize_f = pfire.startSize;
		orgpsize_s = psmoke.startSize;
		// Each vent burns for 80–120% of the set length, and its first burn lasts a random 1–3
		// seconds.
		fireduration = fireduration* Random.Range(0.8f,1.2f);
		t = Random.Range(1f,3f);
	}
	
	
	void OnTriggerStay (Collider c){
		if(cankill)
		if(!sleep)
		if(c.tag=="Player" && PlayerControl.instance.mainplayer.alive ){

				// EQ_EFFECT_9 absorbs the hit: it goes on cooldown and grants HITCOOLDOWN in place
				// of OnHit(2).
				if(PlayerControl.instance.mainplayer.hasEqEffect(EQ_EFFECT.EQ_EFFECT_9)){
					PlayerControl.instance.mainplayer.SetEqEffectColldown(EQ_EFFECT.EQ_EFFECT_9);
					PlayerControl.instance.mainplayer.AddStateEffect (PlayerControl.instance.GetStateEffect (StateEffect.EFFECTTYPE.HITCOOLDOWN));
					return;
				}

			PlayerControl.instance.mainplayer.OnHit(2);


		}
	}
	public override void UpdateObj(float dt ){
		if(!sleep){
			// Falling asleep or waking uses up the whole frame, and the timers stay frozen while
			// the vent sleeps.
			if(!IsCloseToMainPlayer(4)){
				sleep = true;
				pfire.Stop();
				psmoke.Stop();
				pspark.Stop();
				return;
			}
		}else{
			if(IsCloseToMainPlayer(4)){
				pfire.Play();
				psmoke.Play();
				pspark.Play();
				sleep = false;
				return;
			}
			
		}
		
		
		if (!fire) {
			t-=dt;
			if(t<wraningduration){
				float ratio = t/wraningduration;
				
				// Spark emission climbs from 0 to 50 across the warning window; at t 0.75 of a
				// 1.5-second window it is 25.
				pspark.emissionRate = (int)(50*(1-ratio));
				
			}
			if(t<=0){
				cankill = true;
				fire = true;
				t = fireduration;
				pnumber = 100;
				pfire.maxParticles = pnumber;
				psmoke.maxParticles = pnumber;
				pfire.startSize = orgpsize_f;
				psmoke.startSize = orgpsize_s;
				MajorAudio.Playsfx(gameObject,"SFX/MainGame/OB039_Snow_Sound");
			}
		}else if(fire) {
			t-=dt;
			
	
			
			if(t<fireduration*fireoffratio){
				cankill = false;
				// During the last quarter of the burn the flame stops hurting and shrinks: with
				// fireduration 3 and t 0.75, r is 0.5, giving 25 particles at half size.
				float r = (t*2)/fireduration;
				pnumber = (int)(50*r);
				pfire.startSize = orgpsize_f*r;
				psmoke.startSize = orgpsize_s*r;
				pfire.maxParticles = pnumber;
				psmoke.maxParticles = pnumber;
				
			}
			
			if(t<=0){
				fire = false;
				t = holdduration;
				pnumber =1;
				
				pfire.maxParticles = pnumber;
				psmoke.maxParticles = pnumber;
				pspark.emissionRate = 5;
			}
		}
	}
}
