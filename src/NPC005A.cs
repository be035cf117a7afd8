/*
 * Runs an ice enemy that patrols random open neighbour cells and chases the player along a short
 * path, but drops or skips the chase whenever HasEffect reports HIDDEN or ICED on the player.
 * Within attackrange it plays a particle burst and arms its DeadZone, and ATTACKING lasts until
 * that particle system stops. DeadZonehit adds ICED to a collider tagged Player that is not
 * already iced. The state checks in UpdateObj are separate ifs, so a state chosen in IDLE moves in
 * the same frame, and an attack is handled in the frame it starts.
 */
using UnityEngine;
using System.Collections.Generic;

public class NPC005A : NPC
{
    public ParticleSystem ps;
    public Vector3 tgrpos;
    public DeadZone dz;

    public float speed = 1;
    public float Attackspeed = 2;
    public float signlength = 4.5f;
    public float attackrange = 1.5f;
    private float velocity;
    private float smoothTime = 0.3f;

    /// <summary>
    /// A Player that already has ICED is left as is, so the effect is not added twice.
    /// </summary>
    void DeadZonehit(Collider c)
    {
        if (c.tag == "Player")
        {
            Player target = c.GetComponent<Player>();
            if (!target.HasEffect(StateEffect.EFFECTTYPE.ICED))
            {
                target.AddStateEffect(PlayerControl.instance.GetStateEffect(StateEffect.EFFECTTYPE.ICED));
            }
        }
    }

    public override void UpdateObj(float dt)
    {
        if (updateCommonAction(dt))
        {
            return;
        }
        if (state == AIState.IDLE)
        {


            List<Path_node> pnodelist = isFindEnemy(signlength);
            
            // Same test as on patrol: one to three path nodes, AngleOfMe under 60, and the player
            // neither hidden nor iced.
            if (pnodelist != null && AngleOfMe() < 60 && pnodelist.Count >= 1 && pnodelist.Count <= 3
                && !PlayerControl.instance.mainplayer.HasEffect(StateEffect.EFFECTTYPE.HIDDEN, StateEffect.EFFECTTYPE.ICED))
            {
                // A one-node path targets that node itself rather than the player's position;
                // longer paths target the second node.
                if (pnodelist.Count == 1)
                {
                    tgrpos = pnodelist[0].gameObject.transform.position;
                }
                else
                {
                    tgrpos = pnodelist[1].gameObject.transform.position;
                }
                tgrpos.y = this.gameObject.transform.position.y;
                gotostage(AIState.TRACEING);
                anim.Play(namepuffix + "Run");
                

            }
            else
            {
                MazeGrid thisgrid = GetCurrentGrid();
                Player player = PlayerControl.instance.mainplayer.GetComponent<Player>();
                MazeGrid playergrid = player.GetCurrentGrid();
                if (thisgrid == null || playergrid == null) return;
                int dir = RandomAExsitPath(thisgrid);
                thisgrid = thisgrid.GetNeighbourGrid((WALLDIRECTION)dir);
                // Missing neighbour: up to five RandomPosition jumps, each ending the frame, then
                // wandering within 30% of a cell around its own cell centre.
                if (thisgrid == null)
                {
                    if (randomjumpcount < 5)
                    {

                        randomjumpcount++;
                        RandomPosition();
                        return;
                    }
                    thisgrid = GetCurrentGrid();
                    tgrpos = thisgrid.gameObject.transform.position;
                    tgrpos.y = this.gameObject.transform.position.y;
                    float offset = MazeGenerator.grid_size * 0.3f;
                    tgrpos += new Vector3(Random.Range(-offset,offset), 0, Random.Range(-offset, offset));
                }
                else
                {
                    tgrpos = thisgrid.gameObject.transform.position;
                    tgrpos.y = this.gameObject.transform.position.y;
                }
                lastdir = dir;
                gotostage(AIState.PARTOL);
                anim.Play(namepuffix + "Walk");
            }

        }

        if (state == AIState.PARTOL || state == AIState.TRACEING)
        {
            Vector3 currentposition = this.gameObject.transform.position;
            Vector3 ndir = tgrpos - currentposition;
            float distance = ndir.magnitude;
            float step = speed * dt;
            if (state == AIState.TRACEING)
            {
                step = Attackspeed * dt;
                // A player who becomes hidden or iced ends the chase immediately, so a freshly
                // iced player is not followed.
                if (PlayerControl.instance.mainplayer.HasEffect(StateEffect.EFFECTTYPE.HIDDEN,StateEffect.EFFECTTYPE.ICED))
                {
                    this.gotostage(AIState.IDLE);
                    return;
                }
                Vector3 dirtoplayer = PlayerControl.instance.mainplayer.transform.position - this.gameObject.transform.position;
                // The particle burst started here also times the attack, since ATTACKING ends only
                // when ps stops.
                if (dirtoplayer.magnitude < attackrange)
                {
                    ps.Play();
                    MajorAudio.Playsfx(this.gameObject, "SFX/MainGame/NPC005_10attack");
                    anim.Play(namepuffix + "Attack");
                    state = AIState.ATTACKING;
                    dz.setactive(0.5f);
                }
            }
            else if (state == AIState.PARTOL)
            {
                List<Path_node> pnodelist = isFindEnemy(signlength);
                if (pnodelist != null && pnodelist != null && AngleOfMe() < 60 && pnodelist.Count >= 1 && pnodelist.Count <= 3)
                {
                    if (!PlayerControl.instance.mainplayer.HasEffect(StateEffect.EFFECTTYPE.HIDDEN,StateEffect.EFFECTTYPE.ICED))
                    {
                        if (pnodelist.Count == 1)
                        {
                            tgrpos = pnodelist[0].gameObject.transform.position;
                        }
                        else
                        {
                            tgrpos = pnodelist[1].gameObject.transform.position;
                        }
                        tgrpos.y = this.gameObject.transform.position.y;
                        gotostage(AIState.TRACEING);
                        anim.Play(namepuffix + "Run");
                    }
                    
                }
            }


            if (distance >= step)
            {
                float dirx = ndir.x;
                float dirz = -ndir.z;
                float rad = Mathf.Atan2(dirz, dirx);
                float angle = rad * 180 / Mathf.PI + 90;


                // More than 10 degrees off course it only eases its heading and returns; within 10
                // it snaps to the heading and steps.
                if (Mathf.Abs(Mathf.DeltaAngle(this.angle,angle)) > 10.0f)
                {
                    this.angle = Mathf.SmoothDampAngle(this.angle, angle,ref velocity ,smoothTime);
                    this.gameObject.transform.rotation = Quaternion.Euler(new Vector3(0, this.angle, 0));
                    return;
                }
                this.angle = angle;
                this.gameObject.transform.rotation = Quaternion.Euler(new Vector3(0, this.angle, 0));
                this.gameObject.transform.position = new Vector3((currentposition.x * (distance - step) + tgrpos.x * step) / distance, currentposition.y, (currentposition.z * (distance - step) + tgrpos.z * step) / distance);

                
            }
            else if (state != AIState.ATTACKING)
            {
                this.gameObject.transform.position = tgrpos;
                gotostage(AIState.IDLE);
            }
            icon.transform.eulerAngles = new Vector3(90, 0, 0);
        }
        if (state == AIState.ATTACKING)
        {
            // Once ps has stopped, the attack ends and Simulate(0) rewinds the system for the next
            // burst.
            if (ps.isStopped)
            {
                gotostage(AIState.IDLE);
                ps.Simulate(0);
            }
                
            dz.UpdateObj(dt);
        }
    }
}
