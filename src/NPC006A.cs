/*
 * Runs a wandering enemy that never looks for the player: it moves between random open neighbour
 * cells and leaves a copy of AEeffect at its position every liquidtime seconds. It keeps the
 * peitter emitter in step with its condition, stopping it on Trap, Kill and stun, pausing it with
 * the animations in Pasue, and playing it again on UnTrap and on every IDLE frame.
 */
using UnityEngine;

public class NPC006A : NPC
{
    public HoldingLiquid AEeffect;
    public ParticleSystem peitter;
    public Vector3 tgrpos;
    public DeadZone dz;
    /// <summary>
    /// Countdown to the next liquid drop; when it starts at 0, the first update already drops one.
    /// </summary>
    public float t;
    public float speed = 1;
    public float Attackspeed = 2;
    public float signlength = 4.5f;
    public float liquidtime = 1f;
    /// <summary>
    /// Sets every animation state to speed 0, or back to 1, so any custom speed becomes 1 on
    /// resume; the emitter pauses or plays to match.
    /// </summary>
    public override void Pasue(bool yesno)
    {
        if (anim != null)
        {
            foreach (AnimationState state in anim) state.speed = yesno ? 0 : 1;
        }
        if (yesno) peitter.Pause(); else peitter.Play();
    }

    public override void Trap()
    {
        acon = AICondition.TRAP;
        peitter.Stop();
    }

    public override void UnTrap()
    {
        acon = AICondition.Normal;
        peitter.Play();
        // Returning to IDLE makes the next update pick a fresh target instead of resuming the old
        // leg.
        state = AIState.IDLE;
    }

    public override void Kill(float time_)
    {
        stuntime = time_;
        acon = AICondition.DIE;
        diestagger = 0.5f;
        peitter.Stop();
    }

    public override void stun(float time_)
    {
        stuntime = time_;
        acon = AICondition.STUN;
        anim.Play(namepuffix +"Dizzy_In");
        peitter.Stop();
    }
    public override void UpdateObj(float dt)
    {
        if (updateCommonAction(dt))
        {
            return;
        }

        t -= dt;
        // At most one copy per frame, and t restarts at liquidtime rather than carrying the
        // overshoot: with liquidtime 1, a 1.2 s frame still drops one and then waits a full
        // second.
        if (t < 0)
        {
            GameObject effect = (GameObject)GameObject.Instantiate(AEeffect.gameObject);
            effect.transform.position = this.transform.position;
            t = liquidtime;
        }
        if (state == AIState.IDLE)
        {
            // Replayed on every IDLE frame, which restarts the emitter after Trap, Kill or stun
            // stopped it once the NPC is idle again.
            peitter.Play();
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
            state = AIState.PARTOL;
            anim.Play(namepuffix + "Walk");
        }

        if (state == AIState.PARTOL)
        {
            Vector3 currentposition = this.gameObject.transform.position;
            Vector3 ndir = tgrpos - currentposition;
            float distance = ndir.magnitude;
            float step = speed * dt;

            // It steps and faces the target at once, with no easing turn; a remainder shorter than
            // one step snaps onto tgrpos and returns to IDLE.
            if (distance >= step)
            {
                this.gameObject.transform.position = new Vector3((currentposition.x * (distance - step) + tgrpos.x * step) / distance, currentposition.y, (currentposition.z * (distance - step) + tgrpos.z * step) / distance);


                float dirx = ndir.x;
                float dirz = -ndir.z;
                float rad = Mathf.Atan2(dirz, dirx);
                float angle = rad * 180 / Mathf.PI + 90;

                this.gameObject.transform.rotation = Quaternion.Euler(new Vector3(0, angle, 0));
            }
            else
            {
                this.gameObject.transform.position = tgrpos;
                state = AIState.IDLE;
            }
            icon.transform.eulerAngles = new Vector3(90, 0, 0);
        }
    }
}
