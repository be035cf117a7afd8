/*
 * Runs a maze enemy through a per-frame state machine that UpdateObj advances. IDLE either starts
 * a chase, when isFindEnemy returns a short path and AngleOfMe is under 60, or picks a random open
 * neighbour grid to patrol to. PARTOL and TRACEING share one movement block that turns in place
 * before stepping toward tgrpos, and patrol keeps looking for the player on the way. Within 0.75
 * of the player a chase becomes ATTACKING, which arms the DeadZone and starts PlayHitEffect.
 * Reaching a chase waypoint, or ending an attack, leads through IDLEWAIT or straight back to IDLE.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class NPC002A : NPC
{
    /// <summary>
    /// Target of the current leg; every assignment flattens its y to the NPC's own height, so
    /// distance and heading are measured on the ground plane.
    /// </summary>
    public Vector3 tgrpos;
    public DeadZone dz;
    [SerializeField]
    protected GameObject goEffectHit;

    public float signtangle = 60f;
    public float speed = 1;
    public float Attackspeed = 2;
    public float signlength = 4.5f;

    /// <summary>
    /// Angular velocity that SmoothDampAngle reads and updates through ref; it must persist between
    /// frames for the turn to ease smoothly.
    /// </summary>
    private float velocity;
    private float smoothTime = 0.3f;

    public override void UpdateObj(float dt)
    {
        if (updateCommonAction(dt))
        {
            return;
        }
        if (state == AIState.IDLEWAIT)
        {
            if (!anim.IsPlaying(namepuffix + "Idle2"))
                state = AIState.IDLE;
        }
        else if (state == AIState.IDLE)
        {
            List<Path_node> pnodelist = isFindEnemy(signlength);
            // A chase needs a path, AngleOfMe under 60 and one to three path nodes; longer paths
            // fall through to patrol.
            if (pnodelist != null && AngleOfMe() < 60f && pnodelist.Count >= 1 && pnodelist.Count <= 3)
            {
                // With a one-node path it runs straight at the player; otherwise it heads for the
                // second node, so each chase leg covers one node and ends in a look-around before
                // the search repeats.
                if (pnodelist.Count == 1)
                {
                    tgrpos = PlayerControl.instance.mainplayer.transform.position;
                }
                else
                {
                    tgrpos = pnodelist[1].gameObject.transform.position;
                }
                tgrpos.y = this.gameObject.transform.position.y;
                gotostage(AIState.TRACEING);
                anim.Play(namepuffix+ "Run");
            }
            else
            {
                MazeGrid thisgrid = GetCurrentGrid();
                Player player = PlayerControl.instance.mainplayer.GetComponent<Player>();
                MazeGrid playergrid = player.GetCurrentGrid();
                // Both the NPC and the player must stand on a grid; otherwise it stays IDLE and
                // retries next frame.
                if (thisgrid == null || playergrid == null) return;
                int dir = RandomAExsitPath(thisgrid);
                thisgrid = thisgrid.GetNeighbourGrid((WALLDIRECTION)dir);
                // No neighbour in the chosen direction: the first five times it calls
                // RandomPosition and ends the frame, after that it wanders inside its own cell.
                if (thisgrid == null)
                {
                    if(randomjumpcount<5)
                    {
                        
                        randomjumpcount++;
                        RandomPosition();
                        return ;
                    }
                    thisgrid = GetCurrentGrid();
                    tgrpos = thisgrid.gameObject.transform.position;
                    tgrpos.y = this.gameObject.transform.position.y;
                    // Target jitters up to 30% of a cell in x and z around the cell centre; with a
                    // grid_size of 2 that is at most 0.6 each way.
                    float offset = MazeGenerator.grid_size * 0.3f;
                    tgrpos += new Vector3(Random.Range(-offset, offset), 0, Random.Range(-offset, offset));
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
        else if (state == AIState.PARTOL || state == AIState.TRACEING)
        {
            Vector3 currentposition = this.gameObject.transform.position;
            Vector3 ndir = tgrpos - currentposition;
            float distance = ndir.magnitude;
            float step = speed * dt;
            if (state == AIState.TRACEING)
            {
                step = Attackspeed * dt;
                // A hidden player ends the chase at once, back in IDLE, and the NPC does not move
                // this frame.
                if (PlayerControl.instance.mainplayer.HasEffect(StateEffect.EFFECTTYPE.HIDDEN))
                {
                    this.state = AIState.IDLE;
                    return;
                }
                Vector3 dirtoplayer = PlayerControl.instance.mainplayer.transform.position - this.gameObject.transform.position;
                // Within 0.75 the chase becomes an attack; the state change stops this branch from
                // firing again next frame, but this frame still falls through to the movement
                // below.
                if (dirtoplayer.magnitude < 0.75)
                {
                    MajorAudio.Playsfx(this.gameObject, "SFX/MainGame/NPC001attack");
                    anim.Play(namepuffix + "Attack");
                    gotostage(AIState.ATTACKING);
                    dz.setactive(0.5f);
                    StartCoroutine(PlayHitEffect());
                }
            }
            else if (state == AIState.PARTOL)
            {
                List<Path_node> pnodelist = isFindEnemy(signlength);
                if (pnodelist != null && AngleOfMe() < 60f)
                {
                    if (pnodelist.Count >= 1 && pnodelist.Count <= 3)
                    {
                        if (pnodelist.Count == 1)
                        {
                            tgrpos = PlayerControl.instance.mainplayer.transform.position;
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


            // Moving requires at least one full step left; a shorter remainder counts as arrival,
            // so step never exceeds distance and the divisions below stay positive.
            if (distance >= step)
            {
                float dirx = ndir.x;
                float dirz = -ndir.z;
                // Turns the flat direction into a y rotation: a target along +z gives Atan2(-1, 0)
                // = -90, plus 90 = 0, and one along +x gives 0 + 90 = 90.
                float rad = Mathf.Atan2(dirz, dirx);
                float angle = rad * 180 / Mathf.PI + 90;


                // More than 10 degrees off course it only eases its heading and returns without
                // moving; within 10 degrees it snaps to the exact heading and steps.
                if (Mathf.Abs(Mathf.DeltaAngle(this.angle, angle)) > 10.0f)
                {
                    this.angle = Mathf.SmoothDampAngle(this.angle, angle, ref velocity, smoothTime);
                    this.gameObject.transform.rotation = Quaternion.Euler(new Vector3(0, this.angle, 0));
                    return;
                }
                this.angle = angle;
                this.gameObject.transform.rotation = Quaternion.Euler(new Vector3(0, this.angle, 0));
                // Linear blend that moves exactly step toward tgrpos: with distance 2 and step 0.5
                // it lands 25% of the way.
                this.gameObject.transform.position = new Vector3((currentposition.x * (distance - step) + tgrpos.x * step) / distance, currentposition.y, (currentposition.z * (distance - step) + tgrpos.z * step) / distance);
            }
            else
            {
                // Reaching a chase waypoint plays the look-around idle and faces the player;
                // IDLEWAIT lasts until Idle2 stops playing.
                if (state == AIState.TRACEING)// if is trace statge, look around
                {
                    anim.Play(namepuffix + "Idle2");
                    gotostage(AIState.IDLEWAIT);
                    Vector3 playerpos = PlayerControl.instance.mainplayer.transform.position;
                    ndir = playerpos - currentposition;
                    float dirx = ndir.x;
                    float dirz = -ndir.z;
                    float rad = Mathf.Atan2(dirz, dirx);
                    // Assigns the inherited angle field, so the rotation faces the player and
                    // later turns start from this heading.
                    angle = rad * 180 / Mathf.PI + 90;
                    this.gameObject.transform.rotation = Quaternion.Euler(new Vector3(0, this.angle, 0));
                }
                else if (state == AIState.PARTOL)
                {
                    this.gameObject.transform.position = tgrpos;
                    gotostage(AIState.IDLE);
                }
            }
            // Resets the icon's world rotation each frame so it stays at 90 degrees about x
            // whichever way the NPC faces.
            icon.transform.eulerAngles = new Vector3(90, 0, 0);
        }
        else if (state == AIState.ATTACKING)
        {
            if (!anim.IsPlaying(namepuffix + "Attack"))
            {
                // Integer Random.Range excludes 100, so 51 to 99 pick the look-around, 49 of 100
                // outcomes; the rest return straight to IDLE.
                int idleanim = Random.Range(0, 100);
                if (idleanim > 50)
                {
                    anim.Play(namepuffix + "Idle2");
                    gotostage(AIState.IDLEWAIT);
                    Vector3 playerpos = PlayerControl.instance.mainplayer.transform.position;
                    Vector3 ndir = playerpos - this.gameObject.transform.position;
                    float dirx = ndir.x;
                    float dirz = -ndir.z;
                    float rad = Mathf.Atan2(dirz, dirx);
                    angle = rad * 180 / Mathf.PI + 90;
                    this.gameObject.transform.rotation = Quaternion.Euler(new Vector3(0, this.angle, 0));
                }
                else
                {
                    gotostage(AIState.IDLE);
                }
            }
            dz.UpdateObj(dt);
        }
    }

    /// <summary>
    /// Spawns two copies of goEffectHit at the template's position, plays the first 0.41 s after
    /// the attack starts and the second 0.9 s later, at 1.31 s, then destroys both at 3.31 s.
    /// </summary>
    IEnumerator PlayHitEffect()
    {
        GameObject[] part = new GameObject[2];
        part[0] = Instantiate(goEffectHit, goEffectHit.transform.position, Quaternion.identity) as GameObject;
        part[1] = Instantiate(goEffectHit, goEffectHit.transform.position, Quaternion.identity) as GameObject;

        yield return new WaitForSeconds(0.41f);

        part[0].particleSystem.Play();

        yield return new WaitForSeconds(0.9f);

        part[1].particleSystem.Play();

        yield return new WaitForSeconds(2f);
        foreach (GameObject o in part)
        {
            Destroy(o);
        }
    }
}
