/*
 * Runs a maze enemy that mostly avoids the player. It notices the player only when isFindEnemy
 * finds a path within signlength and isOnLine sees an unwalled straight row or column to them. If
 * AngleOfPlayer is then under signtangle it flees to a neighbour grid off that path, or, when
 * cornered, vanishes in smoke and reappears through RandomPositionNearPlayer; otherwise it chases
 * and attacks within 0.75. UpdateObj drives IDLE, PARTOL, TRACEING, ATTACKING and RUNAWAY, all
 * gated by the alramtime countdown that Alram and the smoke escape set.
 */
using UnityEngine;
using System.Collections.Generic;

public class NPC004A : NPC
{
    public Vector3 tgrpos;
    public DeadZone dz;
    public TweenScale alramicon;
    public ParticleSystem psmoke;
    public ParticleSystem psmoke2;
    public float speed = 1;
    public float Attackspeed = 2;
    public float RunningSpeed = 2;
    public int signlength = 3;
    public int runaway = 3;
    public float signtangle = 90f;
    /// <summary>
    /// Remaining minimum attack time; set to attackstrag when an attack starts and counted down
    /// while ATTACKING.
    /// </summary>
    private float t =0;
    private float attackstrag = 0.5f;
    /// <summary>
    /// Seconds left of the alarm; while above 4 UpdateObj does nothing else, and Alram can restart
    /// it only after it reaches 0.
    /// </summary>
    private float alramtime =0;

    /// <summary>
    /// Checks whether the player is at most distance cells away in the same column or row with no
    /// wall on any boundary between them; the same cell counts, a diagonal offset never does. As a
    /// side effect it stores the NPC's cell in trapgrid.
    /// </summary>
    bool isOnLine(int distance)
    {
        Player player = PlayerControl.instance.mainplayer.GetComponent<Player>();
        MazeGrid playergrid = player.GetCurrentGrid();
        trapgrid = GetCurrentGrid();
        if (playergrid == null || trapgrid == null) return false;
        if(playergrid.grid_x == trapgrid.grid_x && playergrid.grid_y == trapgrid.grid_y)
        {
            return true;
        }
        else if(playergrid.grid_x == trapgrid.grid_x && Mathf.Abs(playergrid.grid_y - trapgrid.grid_y) <= distance)
        {
            if(playergrid.grid_y > trapgrid.grid_y)
            {
                // Walks from the NPC's row to the one below the player, testing upper walls; with
                // the NPC at y 2 and the player at y 4 it tests cells 2 and 3.
                for(int i = (int)(trapgrid.grid_y); i < (int)(playergrid.grid_y); i++)
                {
                    MazeGrid grid = MazeGenerator.instance.GetGrid(playergrid.grid_x, i);
                    if(grid.GetUpperWall()!= null)
                    {
                        return false;
                    }
                }
            }
            else if (playergrid.grid_y < trapgrid.grid_y)
            {
                // Mirror case: from the NPC's row down to the one above the player, testing lower
                // walls.
                for (int i = (int)(trapgrid.grid_y); i >(int)(playergrid.grid_y); i--)
                {
                    MazeGrid grid = MazeGenerator.instance.GetGrid(playergrid.grid_x, i);
                    if (grid.GetlowerWall() != null)
                    {
                        return false;
                    }
                }
            }
            return true;
        }
        else if (playergrid.grid_y == trapgrid.grid_y && Mathf.Abs(playergrid.grid_x - trapgrid.grid_x) <= distance )
        {
            if (playergrid.grid_x > trapgrid.grid_x)
            {
                // The same walk along x, using right walls when the player is further right and
                // left walls otherwise.
                for (int i = (int)(trapgrid.grid_x); i < (int)(playergrid.grid_x); i++)
                {
                    MazeGrid grid = MazeGenerator.instance.GetGrid(i, playergrid.grid_y);
                    if (grid.GetRightWall() != null)
                    {
                        return false;
                    }
                }
            }
            else if (playergrid.grid_x < trapgrid.grid_x)
            {
                for (int i = (int)(trapgrid.grid_x); i > (int)(playergrid.grid_x); i--)
                {
                    MazeGrid grid = MazeGenerator.instance.GetGrid(i, playergrid.grid_y);
                    if (grid.GetLeftWall() != null)
                    {
                        return false;
                    }
                }
            }
            return true;
        }
        return false;
    }

