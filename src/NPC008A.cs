/*
 * Runs a bomb enemy: a hit starts a fuse, and the explosion hides the body and hits the player if
 * they are horizontally within deadrange; after reborntime the body reappears. The timer t serves
 * first the fuse and then the respawn. OnHit ignores hits while dead or already counting, so the
 * two uses never overlap.
 */
using UnityEngine;

public class NPC008A : NPC {


	public GameObject bomb;
	public GameObject flashing;
	public GameObject npc;

	bool countdown;
	bool Alive = true;

	public float countdowntime = 3f;
	public float reborntime = 3f;
	public float deadrange = 3f;
	float t;

	public override void OnHit (Collider c)
	{
		if(!Alive)
		{
			return;
		}

		if (PlayerControl.instance.mainplayer.HasEffect (StateEffect.EFFECTTYPE.HIDDEN))
						return;

		if (countdown)
		{
			return;
		}
	
		flashing.particleSystem.Play ();
		countdown = true;
		t = countdowntime;
		gotostage (AIState.TRACEING);

	}

	public override void UpdateObj (float dt)
	{
		if (countdown) {
			t-=dt;
			if (t<=0) {
					flashing.particleSystem.Stop();
					bomb.particleSystem.Play();
					countdown=false;
					npc.SetActive(false);
					Alive=false;
					// On the explosion frame the !Alive block below also subtracts dt, so with
					// both times at 3 the body returns about 6 seconds after the hit.
					t = reborntime;
					MajorAudio.Playsfx(gameObject, "SFX/MainGame/explosion");
					//check catch enemy
					Vector3 playerpos = PlayerControl.instance.mainplayer.gameObject.transform.position;
					Vector3 mypos = gameObject.transform.position;
					Vector3 dir = playerpos - mypos;
					dir.y = 0;
					float length = dir.magnitude;
					gotostage (AIState.IDLE);
					if(length < deadrange)
					{
						PlayerControl.instance.mainplayer.gameObject.SendMessage("OnHit");
					}
			}
				

		}
		if(!Alive)
		{
			t-=dt;
			if(t<=0)
			{
				npc.SetActive(true);	
				Alive = true;
			}
		}


	}
}
