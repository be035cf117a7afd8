/*
 * Runs a boss that wanders the maze grid one cell at a time, chases the player once it sees them,
 * and rams in a straight line along a row or column until it hits a wall. UpdateObj, called with a
 * frame time, runs a state machine. IDLE picks the next target; PARTOL and TRACEING turn toward
 * tgrpos and move to it; TRACEING calls Ram when the player is in a clear line within five cells;
 * ATTACKING rushes along BossAttackDir. A wall trigger calls StopRam, which waits in IDLEWAIT for
 * the impact animation and then returns to IDLE. The dialogue uses the same lv counter, bubble and
 * tutorial popup as Boss01, and dialogue step 2 swaps in the second model.
 */
using UnityEngine;
using System.Collections.Generic;


public class Boss02 : NPC
{
    /// <summary>
    /// Dialogue step: 0 until the opening bubble has been shown, then advanced by one for each
    /// shown line; switchhead reads it to choose speaker, camera and model.
    /// </summary>
    private int lv = 0;
    /// <summary>
    /// Bubble for the current line; null while the tutorial popup is showing.
    /// </summary>
    private EventPopUp epop;
    /// <summary>
    /// Tutorial popup, destroyed by StartLvEvent on its next call while epop is null.
    /// </summary>
    private EventPopUp etutorial;
    private int bossid;
    public ParticleSystem castps;
    public ParticleSystem smokeps;
    /// <summary>
    /// Model shown before the transformation; switchhead deactivates it at step 2.
    /// </summary>
    public GameObject bossmodelold;
    /// <summary>
    /// Renderer of the transformed model; it is toggled for the STRAG blink and turned back on
    /// after IDLEWAIT.
    /// </summary>
    public Renderer bossmodel;
    /// <summary>
    /// Current move target, always set to the boss's own height so that movement stays horizontal.
    /// </summary>
    public Vector3 tgrpos;
    public BossAttackArea[] attarea;

    public float bosscasting = 3f;
    public float bossidea = 2f;
    public float bossattackdelay = 2f;
    /// <summary>
    /// Units per second while patrolling.
    /// </summary>
    public float speed = 1f;
    /// <summary>
    /// Units per second while chasing and while ramming.
    /// </summary>
    public float Attackspeed = 2f;
    /// <summary>
    /// Sight range: the longest path accepted from isFindEnemy, and, truncated to 4, the line
    /// distance checked in IDLE.
    /// </summary>
    public float signlength = 4.5f;

    private float stragtime = 3f;
    /// <summary>
    /// Angular speed that SmoothDampAngle carries from one frame to the next.
    /// </summary>
    private float velocity;
    private float smoothTime = 0.3f;
    /// <summary>
    /// Countdown of the ram wind-up, loaded from attackdelay in Ram.
    /// </summary>
    private float t = 1f;


    /// <summary>
    /// Seconds the boss stays still after Ram before the rush starts.
    /// </summary>
    public float attackdelay = 1f;
    /// <summary>
    /// Unit vector along one grid axis that the rush follows; Ram sets it.
    /// </summary>
    private Vector3 BossAttackDir = Vector3.zero;

    private void Awake()
    {
    }

    private void popUpTutorial(int boss)
    {

        GameObject prefab = (GameObject)Resources.Load("prefabs/event/popup_boss" + (boss + 1));
        GameObject obj = NGUITools.AddChild(EventControl.instance.root, prefab);
        etutorial = obj.GetComponentInChildren<EventPopUp>();
        etutorial.callbackobj = this.gameObject;
        etutorial.autodes = false;
        // The maze stays paused until StartLvEvent closes this popup.
        MazeGenerator.instance.Pause(true);
    }

    private void popUpbubble(int zone)
    {
        // A null line leaves epop and lv unchanged.
        string content = LangueControl.GetBossContent(zone, lv);
        if (content != null)
        {
            GameObject prefab = (GameObject)Resources.Load("prefabs/event/bubble_player");
            GameObject obj = NGUITools.AddChild(EventControl.instance.root, prefab);
            obj.transform.localScale = new Vector3(0.75f, 0.75f, 0f);
            epop = obj.GetComponentInChildren<EventPopUp>();
            epop.tutorialtext.text = content;
            epop.callbackobj = this.gameObject;
            epop.autodes = false;

            epop.headiconR.spriteName = "btn_boss_1";
            epop.headiconR.gameObject.transform.localScale = new Vector3(1.4f, 1.4f, 1.4f);

            // switchhead runs before lv++ so that it sees the index of the line just shown.
            switchhead();
            lv++;
            MazeGenerator.instance.Pause(true);
        }
    }