    /// <summary>
    /// Returns the path only when both tests agree; a path around walls without a clear straight
    /// line, or a line with no path, gives null.
    /// </summary>
    public  List<Path_node> isFindPlayer()
    {
        List<Path_node> path = isFindEnemy(signlength);
        bool online = isOnLine(signlength);
        if(path!=null && online)
        {
            return path;
        }
        return null;
        
    }

    bool goTraceing(List<Path_node> pnode)
    {
        // When the player is inside the view angle it tries to flee first and chases only if no
        // flight or vanish happened; either way a new move has been chosen.
        if (AngleOfPlayer() < signtangle)
        {
            if (FindRunningGrid())
            {
                return true;
            }
        }
        // Chase targeting: one node means the player's own position, otherwise the path's second
        // node. Every branch of this method returns true, so the IDLE caller always ends its frame
        // here.
        if (pnode.Count == 1)
        {
            tgrpos = PlayerControl.instance.mainplayer.transform.position;
        }
        else
        {
            tgrpos = pnode[1].gameObject.transform.position;
        }
        tgrpos.y = this.gameObject.transform.position.y;
        gotostage(AIState.TRACEING);
        alramicon.gameObject.SetActive(false);
        anim.Play(namepuffix + "Run");
        return true;
    }
    /// <summary>
    /// Alarm starts only once alramtime has run out: it replays the icon tween, plays Discovery and
    /// sets 5 s, whose first second freezes UpdateObj. The alert sound plays only if the icon was
    /// hidden.
    /// </summary>
    void Alram()
    {
        if(alramtime <=0)
        {
            if(!alramicon.gameObject.active)
            {
                MajorAudio.Playsfx(PlayerControl.instance.gameObject, "SFX/MainGame/alert");
            }
            alramicon.gameObject.SetActive(true);
            alramicon.ResetToBeginning();
            alramicon.Play();
            alramtime = 5f;
            anim.Play(namepuffix + "Discovery");
        }
        
    }

    /// <summary>
    /// Returns false only when no path within runaway exists or either grid is missing; otherwise
    /// it commits to an escape and returns true.
    /// </summary>
    bool FindRunningGrid()
    {
        MazeGrid thisgrid = GetCurrentGrid();
        List<Path_node> path = isFindEnemy(runaway);
        Player player = PlayerControl.instance.mainplayer.GetComponent<Player>();
        MazeGrid playergrid = player.GetCurrentGrid();
        if (path == null || thisgrid == null || playergrid == null)   return false;
        List < MazeGrid > neighbours = GetAllExsitpath(thisgrid);
        // Removing its own cell keeps it from being picked as the escape target; Remove does
        // nothing if the cell is absent.
        neighbours.Remove(thisgrid);
        bool cornered = true;
        for (int i = 0; i < neighbours.Count; i++)
        {
            // The first open neighbour not on the path toward the player becomes the target.
            if (path.Contains(neighbours[i]) == false)
            {

                tgrpos = neighbours[i].gameObject.transform.position;
                tgrpos.y = this.gameObject.transform.position.y;
                Debug.Log("pathfind");
                cornered = false;
                break;
            }
        }
        // Every open neighbour lies on the path, as in a dead end whose only exit faces the
        // player, so it teleports instead of running.
        if (cornered)//not path to run
        {
            //smoke 
            psmoke.transform.parent = null;
            psmoke.transform.position = this.gameObject.transform.position;
            psmoke.Play();
            // 2 is already at or below 4, so this alarm never freezes UpdateObj; it only hides the
            // icon and replays Walk for 2 s.
            alramtime = 2f;
            RandomPositionNearPlayer();
            psmoke2.transform.parent = null;
            psmoke2.transform.position = this.gameObject.transform.position;
            psmoke2.Play();
            gotostage(AIState.IDLE);

            return true;
        }
        gotostage(AIState.RUNAWAY);
        anim.Play(namepuffix + "Run");
        Alram();
        return true;

    }

