/*
 * Cycles a vent between a burning phase and a hold phase with a spark warning, shrinking its
 * particles near the end of each burn. Touching it while it burns and is awake applies the INVERT
 * state effect instead of damage. UpdateObj puts the vent to sleep whenever IsCloseToMainPlayer(4)
 * is false.
 */
using UnityEngine;

public class Trap040 : MazeObstacle {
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
		fireduration = fireduration* Random.Range(0.8f,1.2f);
		
		
	}
	
	
	void OnTriggerStay (Collider c){
		if(cankill)
		if(!sleep)
			if(c.tag=="Player"  && PlayerControl.instance.mainplayer.alive){
			// EQ_EFFECT_27 blocks the effect outright and starts no cooldown.
			if(PlayerControl.instance.mainplayer.hasEqEffect(EQ_EFFECT.EQ_EFFECT_27)){
				return;
			}
			// INVERT is added only when HasEffect, given INVERT and HITCOOLDOWN, returns false.
			if(!PlayerControl.instance.mainplayer.HasEffect(StateEffect.EFFECTTYPE.INVERT,StateEffect.EFFECTTYPE.HITCOOLDOWN)){
				PlayerControl.instance.mainplayer.AddStateEffect(PlayerControl.instance.GetStateEffect(StateEffect.EFFECTTYPE.INVERT));
			}
		}
	}
	public override void UpdateObj(float dt ){
		if(!sleep){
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
				// This warning ramp is scaled by fireduration: with fireduration 3 and t 0.75,
				// ratio is 0.5, giving 25 sparks per second.
				float ratio = (t*2)/fireduration;
				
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
			}
		}else if(fire) {
			t-=dt;
			
			
			
			if(t<fireduration*fireoffratio){
				cankill = false;
				// r falls from 0.5 to 0 over the last quarter of the burn and scales both particle
				// count and size.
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