    /// <summary>
    /// Tells whether the player is in the boss's cell, or in the same column or row within distance
    /// cells with no wall in between. It walks from the boss's cell toward the player's and checks
    /// the wall on the facing side of each cell. For the boss at (3,2), the player at (3,5) and
    /// distance 5, it checks the upper walls of (3,2), (3,3) and (3,4), and any wall there gives
    /// false. A diagonal offset, or a gap larger than distance, also gives false.
    /// </summary>
    private bool isOnLine(int distance)
    {
        Player player = PlayerControl.instance.mainplayer.GetComponent<Player>();
        MazeGrid playergrid = player.GetCurrentGrid();
        // Also stores the boss's own cell in trapgrid, which Ram reads.
        trapgrid = this.GetCurrentGrid();

        if (playergrid.grid_x == trapgrid.grid_x && playergrid.grid_y == trapgrid.grid_y)
        {
            return true;

        }
        if (playergrid.grid_x == trapgrid.grid_x && Mathf.Abs(playergrid.grid_y - trapgrid.grid_y) <= distance)
        {
            if (playergrid.grid_y > trapgrid.grid_y)
            {
                for (int i = (int)trapgrid.grid_y; i < playergrid.grid_y; i++)
                {
                    MazeGrid newgrid = MazeGenerator.instance.GetGrid((int)playergrid.grid_x, i);

                    if (newgrid.GetUpperWall() != null)
                    {
                        return false;
                    }
                }

            }
            else if (playergrid.grid_y < trapgrid.grid_y)
            {
                // Toward lower grid_y, it checks the lower wall of each cell from the boss's cell
                // down to the one next to the player's.
                for (int i = (int)trapgrid.grid_y; i > playergrid.grid_y; i--)
                {
                    MazeGrid newgrid = MazeGenerator.instance.GetGrid((int)playergrid.grid_x, i);

                    if (newgrid.GetlowerWall() != null)
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        if (playergrid.grid_y == trapgrid.grid_y && Mathf.Abs(playergrid.grid_x - trapgrid.grid_x) <= distance)
        {
            if (playergrid.grid_x > trapgrid.grid_x)
            {
                for (int i = (int)trapgrid.grid_x; i < playergrid.grid_x; i++)
                {
                    MazeGrid newgrid = MazeGenerator.instance.GetGrid(i, (int)playergrid.grid_y);

                    if (newgrid.GetRightWall() != null)
                    {
                        return false;
                    }
                }

            }
            else if (playergrid.grid_x < trapgrid.grid_x)
            {
                // Toward lower grid_x it checks left walls, the mirror of the loop above.
                for (int i = (int)trapgrid.grid_x; i > playergrid.grid_x; i--)
                {
                    MazeGrid newgrid = MazeGenerator.instance.GetGrid(i, (int)playergrid.grid_y);

                    if (newgrid.GetLeftWall() != null)
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        return false;
    }

    public override void UpdateObj(float dt)
    {
        // Unlike Boss01 there is no return here, so the state machine below runs on the same
        // frame.
        if (lv == 0)
        {
            popUpbubble(bossid);
            if (epop != null)
            {
                epop.transform.localPosition = epop.transform.localPosition + new Vector3(0, 150, 0);
            }
        }

        if (state == AIState.IDLE)
        {
            List<Path_node> target = isFindEnemy(this.signlength);

            // Chases only when there is a path of 1 to signlength nodes and the player is also in
            // a clear straight line.
            if (target != null && target.Count >= 1 && target.Count <= signlength && isOnLine((int)signlength))
            {
                // With a single node the boss heads straight for the player; otherwise it heads
                // for the second node of the path.
                if (target.Count == 1)
                {
                    tgrpos = PlayerControl.instance.mainplayer.transform.position;
                }
                else
                {
                    tgrpos = target[1].gameObject.transform.position;
                }
                tgrpos.y = this.gameObject.transform.position.y;
                gotostage(AIState.TRACEING);
                anim.Play(namepuffix + "Run");
            }
            else
            {
                MazeGrid grid = this.GetCurrentGrid();
                Player player = PlayerControl.instance.mainplayer.GetComponent<Player>();
                MazeGrid playergrid = player.GetCurrentGrid();
                // If either cell is unknown, the boss waits for a later frame.
                if (grid == null || playergrid == null)
                {
                    return;
                }
                int newdir = RandomAExsitPath(grid);
                grid = grid.GetNeighbourGrid((WALLDIRECTION)newdir);
                // A missing neighbour costs one of up to five random jumps. Once those are used
                // up, the boss wanders to a random point within 30% of grid_size around its own
                // cell centre.
                if (grid == null)
                {
                    if (randomjumpcount < 5)
                    {
                        randomjumpcount++;

                        RandomPosition();
                        return;
                    }
                    grid = this.GetCurrentGrid();
                    tgrpos = grid.gameObject.transform.position;
                    tgrpos.y = this.gameObject.transform.position.y;
                    float offset = MazeGenerator.grid_size * 0.3f;
                    tgrpos = tgrpos + new Vector3(UnityEngine.Random.Range(-offset, offset), 0f, UnityEngine.Random.Range(-offset, offset));
                }
                else
                {
                    Vector3 dir = PlayerControl.instance.mainplayer.transform.position - this.gameObject.transform.position;
                    // More than 6 units from the player, the boss calls
                    // RandomPositionNearPlayer(2,3) instead of stepping, and it does not move this
                    // frame.
                    if (dir.magnitude > 6)
                    {
                        RandomPositionNearPlayer(2,3);
                        return;
                    }

                    tgrpos = grid.gameObject.transform.position;
                    tgrpos.y = this.gameObject.transform.position.y;
                }
                lastdir = newdir;
                gotostage(AIState.PARTOL);
                anim.Play(namepuffix + "Run");
            }
        }
        else if (state == AIState.PARTOL || state == AIState.TRACEING)
        {

            Vector3 currentpos = this.gameObject.transform.position;
            Vector3 dist = tgrpos - currentpos;

            float distance = dist.magnitude;
            float step = speed * dt;
            if (state == AIState.TRACEING)
            {
                step = Attackspeed * dt;
                // A hidden player breaks off the chase.
                if (PlayerControl.instance.mainplayer.HasEffect(StateEffect.EFFECTTYPE.HIDDEN))
                {
                    state = AIState.IDLE;
                    return;
                }

                // When the player is in a clear line within five cells, the chase turns into a ram
                // before any step is taken this frame.
                if (isOnLine(5))
                {
                    Ram();
                    return;
                }
            }
            else if (state == AIState.PARTOL)
            {
                // While patrolling, the boss keeps watching and switches to a chase as soon as a
                // short enough path appears. Unlike IDLE, it makes no clear-line check here, and a
                // one-node path aims at that node rather than at the player.
                List<Path_node> target = isFindEnemy(this.signlength);

                if (target != null && target.Count >= 1 && target.Count <= signlength)
                {
                    if (target.Count == 1)
                    {
                        tgrpos = target[0].gameObject.transform.position;
                    }
                    else
                    {
                        tgrpos = target[1].gameObject.transform.position;
                    }
                    tgrpos.y = this.gameObject.transform.position.y;
                    gotostage(AIState.TRACEING);
                    anim.Play(namepuffix + "Run");
                }
            }
            if (distance >= step)
            {
                float dx = dist.x;
                float dz = -dist.z;
                // Converts to Unity yaw. A target along +z gives atan2(-1, 0) = -90 degrees, and
                // adding 90 gives yaw 0; a target along +x gives 0, plus 90, which is yaw 90.
                float rad = Mathf.Atan2(dz, dx);
                float newangle = rad * Mathf.Rad2Deg + 90f;
                // More than 10 degrees off, the boss only turns this frame, easing the angle
                // toward the target; it moves once it is nearly lined up.
                if (Mathf.Abs(Mathf.DeltaAngle(angle, newangle)) > 10)
                {
                    angle =
                                Mathf.SmoothDampAngle(
                                    // From
                                    angle,
                                // To
                                newangle,
                                // Current velocity. NOTE! Must be a global variable, class variable or static.
                                ref velocity,
                                // Smooth time
                                smoothTime);
                    this.gameObject.transform.rotation = Quaternion.Euler(new Vector3(0, angle, 0));
                    return;
                }
                else
                {
                    angle = newangle;
                    this.gameObject.transform.rotation = Quaternion.Euler(new Vector3(0, angle, 0));
                    // Moves step along the segment by linear interpolation; e.g. distance 2, step
                    // 0.5 lands 25% of the way to tgrpos.
                    this.gameObject.transform.position = new Vector3((currentpos.x * (distance - step) + tgrpos.x * step) / distance, currentpos.y, (currentpos.z * (distance - step) + tgrpos.z * step) / distance);
                }
            }
            else
            {
                // Within one step, the boss snaps onto the target and goes IDLE, which picks the
                // next target on the following frame.
                this.gameObject.transform.position = tgrpos;
                gotostage(AIState.IDLE);
            }
            // Keeps the map icon lying flat whichever way the body turns.
            icon.transform.eulerAngles = new Vector3(90, 0, 0);
        }
        else if (state == AIState.ATTACKING)
        {
            // The rush starts only after attackdelay. From then until the wall trigger stops it,
            // each frame adds Attackspeed times dt along BossAttackDir.
            t -= dt;
            if (t <= 0)
            {
                anim.Play(namepuffix + "Rush");
                this.gameObject.transform.position = this.gameObject.transform.position + BossAttackDir * dt * this.Attackspeed;
            }

        }
        else if (state == AIState.STRAG)
        {
            castps.Stop();
            if (stragtime > 0)
            {
                stragtime -= dt;
                if (stragtime <= 0f)
                {
                    bossmodel.enabled = true;
                    stragtime = 3f;
                    state = AIState.IDLE;
                    return;
                }
                // The same blink as Boss01: the renderer toggles every 0.25 seconds until
                // stragtime runs out.
                int modt = (int)(stragtime * 4f) % 2;
                if (modt == 0)
                {
                    bossmodel.enabled = true;
                }
                else
                {
                    bossmodel.enabled = false;
                }
            }
        }
        else if (state == AIState.IDLEWAIT)
        {
            castps.Stop();

            // Stays put until the impact animation has finished, then shows the model and goes
            // back to IDLE.
            if (!anim.IsPlaying(namepuffix + "Impact_Out"))
            {
                bossmodel.enabled = true;
                state = AIState.IDLE;
                return;
            }
        }
        else if (state == AIState.DIE)
        {
            this.anim.Stop();
            this.anim.Play(namepuffix + "Died1");
            this.castps.Stop();
            // Unparenting the smoke lets it keep playing where the boss died.
            smokeps.transform.parent = null;
            smokeps.Play();
            popUpbubble(bossid);
        }

    }
    /// <summary>
    /// Contact counts only in ATTACKING. Ram sets that state before the wind-up, so touching the
    /// boss during the wind-up also hits.
    /// </summary>
    void OnTriggerStay(Collider c)
    {
        if (MazeGenerator.instance.isPause())
        {
            return;
        }
        if (c.tag.Equals("Player") && PlayerControl.instance.mainplayer.alive)
        {
            if (state == AIState.ATTACKING)
            {
                c.SendMessage("OnHit");

                return;
            }
        }

    }
    void OnTriggerEnter(Collider c)
    {
        if (MazeGenerator.instance.isPause())
        {
            return;
        }
        // A wall ends the rush; outside ATTACKING, walls are ignored.
        if (c.tag.Equals("Wall"))
        {
            if (state == AIState.ATTACKING)
            {
                StopRam();
                return;
            }
        }

    }

    /// <summary>
    /// Moves to IDLEWAIT, where UpdateObj waits for Impact_Out to finish.
    /// </summary>
    private void StopRam()
    {
        castps.Stop();
        Debug.Log("StopRam");
        gotostage(AIState.IDLEWAIT);
        anim.Play(namepuffix + "Impact_Out");

    }

    /// <summary>
    /// Starts a ram at the player. It snaps the direction to one grid axis from the difference
    /// between the two cell centres and turns the body to match: 0 or 180 degrees for a column, 90
    /// or 270 for a row. It then places the boss on its own cell centre, 0.1 above. If neither the
    /// column nor the row matches, BossAttackDir keeps its previous value.
    /// </summary>
    private void Ram()
    {

        t = attackdelay;


        anim.Play(namepuffix + "Impact_In");
        Player player = PlayerControl.instance.mainplayer.GetComponent<Player>();
        MazeGrid playergrid = player.GetCurrentGrid();
        trapgrid = this.GetCurrentGrid();

        castps.Play();

        if (playergrid.grid_x == trapgrid.grid_x)
        {

            BossAttackDir = playergrid.gameObject.transform.position - trapgrid.gameObject.transform.position;
            Debug.Log("BossAttackDirY" + BossAttackDir.z);
            // In the same cell the z difference is 0, so the ram goes toward -z.
            BossAttackDir = BossAttackDir.z > 0f ? new Vector3(0f, 0f, 1f) : new Vector3(0, 0, -1);

            this.gameObject.transform.rotation = Quaternion.Euler(new Vector3(0f, BossAttackDir.z > 0f ? 0f : 180f, 0f));
        }
        else if (playergrid.grid_y == trapgrid.grid_y)
        {

            BossAttackDir = playergrid.gameObject.transform.position - trapgrid.gameObject.transform.position;
            Debug.Log("BossAttackDirX:" + BossAttackDir.x);
            BossAttackDir = BossAttackDir.x > 0f ? new Vector3(1f, 0f, 0f) : new Vector3(-1, 0, 0);

            this.gameObject.transform.rotation = Quaternion.Euler(new Vector3(0f, BossAttackDir.x > 0f ? 90f : 270f, 0f));


        }

        this.gameObject.transform.position = trapgrid.transform.position + new Vector3(0f, 0.1f, 0f);
        gotostage(AIState.ATTACKING);
    }
    /// <summary>
    /// Steps 0 and 4 show the left icon with the camera on the player; every other step shows the
    /// boss icon with the camera over the boss. From step 2 on, the boss icon uses btn_boss_2.
    /// </summary>
    private bool switchhead()
    {
        if (lv == 0 || lv == 4)
        {
            epop.headiconL.gameObject.SetActive(true);
            epop.headiconR.gameObject.SetActive(false);
            PlayerControl.instance.mainplayercam.transform.position = PlayerControl.instance.getPlayerCamPos() + new Vector3(0f, 0.5f, 0.2f);
        }
        else
        {
            if (lv >= 2)
            {
                epop.headiconR.spriteName = "btn_boss_2";
            }
            epop.headiconL.gameObject.SetActive(false);
            epop.headiconR.gameObject.SetActive(true);
            PlayerControl.instance.mainplayercam.transform.position = this.gameObject.transform.position + PlayerControl.instance.camoffset + new Vector3(0f, 0.5f, 0.4f);
        }
        // At step 2 the boss transforms: BossUI changes its head, the old model hides, the new
        // renderer shows and smoke plays.
        if (lv == 2)
        {
            BossUI.instance.changehead();
            bossmodelold.SetActive(false);
            bossmodel.enabled=true;
            smokeps.Play();
        }

        return false;
    }



    /// <summary>
    /// Moves the dialogue on one step. With epop null, it closes the tutorial popup. An empty line
    /// swaps the bubble for the tutorial popup. Other lines reuse the bubble, and a null line ends
    /// the dialogue and calls Delete.
    /// </summary>
    private void StartLvEvent()
    {

        if (epop == null)
        {
            GameObject.DestroyObject(etutorial.gameObject);
            MazeGenerator.instance.Pause(false);
            return;
        }

        string str = LangueControl.GetBossContent(bossid, lv);
        if (str != null && str.Length == 0)
        {
            MazeGenerator.instance.Pause(false);

            GameObject.DestroyObject(epop.gameObject);
            lv++;
            popUpTutorial(bossid);
            // Clearing epop makes the next call close the tutorial.
            epop = null;
            return;
        }
        if (str != null)
        {
            switchhead();

            lv++;
            epop.tutorialtext.text = str;
            epop.callbackobj = this.gameObject;
        }
        else
        {
            BossUI.instance.boss = null;
            MazeGenerator.instance.Pause(false);
            GameObject.DestroyObject(epop.gameObject);
            Delete();
        }
    }

    // Use this for initialization
    void Start()
    {
        Debug.Log("GameData.currentlv" + GameData.currentlv);
        // Only level 24 takes its boss id from the current zone.
        if (GameData.currentlv == 24)
        {
            bossid = GameData.currentZone;

        }
    }
}
