/*
 * Controls a poison enemy that patrols random maze cells and chases the player once it sees them.
 * In IDLE it either starts TRACEING toward the player when the sight checks pass, or picks a
 * patrol cell the same way the lava NPC does. Both moving states share one movement block that
 * turns before it walks. Within attackrange it sprays poison, spawns a PosionLiquid at the dead
 * zone and switches to ATTACKING, which ticks the dead zone until the ps effect stops and then
 * returns to IDLE.
 */
using UnityEngine;
using System.Collections.Generic;

public class NPC010A : NPC {

	public PosionLiquid pae;
	public ParticleSystem posionlq;
	public ParticleSystem ps;
	public Vector3 tgrpos;
	public DeadZone dz;
	public float speed =1f;
	public float Attackspeed = 2f;
	public float signlength =4.5f;
	public float attackrange = 1.5f;
	private float smoothTime = 0.3f;
	private float velocity;

	private void DeadZonehit(Collider c)
	{
		if(c.tag =="Player")
		{
			Player player = c.GetComponent<Player>();
			player.OnHit(0);
		}
	}


	public override void UpdateObj(float dt)
	{
		if (updateCommonAction (dt))
						return;


		if(state == AIState.IDLE)
		{
			List<Path_node> path = isFindEnemy(signlength);
            // Sight requires a path of one to three nodes, AngleOfMe under 60, and a player that
            // is neither hidden nor iced; for a one-node path the target is that node, otherwise
            // the second node.
            if (path != null && AngleOfMe() <60 && path.Count >=1 && path.Count <=3 && 
			    !PlayerControl.instance.mainplayer.HasEffect(StateEffect.EFFECTTYPE.HIDDEN,StateEffect.EFFECTTYPE.ICED))
			{
				if(path.Count == 1)
				{
					tgrpos = path[0].gameObject.transform.position;
				}
				else{
					tgrpos = path[1].gameObject.transform.position;
				}
				tgrpos.y = gameObject.transform.position.y;
				gotostage(AIState.TRACEING);
				anim.Play(namepuffix+"Run");
			}
			else
			{
				MazeGrid currentGrid = GetCurrentGrid();
				Player player = PlayerControl.instance.mainplayer.GetComponent<Player> ();
				MazeGrid playerGrid = player.GetCurrentGrid();
				if(currentGrid == null || playerGrid == null)
				{
					return;
				}
				int dir = RandomAExsitPath(currentGrid);
				
				MazeGrid nextGrid = currentGrid.GetNeighbourGrid((WALLDIRECTION)dir);
				if(nextGrid == null)
				{
					if(randomjumpcount < 5)
					{
						randomjumpcount++;
						RandomPosition();
						return;
					}
					nextGrid = GetCurrentGrid();
					tgrpos =nextGrid.gameObject.transform.position;
					tgrpos.y = gameObject.transform.position.y;
					float bound = MazeGenerator.grid_size*0.3f;
					tgrpos += new Vector3(Random.Range(-bound,bound),0,Random.Range(-bound,bound));
					
					
				}
				else
				{	
					tgrpos = nextGrid.gameObject.transform.position;
					tgrpos.y = gameObject.transform.position.y;
					
					
				}

				
				lastdir  = dir;
				gotostage(AIState.PARTOL);
				anim.Play(namepuffix+"Walk");

            }
		}

		if(state == AIState.PARTOL || state == AIState.TRACEING)
		{
			Vector3 currentpos = gameObject.transform.position;
			Vector3 dir = tgrpos - currentpos;
			float length = dir.magnitude;
			float movlen = speed*dt; 
			if(state == AIState.TRACEING)
			{
				movlen = Attackspeed*dt;
				// A hidden or iced player ends the chase at once.
				if(PlayerControl.instance.mainplayer.HasEffect(StateEffect.EFFECTTYPE.HIDDEN,StateEffect.EFFECTTYPE.ICED))
				{
					gotostage(AIState.IDLE);
					return ;
				}
				Vector3 toplayer = PlayerControl.instance.mainplayer.transform.position - gameObject.transform.position;
				// attackrange is measured between the two centres in 3D, not along the maze path.
				if(toplayer.magnitude < attackrange)
				{
					ps.Play();
					GameObject liquid = (GameObject)GameObject.Instantiate(pae.gameObject);
					liquid.transform.position = dz.transform.position;
					posionlq.Play();
					anim.Play(namepuffix+"Attack");
					// Set directly, not through gotostage; the move below still runs for this frame
					// but no longer ends the attack.
					state = AIState.ATTACKING;
					dz.setactive(0.5f);
					MajorAudio.Playsfx(gameObject, "SFX/MainGame/NPC005_10attack");
				}
			}else {
				// While patrolling, the sight check runs every frame, so the NPC can switch to
				// chasing mid-walk; this frame still finishes with the length and speed computed
				// above.
				List<Path_node> path = isFindEnemy(signlength);
	            if (path != null && path != null && AngleOfMe() <60 && path.Count >=1 && path.Count <=3 && 
				    !PlayerControl.instance.mainplayer.HasEffect(StateEffect.EFFECTTYPE.HIDDEN,StateEffect.EFFECTTYPE.ICED))
				{
					if(path.Count == 1)
					{
						tgrpos = path[0].gameObject.transform.position;
					}
					else{
						tgrpos = path[1].gameObject.transform.position;
					}
					tgrpos.y = gameObject.transform.position.y;
					gotostage(AIState.TRACEING);
					anim.Play(namepuffix+"Run");
				}


			}
			if(length >= movlen)
			{

				float dirx = dir.x;
				float dirz = -dir.z;
				float rad = Mathf.Atan2(dirz,dirx);
				// Facing straight along +z gives atan2(-1, 0) = -90 degrees, so the yaw becomes 0.
				float newangle = rad*180f/Mathf.PI+90;
                // If the heading differs by more than 10 degrees, the NPC only turns this frame,
                // damped over about smoothTime, and returns before moving or resetting the icon;
                // for example, going from 0 to 90 it rotates in place until within 10 degrees,
                // then snaps to the heading and walks.
                if(Mathf.Abs(Mathf.DeltaAngle (angle, newangle))>10)
                {
                	angle = Mathf.SmoothDampAngle(angle, newangle, ref velocity , smoothTime);
    			    gameObject.transform.rotation = Quaternion.Euler(new Vector3(0,angle,0));
    			    return;
                }
                else{
					angle = newangle;
					gameObject.transform.rotation = Quaternion.Euler(new Vector3(0,angle,0));
					gameObject.transform.position = new Vector3((currentpos.x*(length-movlen)+tgrpos.x*movlen)/length,
					                                            currentpos.y,
					                                            (currentpos.z*(length-movlen)+tgrpos.z*movlen)/length);
                }
				
			}
			else if(state != AIState.ATTACKING)
			{
				// Only reached when not attacking: arrival snaps the NPC to the target and returns
				// it to IDLE, while an attack started this frame keeps it in place.
				gameObject.transform.position = tgrpos;
				
				gotostage(AIState.IDLE);
			}
			icon.transform.eulerAngles = new Vector3(90,0,0);
		}
		if(state == AIState.ATTACKING)
		{
			// The attack lasts as long as the ps effect; once it stops, the NPC returns to IDLE
			// and ps is rewound to its start with Simulate(0f).
			if(ps.isStopped)
			{
				gotostage(AIState.IDLE);
				ps.Simulate(0f);
			}
            // The dead zone receives dt only while the NPC is attacking.
            dz.UpdateObj(dt);
		}

		
	}
	
}
