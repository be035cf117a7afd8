/*
 * Drives an ambush enemy that sits idle until the player is within sight range along a short maze
 * path, wakes up, then charges to one fixed target point and goes idle again. UpdateObj is a
 * per-frame state machine over IDLE, IDLEWAIT and TRACEING that relies on the inherited state,
 * anim and isFindEnemy. Touching the player while in normal condition sends it OnHit.
 */
using UnityEngine;
using System.Collections.Generic;

public class NPC007A : NPC {
	public Constant.ITEMID itemid;
	public int number;
	public Vector3 tgrpos;
	public DeadZone dz;
	[SerializeField] protected GameObject goEffectHit;
	public float speed =1;
	public float Attackspeed = 2;
	public float signlength =4.5f;

	// Use this for initialization
	void Start () {	
	
	}
	void OnTriggerEnter(Collider c)
	{
		if(c.tag == "Player")
		{
			if(acon == AICondition.Normal){

				c.SendMessage("OnHit");
			}
		}
	}
	public void setitem(Constant.ITEMID itemid_)
	{
		itemid = itemid_;
    }
	public override void UpdateObj(float dt)
	{
		if(acon == AICondition.TRAP)
		{
			return;
		}

		if(state == AIState.IDLE)
		{
			List<Path_node> path = isFindEnemy(signlength);
            if (path != null)
			{
				// Only react when the path to the player has one to three nodes; tgrpos becomes
				// the player's position for a one-node path and otherwise the second node, so the
				// charge covers one step of the path.
				if(path.Count >=1 && path.Count <=3)
				{
                
                    Vector3 playerpos = PlayerControl.instance.mainplayer.gameObject.transform.position;
                    Vector3 mypos = gameObject.transform.position;
                    Vector3 dir = playerpos - mypos;
                    // The path test alone isn't enough: the straight-line distance must also be
                    // within signlength.
                    if(signlength < dir.magnitude)
                    {
                        return;
                    }
					if(path.Count == 1)
					{
						tgrpos = PlayerControl.instance.mainplayer.transform.position;
					}
					else{
						tgrpos = path[1].gameObject.transform.position;
					}
					tgrpos.y = gameObject.transform.position.y;
					gotostage(AIState.IDLEWAIT);
					anim.Play(namepuffix+"Wakeup");
				}
			}
			else
			{
				anim.Play(namepuffix+"Idle");
			}
		}
		else if(state == AIState.IDLEWAIT)
		{
			if(!anim.IsPlaying(namepuffix+"Wakeup"))
			{
				anim.Play(namepuffix+"Attack");
				gotostage(AIState.TRACEING);
				Debug.Log("WakeUp");
            }

		}
			
		else if(state == AIState.TRACEING)
		{
			Vector3 currentpos = gameObject.transform.position;
			Vector3 dir = tgrpos -currentpos;
			float length = dir.magnitude;
			float movlen = speed*dt; 
			if(state == AIState.TRACEING)
			{
				movlen = Attackspeed*dt;
				if(PlayerControl.instance.mainplayer.HasEffect(StateEffect.EFFECTTYPE.HIDDEN))
				{
					state = AIState.IDLE;
					return ;
				}
			}
			if(length >=movlen)
			{

				// Moves exactly movlen toward tgrpos in x and z, keeping y: with length 4 and
				// movlen 0.1 the NPC covers 2.5% of the remaining distance.
				gameObject.transform.position = new Vector3((currentpos.x*(length-movlen)+tgrpos.x*movlen)/length,
				                                            currentpos.y,
				                                            (currentpos.z*(length-movlen)+tgrpos.z*movlen)/length);
	
				
				float dirx = dir.x;
				float dirz = -dir.z;
				float rad = Mathf.Atan2(dirz,dirx);
				// A target straight along +z gives atan2(-1, 0) = -90 degrees, so the yaw becomes
				// 180.
				float newangle = rad*180f/Mathf.PI+270;
				gameObject.transform.rotation = Quaternion.Euler(new Vector3(0,newangle,0));
			}
			else
			{
				// Within one step of the target it snaps there instead of overshooting, then
				// returns to idle.
				gameObject.transform.position = tgrpos;
                gotostage(AIState.IDLE);
                anim.Play(namepuffix + "Idle");

            }
		}
	}
}
