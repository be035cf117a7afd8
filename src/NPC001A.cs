using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using EFFECTTYPE = StateEffect.EFFECTTYPE;

/// <summary>
/// Monster variant that updates stun and death timers, sees only within 60 degrees of its facing,
/// turns smoothly before moving, and plays hit effects.
/// </summary>
public class NPC001A : NPC
{
	public Vector3 tgrpos;
	public DeadZone dz;

	[SerializeField]
	protected GameObject goEffectHit;

	public float signtangle = 60;
	public float speed = 1f;
	public float Attackspeed = 2f;
	public float signlength = 4.5f;

	float velocity;
	float smoothTime = 0.3f;

	public override void UpdateObj (float dt){
		if(updateCommonAction(dt)){
			return;
		}
		
		if (state == AIState.IDLEWAIT) {
			if(!anim.IsPlaying(namepuffix + "Idle3")){
				state = AIState.IDLE;
			}
		} else if (state == AIState.IDLE) {
			
			List<Path_node> res = isFindEnemy(signlength);

			// The 60 degree check uses AngleOfMe; the signtangle field is not read here.
			if ( res != null && AngleOfMe() < 60 && res.Count >= 1 && res.Count <= 3) {
					
					if(res.Count == 1)
						tgrpos = PlayerControl.instance.mainplayer.transform.position;
					else
						tgrpos = res[1].gameObject.transform.position;
					
					tgrpos.y = gameObject.transform.position.y;

					gotostage(AIState.TRACEING);
					anim.Play(namepuffix + "Run");
			}
			else{
				{
					
					MazeGrid mg = GetCurrentGrid();
					
					Player player = PlayerControl.instance.mainplayer.GetComponent<Player>();
					MazeGrid playergrid = player.GetCurrentGrid();
					
					if(mg == null || playergrid == null)
						return;
					
					int index = RandomAExsitPath(mg);
					
					mg = mg.GetNeighbourGrid((WALLDIRECTION)index);
					
					if(mg == null){
						// With no neighbour, up to five random teleports are tried before it falls
						// back to wandering inside the current cell; the count is never reset
						// here.
						if(randomjumpcount < 5)
						{
							randomjumpcount++;
							RandomPosition();
							return;
						}
						mg = GetCurrentGrid();
						tgrpos = mg.gameObject.transform.position;
						tgrpos.y = gameObject.transform.position.y;
						
						float offset = MazeGenerator.grid_size * 0.3f;
						
						tgrpos += new Vector3(UnityEngine.Random.Range(-offset, offset), 0, UnityEngine.Random.Range(-offset, offset));
					}
					else{
						tgrpos = mg.gameObject.transform.position;
						tgrpos.y = gameObject.transform.position.y;
					}
					
					lastdir = index;
					gotostage(AIState.PARTOL);
					anim.Play(namepuffix + "Walk");		
					
				}
			}	
		}
		else if (state == AIState.PARTOL||state == AIState.TRACEING) {
			Vector3 currentpos = gameObject.transform.position;
			Vector3 dist = tgrpos - currentpos;
			float d = dist.magnitude;
			float mags = speed * dt;
			
			
			
			if( state == AIState.TRACEING){
				if(PlayerControl.instance.mainplayer.HasEffect(new EFFECTTYPE[]{EFFECTTYPE.HIDDEN})){
					state = AIState.IDLE;
					return;
				}
				
				Vector3 p = PlayerControl.instance.mainplayer.transform.position - gameObject.transform.position;
				
				if(p.magnitude < 0.75f){
					MajorAudio.Playsfx(gameObject, "SFX/MainGame/NPC001attack");
					anim.Play(namepuffix + "Attack");
					gotostage(AIState.ATTACKING);
					dz.setactive(.5f);
					
					StartCoroutine(PlayHitEffect());
					
				}
				
				mags = Attackspeed * dt;
			}
			else if (state == AIState.PARTOL) {
				
				List<Path_node> stage = isFindEnemy(signlength);
				if (stage != null && AngleOfMe() < 60 && stage.Count >= 1 && stage.Count <= 3) {
					
					if(stage.Count == 1)
						tgrpos = PlayerControl.instance.mainplayer.transform.position;
					else
						tgrpos = stage[1].gameObject.transform.position;
					
					tgrpos.y = gameObject.transform.position.y;
					
					gotostage(AIState.TRACEING);
					anim.Play(namepuffix + "Run");		
				}
			}
			
			if(d >= mags)
			{
				float dx = dist.x;
				float dy = -dist.z;
				
				float rad = Mathf.Atan2(dy, dx);
				float angle = rad * Mathf.Rad2Deg + 90;

				// While the heading is more than 10 degrees off, the NPC only turns this tick and
				// does not move.
				if(Mathf.Abs(Mathf.DeltaAngle(this.angle, angle)) > 10)
				{
					this.angle = Mathf.SmoothDampAngle(this.angle, angle, ref velocity, smoothTime);
					gameObject.transform.rotation = Quaternion.Euler(new Vector3(0, this.angle, 0));
					return;
				}
				this.angle = angle;
				this.gameObject.transform.rotation = Quaternion.Euler(new Vector3(0, this.angle, 0));

				gameObject.transform.position = new Vector3((gameObject.transform.position.x*(d - mags) + tgrpos.x*mags)/d, 
				                                            gameObject.transform.position.y,
				                                            (gameObject.transform.position.z*(d - mags) + tgrpos.z*mags)/d);
				
			} else{
				if( state == AIState.TRACEING){
					anim.Play(namepuffix + "Idle3");
					gotostage(AIState.IDLEWAIT);
					Vector3 pt2 = PlayerControl.instance.mainplayer.transform.position;
					
					dist = pt2 - currentpos;
					float dx = dist.x;
					float dy = -dist.z;
					
					float rad = Mathf.Atan2(dy, dx);
					this.angle = rad * Mathf.Rad2Deg + 90;
					gameObject.transform.rotation = Quaternion.Euler(new Vector3(0, this.angle, 0));
				}
				else if(state == AIState.PARTOL){
					gameObject.transform.position = tgrpos;
					gotostage(AIState.IDLE);
					
				}
			}

			// Keeps the icon level each move tick whatever the body's rotation.
			icon.transform.eulerAngles = new Vector3(90f,0f,0f);
		} else if (state == AIState.ATTACKING) {
			if(!anim.IsPlaying(namepuffix + "Attack")){
				int index = UnityEngine.Random.Range(0, 100); 
				if(index > 50){
					anim.Play(namepuffix + "Idle3");
					gotostage(AIState.IDLEWAIT);
					Vector3 pt2 = PlayerControl.instance.mainplayer.transform.position;
					
					Vector3 dist = pt2 - gameObject.transform.position;
					float dx = dist.x;
					float dy = -dist.z;
					
					float rad = Mathf.Atan2(dy, dx);
					angle = rad * Mathf.Rad2Deg + 90;
					gameObject.transform.rotation = Quaternion.Euler(new Vector3(0, angle, 0));
				}
				else
					gotostage(AIState.IDLE);
			}
			dz.UpdateObj(dt);
		}
	}

	/// <summary>
	/// Two hit effects start 0.41 s and 1.31 s after the attack and are destroyed 2 s after the
	/// second.
	/// </summary>
	IEnumerator PlayHitEffect(){
		GameObject[] part = new GameObject[2];
		part[0] = (GameObject)GameObject.Instantiate(goEffectHit, goEffectHit.transform.position, Quaternion.identity);
		part[1] = (GameObject)GameObject.Instantiate(goEffectHit, goEffectHit.transform.position, Quaternion.identity);
		
		yield return new WaitForSeconds(.41f);
		
		part[0].particleSystem.Play();
		
		yield return new WaitForSeconds(.9f);
		
		part[1].particleSystem.Play();
		
		yield return new WaitForSeconds(2f);
		
		for(int i = 0; i< part.Length; ++i)
			Destroy(part[i]);
	}
}
