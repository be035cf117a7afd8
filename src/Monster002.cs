/*
 * Drives one maze monster through a per-frame state machine. While idle it looks for the player
 * along its row or column: it chases when the found path is one to three nodes long, and wanders
 * to an open neighbour cell when nothing is found. In patrol and chase it steps toward tgrpos at
 * speed or Attackspeed. Reaching the target ends a patrol back in IDLE, or ends a chase in
 * IDLEWAIT facing the player. Coming within 0.75 units while chasing starts an attack that ticks
 * dz until the attack animation ends, and most transitions go through gotostage so mission
 * messages follow them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using EFFECTTYPE = StateEffect.EFFECTTYPE;

public class Monster002 : NPC
{
	/// <summary>
	/// Point the monster walks toward; after every assignment its y is overwritten with the
	/// monster's own height, so movement stays level.
	/// </summary>
	public Vector3 tgrpos;
	public DeadZone dz;
	public float speed = 1f;
	public float Attackspeed = 2f;
	/// <summary>
	/// Sight range in world units, passed to isFindEnemy, which divides it by the cell size to get
	/// a cell count.
	/// </summary>
	public float signlength = 4.5f;

	// Use this for initialization
	void Start ()
	{
		
	}
	
	public override void UpdateObj (float dt)
	{
		// While trapped the whole update is skipped, so the monster freezes in place and pose.
		if(acon == AICondition.TRAP){
			return;
		}
		if (state == AIState.IDLEWAIT) {
			// Leaves the pause once the idle animation has finished; the direct assignment skips
			// gotostage and its mission messages.
			if(!anim.IsPlaying(namepuffix + "Idle1")){
				state = AIState.IDLE;
			}
		} else if (state == AIState.IDLE) {
            List<Path_node> path = isFindEnemy(signlength);
            if (path != null)
            {
                // A path longer than three nodes starts neither a chase nor a patrol, so the
                // monster stays IDLE and searches again next frame.
                if (path.Count >= 1 && path.Count <= 3)
                {
                    // With one node both stand in the same cell, so the target is the player;
                    // otherwise it is the next cell on the path, path[1].
                    if (path.Count == 1)
                        tgrpos = PlayerControl.instance.mainplayer.transform.position;
                    else
                        tgrpos = path[1].gameObject.transform.position;
                    tgrpos.y = gameObject.transform.position.y;
                    gotostage(AIState.TRACEING);

                    anim.Play(namepuffix + "Run");
                }
            }
            else
            {
                {

                    MazeGrid mg = GetCurrentGrid();

                    Player player = PlayerControl.instance.mainplayer.GetComponent<Player>();
                    MazeGrid playergrid = player.GetCurrentGrid();


                    if (mg == null || playergrid == null)
                        return;

                    // Picks an open direction that avoids reversing; lastdir, stored below, is
                    // what the next pick checks against.
                    int dir = RandomAExsitPath(mg);

                    mg = mg.GetNeighbourGrid((WALLDIRECTION)dir);

                    // No neighbour that way: wander inside the current cell instead, to a random
                    // point up to 30% of a cell from its centre on x and on z.
                    if (mg == null)
                    {
                        mg = GetCurrentGrid();

                        tgrpos = mg.gameObject.transform.position;
                        tgrpos.y = gameObject.transform.position.y;

                        float offset = MazeGenerator.grid_size * 0.3f;

                        tgrpos += new Vector3(UnityEngine.Random.Range(-offset, offset), 0, UnityEngine.Random.Range(-offset, offset));
                    }
                    else
                    {
                        tgrpos = mg.gameObject.transform.position;
                        tgrpos.y = gameObject.transform.position.y;
                    }

                    // Stored even in the fallback, so the next pick still excludes the reverse of
                    // this direction.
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
				// A hidden player ends the chase at once, without the transition messages of
				// gotostage.
				if(PlayerControl.instance.mainplayer.HasEffect(new EFFECTTYPE[]{EFFECTTYPE.HIDDEN})){
					state = AIState.IDLE;
					return;
				}

				Vector3 toplayer = PlayerControl.instance.mainplayer.transform.position - gameObject.transform.position;
				
				// Within 0.75 units the attack starts; the move below still runs in this same
				// frame, because the branch does not return.
				if(toplayer.magnitude < 0.75f){
					anim.Play(namepuffix + "Attack");
					gotostage(AIState.ATTACKING);
					dz.setactive(.5f);
				}
				
				step = Attackspeed * dt;
			}
			else if (state == AIState.PARTOL) {

                List<Path_node> path = isFindEnemy(signlength);
                if (path != null && path.Count >= 1 && path.Count <= 3)
                {
                    if (path.Count == 1)
                        tgrpos = PlayerControl.instance.mainplayer.transform.position;
                    else
                        tgrpos = path[1].gameObject.transform.position;
                    tgrpos.y = gameObject.transform.position.y;
                    gotostage(AIState.TRACEING);

                    anim.Play(namepuffix + "Run");
                }
            }

			// Moves step along the line to tgrpos by weighting the two points, e.g. distance = 2, step =
			// 0.5 gives 3/4 current plus 1/4 target. Keeping distance >= step stops overshoot and a
			// division by zero.
			if(distance >= step)
			{
				gameObject.transform.position = new Vector3((gameObject.transform.position.x*(distance - step) + tgrpos.x*step)/distance, 
				                                            gameObject.transform.position.y,
				                                            (gameObject.transform.position.z*(distance - step) + tgrpos.z*step)/distance);
				
				float dx = dist.x;
				float dy = -dist.z;
				
				// Bearing from the x/z offset: a target along +z gives atan2(-1, 0) = -90, plus 90
				// = 0; a target along +x gives 0 + 90 = 90, matching Unity's yaw.
				float rad = Mathf.Atan2(dy, dx);
				float angle = rad * Mathf.Rad2Deg + 90;
				gameObject.transform.rotation = Quaternion.Euler(new Vector3(0, angle, 0));
				
			} else{
				// Arriving at the chased cell does not search again; the monster pauses facing the
				// player, and IDLE looks again once Idle1 ends.
				if( state == AIState.TRACEING){
					anim.Play(namepuffix + "Idle1");
					gotostage(AIState.IDLEWAIT);
					Vector3 playerpos = PlayerControl.instance.mainplayer.transform.position;
					
					dist = playerpos - currentpos;
					float dx = dist.x;
					float dy = -dist.z;
					
					float rad = Mathf.Atan2(dy, dx);
					float angle = rad * Mathf.Rad2Deg + 90;
					gameObject.transform.rotation = Quaternion.Euler(new Vector3(0, angle, 0));
				}
				else if(state == AIState.PARTOL){
					// Snaps exactly onto the target so the leftover distance of less than one step
					// is not left behind.
					gameObject.transform.position = tgrpos;
					gotostage(AIState.IDLE);
					
					
				}
			}
		} else if (state == AIState.ATTACKING) {
			if(!anim.IsPlaying(namepuffix + "Attack")){
				// Range(0, 100) gives 0..99, so roll > 50 is 49 of 100: pause facing the player,
				// else go straight back to IDLE.
				int roll = UnityEngine.Random.Range(0, 100); 
				if(roll > 50){
					anim.Play(namepuffix + "Idle1");
					gotostage(AIState.IDLEWAIT);
					Vector3 playerpos = PlayerControl.instance.mainplayer.transform.position;
					
					Vector3 dist = playerpos - gameObject.transform.position;
					float dx = dist.x;
					float dy = -dist.z;
					
					float rad = Mathf.Atan2(dy, dx);
					float angle = rad * Mathf.Rad2Deg + 90;
					gameObject.transform.rotation = Quaternion.Euler(new Vector3(0, angle, 0));
				}
				else
					gotostage(AIState.IDLE);
			}
			// dz is ticked in every attacking frame, including the one in which the state leaves
			// ATTACKING.
			dz.UpdateObj(dt);
		}
	}
}