    public override void UpdateObj(float dt)
    {
        // Above 4 the frame ends here, holding the NPC still for the first second of a 5 s alarm;
        // from 4 down each frame replays Walk unless attacking and hides the icon.
        if(alramtime >0)
        {
            alramtime -= dt;
            if(alramtime<=4)
            {
                if(state != AIState.ATTACKING)
                {
                    anim.Play(namepuffix+ "Walk");
                }
               
                alramicon.gameObject.SetActive(false);
            }
            if(alramtime >4)
            {
                return;
            }
           
        }

        if (state == AIState.IDLE)
        {
            if(state == AIState.IDLE)
            {
                List<Path_node> pnodelist = isFindPlayer();
                if(pnodelist != null)
                {
                    if (goTraceing(pnodelist))
                    {
                        return;
                    }
                }
            }


            MazeGrid thisgrid = GetCurrentGrid();
            Player player = PlayerControl.instance.mainplayer.GetComponent<Player>();
            MazeGrid playergrid = player.GetCurrentGrid();
            if (thisgrid == null || playergrid == null) return;
            int dir = RandomAExsitPath(thisgrid);
            thisgrid = thisgrid.GetNeighbourGrid((WALLDIRECTION)dir);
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
        else if (state == AIState.PARTOL || state == AIState.TRACEING)
        {
            Vector3 currentposition = this.gameObject.transform.position;
            Vector3 ndir = tgrpos - currentposition;
            float distance = ndir.magnitude;
            // Unlike the turning NPCs, this one steps first and faces its direction at once, with
            // no easing.
            float step = speed * dt;
            if (state == AIState.TRACEING)
            {
                step = Attackspeed * dt;
                if (PlayerControl.instance.mainplayer.HasEffect(StateEffect.EFFECTTYPE.HIDDEN))
                {
                    this.state = AIState.IDLE;
                    return;
                }
                Vector3 dirtoplayer = PlayerControl.instance.mainplayer.transform.position - this.gameObject.transform.position;
                // Arms the DeadZone for 0.5 and holds the attack for at least attackstrag; the
                // return skips movement this frame.
                if (dirtoplayer.magnitude < 0.75)
                {
                    anim.Play(namepuffix + "Attack");
                    gotostage(AIState.ATTACKING);
                    dz.setactive(0.5f);
                    MajorAudio.Playsfx(this.gameObject, "SFX/MainGame/NPC004attack");
                    t = attackstrag;
                    return;
                }

            }
            else if (state == AIState.PARTOL)
            {
                
                List<Path_node> pnodelist = isFindPlayer();
                if (pnodelist != null)
                {
                    // The new move starts next frame, from where it stands now.
                    goTraceing(pnodelist);
                    return;
                }
            }


            if (distance >= step)
            {
                this.gameObject.transform.position = new Vector3((currentposition.x * (distance - step) + tgrpos.x * step) / distance, currentposition.y, (currentposition.z * (distance - step) + tgrpos.z * step) / distance);


                float dirx = ndir.x;
                float dirz = -ndir.z;
                float rad = Mathf.Atan2(dirz, dirx);
                angle = rad * 180 / Mathf.PI + 90;

                this.gameObject.transform.rotation = Quaternion.Euler(new Vector3(0, this.angle, 0));
            }
            else
            {
                // Arrival snaps onto tgrpos and returns to IDLE in both patrol and chase, so the
                // next frame re-runs isFindPlayer.
                this.gameObject.transform.position = tgrpos;
                gotostage(AIState.IDLE);
            }
            icon.transform.eulerAngles = new Vector3(90, 0, 0);
        }
        else if (state == AIState.ATTACKING)
        {
            t -= dt;
            // Leaves the attack only when both the minimum time and the Attack animation have
            // finished.
            if (t < 0 && !anim.IsPlaying(namepuffix + "Attack"))
            {
                gotostage(AIState.IDLE);
            }
            dz.UpdateObj(dt);
        }
        else if(state == AIState.RUNAWAY)
        {
            Vector3 currentposition = this.gameObject.transform.position;
            Vector3 ndir = tgrpos - currentposition;
            float distance = ndir.magnitude;
            // Flight uses RunningSpeed and does not re-check the player; reaching the escape cell
            // returns to IDLE.
            float step = RunningSpeed * dt;
            
            if (distance >= step)
            {
                this.gameObject.transform.position = new Vector3((currentposition.x * (distance - step) + tgrpos.x * step) / distance, currentposition.y, (currentposition.z * (distance - step) + tgrpos.z * step) / distance);


                float dirx = ndir.x;
                float dirz = -ndir.z;
                float rad = Mathf.Atan2(dirz, dirx);
                angle = rad * 180 / Mathf.PI + 90;

                this.gameObject.transform.rotation = Quaternion.Euler(new Vector3(0, this.angle, 0));
            }
            else
            {
                this.gameObject.transform.position = tgrpos;
                gotostage(AIState.IDLE);
            }
            icon.transform.eulerAngles = new Vector3(90, 0, 0);
        }
    }
}
