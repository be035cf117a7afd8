using UnityEngine;

/// <summary>
/// Fire jet that alternates between a burning phase and a hold phase. While the main player is more
/// than 4 away it sleeps with all three particle systems stopped.
/// </summary>
public class Trap017 :  MazeObstacle {

	public bool sleep = false;

	public ParticleSystem pfire;
	public ParticleSystem psmoke;
	public ParticleSystem pspark;

	public float fireduration = 3f; // length switch form fire to hold
	public float holdduration = 3f;
	public float wraningduration = 1.5f; // wraning of spark time

	public float fireoffratio = 0.25f; //settting when start to cut fire

	public bool cankill = true;
	public bool fire = true;

	private float t;
	public int pnumber = 100;
	private float orgpsize_f;
	private float orgpsize_s;

	// Use this for initialization
	void Start () {
		orgpsize_f = pfire.startSize;
		orgpsize_s = psmoke.startSize;

		// Burn length varies by ±20% per instance, so 3 becomes anywhere from 2.4 to 3.6. This
		// keeps neighbouring jets out of step.
		fireduration = fireduration * Random.Range (0.8f, 1.2f);

		// Each jet starts mid-burn with a random 1–3 s left, also to stagger jets.
		t = Random.Range (1f, 3f);
	}

	/// <summary>
	/// This damages on every physics step of overlap, so cankill is the only gate on repeated hits.
	/// </summary>
	void OnTriggerStay(Collider c) {
		if (cankill && !sleep) {
			if (c.tag == "Player") {
				if (PlayerControl.instance.mainplayer.alive) {
					PlayerControl.instance.mainplayer.OnHit(1);
				}
			}
		}
	}
	
	// Update is called once per frame
	public override void UpdateObj (float dt) {
		// Sleeping or waking uses up that frame; the phase timer does not advance on it.
		if (!sleep && !IsCloseToMainPlayer(4)) {
			sleep = true;
			pfire.Stop();
			psmoke.Stop();
			pspark.Stop();
		} else if (sleep && IsCloseToMainPlayer (4)) {
			pfire.Play ();
			psmoke.Play ();
			pspark.Play ();
			sleep = false;

		} else if (!fire) {
			t -= dt;
			// Spark warning ramps up over the last wraningduration seconds of hold. With
			// wraningduration 1.5 and t 1.5, r is 1 and the rate is 0; it rises toward 50 as t reaches
			// 0.
			if (t < wraningduration) {
				float r = t / wraningduration;
				pspark.emissionRate = (int) (50*(1 - r));
			}

			if (t <= 0) {

				cankill = true;
	
				fire = true;
				t = fireduration;
				pnumber = 100;
				
				pfire.maxParticles = pnumber;
				psmoke.maxParticles = pnumber;
				pfire.startSize = orgpsize_f;
				psmoke.startSize = orgpsize_s;
				MajorAudio.Playsfx(gameObject, "SFX/MainGame/OB017_FireBurst");
			}

		} else if (fire){
			
			t -= dt;
			// Fade starts when fireoffratio of the burn is left (3 × 0.25 = 0.75 s), and damage
			// stops from then on. r falls from 0.5 to 0, shrinking the count from 25 toward 0 and
			// the size from half toward nothing.
			if (t < fireduration * fireoffratio) {
				cankill = false;

				float r = t*2 / fireduration;
				pnumber = (int) (50*r);
				pfire.startSize = orgpsize_f*r;
				psmoke.startSize = orgpsize_s*r;

				pfire.maxParticles = pnumber;
				psmoke.maxParticles = pnumber;

			} 


			if (t <= 0) {
				fire = false;
				t = holdduration;
				// A single particle stays alive through the hold phase.
				pnumber = 1;

				pfire.maxParticles = pnumber;
				psmoke.maxParticles = pnumber;

				pspark.emissionRate = 5;
			}
		} 
	}
}
