/*
 * Drives a maze NPC that sees the player only along its row or column and within 60 degrees of its
 * heading. It then chases and attacks with a sound and a delayed two-part hit effect; otherwise it
 * wanders between neighbouring cells. Each frame first defers to updateCommonAction, so death,
 * trap and stun override everything below. While the heading is more than 10 degrees off, a frame
 * only rotates and does not move. Reaching the target ends a patrol in IDLE or a chase in IDLEWAIT
 * facing the player, and a finished attack picks one of those two at random.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using EFFECTTYPE = StateEffect.EFFECTTYPE;

public class NPC001A : NPC
{
	public Vector3 tgrpos;
	public DeadZone dz;

	/// <summary>
	/// Template whose position the spawned hit-effect copies take; the template itself is never
	/// played.
	/// </summary>
	[SerializeField]
	protected GameObject goEffectHit;

	public float signtangle = 60;
	public float speed = 1f;
	public float Attackspeed = 2f;
	public float signlength = 4.5f;

	/// <summary>
	/// SmoothDampAngle's running angular speed, carried between frames; smoothTime sets roughly how
	/// long closing the gap takes.
	/// </summary>
	float velocity;
	float smoothTime = 0.3f;

	public override void UpdateObj (float dt){
		if(updateCommonAction(dt)){
			return;
		}
		
		if (state == AIState.IDLEWAIT) {
			// Waits for Idle3 to finish; the direct assignment skips gotostage's mission messages.
			if(!anim.IsPlaying(namepuffix + "Idle3")){
				state = AIState.IDLE;
			}
		} else if (state == AIState.IDLE) {
			
			List<Path_node> path = isFindEnemy(signlength);

			// Vision also needs the player within 60 degrees of this.angle. Any failed condition,
			// including a path longer than three nodes, falls through to wandering.
			if ( path != null && AngleOfMe() < 60 && path.Count >= 1 && path.Count <= 3) {
					
					if(path.Count == 1)
						tgrpos = PlayerControl.instance.mainplayer.transform.position;
					else
						tgrpos = path[1].gameObject.transform.position;
					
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
					
					int dir = RandomAExsitPath(mg);
					
					mg = mg.GetNeighbourGrid((WALLDIRECTION)dir);
					
					if(mg == null){
						// Without an open neighbour, the first five times the NPC teleports to a
						// random floor cell and ends the frame; after that it jitters within its
						// current cell.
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
					
					lastdir = dir;
					gotostage(AIState.PARTOL);
					anim.Play(namepuffix + "Walk");		
					
				}
			}	
		}
		else if (state == AIState.PARTOL||state == AIState.TRACEING) {
			Vector3 currentpos = gameObject.transform.position;
			Vector3 dist = tgrpos - currentpos;
			float distance = dist.magnitude;
			float step = speed * dt;
			
			
			
			if( state == AIState.TRACEING){
				if(PlayerControl.instance.mainplayer.HasEffect(new EFFECTTYPE[]{EFFECTTYPE.HIDDEN})){
					state = AIState.IDLE;
					return;
				}
				
				Vector3 toplayer = PlayerControl.instance.mainplayer.transform.position - gameObject.transform.position;
				
				// Within 0.75 units the sound, attack animation and hit effect start together; the
				// move below still runs this frame.
				if(toplayer.magnitude < 0.75f){
					MajorAudio.Playsfx(gameObject, "SFX/MainGame/NPC001attack");
					anim.Play(namepuffix + "Attack");
					gotostage(AIState.ATTACKING);
					dz.setactive(.5f);
					
					StartCoroutine(PlayHitEffect());
					
				}
				
				step = Attackspeed * dt;
			}
			else if (state == AIState.PARTOL) {
				
				List<Path_node> path = isFindEnemy(signlength);
				if (path != null && AngleOfMe() < 60 && path.Count >= 1 && path.Count <= 3) {
					
					if(path.Count == 1)
						tgrpos = PlayerControl.instance.mainplayer.transform.position;
					else
						tgrpos = path[1].gameObject.transform.position;
					
					tgrpos.y = gameObject.transform.position.y;
					
					gotostage(AIState.TRACEING);
					anim.Play(namepuffix + "Run");		
				}
			}
			
			if(distance >= step)
			{
				float dx = dist.x;
				float dy = -dist.z;
				
				float rad = Mathf.Atan2(dy, dx);
				float angle = rad * Mathf.Rad2Deg + 90;

				// More than 10 degrees off: this frame only eases this.angle toward the bearing,
				// and the return also skips the move and the icon reset. E.g. heading 0 with
				// bearing 90 turns over several frames until the gap is within 10, then snaps.
				if(Mathf.Abs(Mathf.DeltaAngle(this.angle, angle)) > 10)
				{
					this.angle = Mathf.SmoothDampAngle(this.angle, angle, ref velocity, smoothTime);
					gameObject.transform.rotation = Quaternion.Euler(new Vector3(0, this.angle, 0));
					return;
				}
				this.angle = angle;
				this.gameObject.transform.rotation = Quaternion.Euler(new Vector3(0, this.angle, 0));

				gameObject.transform.position = new Vector3((gameObject.transform.position.x*(distance - step) + tgrpos.x*step)/distance, 
				                                            gameObject.transform.position.y,
				                                            (gameObject.transform.position.z*(distance - step) + tgrpos.z*step)/distance);
				
			} else{
				if( state == AIState.TRACEING){
					anim.Play(namepuffix + "Idle3");
					gotostage(AIState.IDLEWAIT);
					Vector3 playerpos = PlayerControl.instance.mainplayer.transform.position;
					
					dist = playerpos - currentpos;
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

			// Resets the icon's world rotation after the body has turned, keeping it at 90 degrees
			// about x whatever the heading.
			icon.transform.eulerAngles = new Vector3(90f,0f,0f);
		} else if (state == AIState.ATTACKING) {
			if(!anim.IsPlaying(namepuffix + "Attack")){
				// A roll above 50 (49 of 100) pauses in IDLEWAIT facing the player; otherwise the
				// NPC returns straight to IDLE.
				int roll = UnityEngine.Random.Range(0, 100); 
				if(roll > 50){
					anim.Play(namepuffix + "Idle3");
					gotostage(AIState.IDLEWAIT);
					Vector3 playerpos = PlayerControl.instance.mainplayer.transform.position;
					
					Vector3 dist = playerpos - gameObject.transform.position;
					float dx = dist.x;
					float dy = -dist.z;
					
					float rad = Mathf.Atan2(dy, dx);
					angle = rad * Mathf.Rad2Deg + 90;
					gameObject.transform.rotation = Quaternion.Euler(new Vector3(0, angle, 0));
				}
				else
					gotostage(AIState.IDLE);
			}
			// dz is ticked in every attacking frame, including the one that leaves ATTACKING.
			dz.UpdateObj(dt);
		}
	}

	/// <summary>
	/// Spawns two copies at once and plays the first 0.41 s later and the second 0.9 s after that.
	/// It destroys both 2 s later, 3.31 s after the attack began.
	/// </summary>
	IEnumerator PlayHitEffect(){
		GameObject[] effects = new GameObject[2];
		effects[0] = (GameObject)GameObject.Instantiate(goEffectHit, goEffectHit.transform.position, Quaternion.identity);
		effects[1] = (GameObject)GameObject.Instantiate(goEffectHit, goEffectHit.transform.position, Quaternion.identity);
		
		yield return new WaitForSeconds(.41f);
		
		effects[0].particleSystem.Play();
		
		yield return new WaitForSeconds(.9f);
		
		effects[1].particleSystem.Play();
		
		yield return new WaitForSeconds(2f);
		
		for(int i = 0; i< effects.Length; ++i)
			Destroy(effects[i]);
	}
}
