/*
 * Runs a boss that first plays a dialogue sequence and then keeps casting ground attacks at the
 * player. UpdateObj is called with a frame time. Until the first dialogue line has been shown, it
 * only opens the dialogue bubble. After that it runs a state machine that goes IDLE, IDLEWAIT,
 * TRACEING, ATTACKING and back to IDLE; STRAG blinks the model for three seconds, and DIE stops
 * all attacks and shows the next line. The counter lv is shared by popUpbubble, switchhead and
 * StartLvEvent, and each shown line pauses the maze.
 */
using UnityEngine;

public class Boss01 : NPC
{
    /// <summary>
    /// Dialogue step counter: 0 means the opening bubble has not been shown yet; each shown line
    /// advances it by one, and switchhead picks speaker and camera from it.
    /// </summary>
    private int lv = 0;
    /// <summary>
    /// Bubble that shows the current dialogue line; StartLvEvent reads null here as meaning the
    /// tutorial popup is showing instead.
    /// </summary>
    private EventPopUp epop;
    /// <summary>
    /// Tutorial popup opened partway through the dialogue by popUpTutorial; StartLvEvent destroys
    /// it on its next call while epop is null.
    /// </summary>
    private EventPopUp etutorial;
    /// <summary>
    /// Chooses the dialogue text, the speaker layout in switchhead and the attack pattern; Start
    /// sets it from the zone only on level 24, so everywhere else it stays 0.
    /// </summary>
    private int bossid;
    public ParticleSystem castps;
    public ParticleSystem smokeps;
    public GameObject bossmodel;
    public Vector3 targetpos;
    public BossAttackArea[] attarea;

    /// <summary>
    /// Seconds an attack area telegraphs before it strikes; TRACEING also lasts this long, so the
    /// cast animation ends about when the strike lands.
    /// </summary>
    public float bosscasting = 3f;
    /// <summary>
    /// Rest time in IDLE between attacks, loaded into t when an attack ends.
    /// </summary>
    public float bossidea = 2f;
    public float bossattackdelay = 2f;
    /// <summary>
    /// Countdown shared by IDLE, IDLEWAIT and TRACEING; its starting value of 1 makes the first
    /// attack come one second after combat begins.
    /// </summary>
    private float t = 1f;
    /// <summary>
    /// Blink time left in STRAG; it is reset to 3 when it runs out, so each STRAG lasts the same
    /// length.
    /// </summary>
    private float stragtime = 3f;
    private float multihitdelay = 0.5f;
    /// <summary>
    /// Index into attarea of the next strike for boss 2; no strikes are placed after index 2.
    /// </summary>
    private int currenthit;
    /// <summary>
    /// Grid that boss 2 struck last; it is cleared at each new cast, so the first strike lands on
    /// the player's grid.
    /// </summary>
    private MazeGrid hitgrid;

    private void popUpTutorial(int boss)
    {

        // Prefab names count from one: boss 0 loads popup_boss1.
        GameObject prefab = (GameObject)Resources.Load("prefabs/event/popup_boss" + (boss + 1));
        GameObject obj = NGUITools.AddChild(EventControl.instance.root, prefab);
        etutorial = obj.GetComponentInChildren<EventPopUp>();
        etutorial.callbackobj = this.gameObject;
        etutorial.autodes = false;
        MazeGenerator.instance.Pause(true);
    }


    private void popUpbubble(int zone)
    {
        // A null result means there is no line at this index; then no bubble is created and lv
        // stays the same.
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

            // switchhead runs before lv++ so that it sees the index of the line just placed in the
            // bubble.
            switchhead();
            lv++;
            MazeGenerator.instance.Pause(true);

        }
    }

    public override void UpdateObj(float dt)
    {
        // Holds combat back until the opening line has been shown; this branch repeats every frame
        // for as long as no line exists at index 0.
        if (lv == 0)
        {
            popUpbubble(bossid);
            if (epop != null)
            {
                // Raises the opening bubble 150 units above the position the prefab gives it.
                epop.transform.localPosition = epop.transform.localPosition + new Vector3(0, 150, 0);
            }
            return;
        }

        // Attack areas are ticked in every state, so a telegraph already running still finishes
        // its countdown and strike.
        for (int i = 0; i < attarea.Length; i++)
        {
            if (attarea[i].active)
            {
                attarea[i].UpdateObj(dt);
            }
        }

        if (state == AIState.DIE)
        {
            // Stop sets each area's delay below zero, which cancels any pending strike.
            for (int i = 0; i < attarea.Length; i++)
                attarea[i].Stop();

            anim.Stop();
            castps.Stop();
            popUpbubble(bossid);
        }
        else if (state == AIState.STRAG)
        {
            for (int i = 0; i < attarea.Length; i++)
                attarea[i].Stop();
            anim.Stop();
            castps.Stop();
            if (stragtime > 0)
            {
                stragtime -= dt;
                if (stragtime <= 0f)
                {
                    bossmodel.SetActive(true);
                    stragtime = 3f;
                    state = AIState.IDLE;
                    return;
                }
                // Truncating stragtime times four and taking its parity toggles the model every
                // 0.25 seconds: 2.9 gives 11, which is odd, so the model hides; 2.7 gives 10,
                // which is even, so it shows.
                int modt = (int)(stragtime * 4f) % 2;
                if (modt == 0)
                    bossmodel.SetActive(true);
                else
                    bossmodel.SetActive(false);
            }
        }
        else if (state == AIState.IDLE)
        {
            FaceTo(PlayerControl.instance.mainplayer.transform.position);
            t -= dt;
            if (t < 0)
            {
                Vector3 dir = PlayerControl.instance.mainplayer.transform.position - this.gameObject.transform.position;
                // If the player is more than 3 units away, the boss jumps near the player with
                // smoke before it casts.
                if (dir.magnitude > 3)
                {
                    RandomPositionNearPlayer();

                    smokeps.Play();
                }

                // Boss 2 casts nothing here; its strikes are placed one at a time during TRACEING.
                if (bossid == 2)
                {
                }
                else
                {

                    attarea[0].gameObject.SetActive(true);
                    // Unparenting keeps the area at the world position where it is placed, so
                    // later boss moves do not drag it off the target.
                    attarea[0].gameObject.transform.parent = null;
                    // Uses the player's x and z at height 0.12, just above the floor.
                    Vector3 pos = new Vector3(PlayerControl.instance.mainplayer.transform.position.x, 0.1f, PlayerControl.instance.mainplayer.transform.position.z) + new Vector3(0, 0.02f, 0f);
                    attarea[0].gameObject.transform.position = pos;
                    attarea[0].StartAttack(bosscasting, bossid);

                }
                castps.Play();
                MajorAudio.Playsfx(this.gameObject, "SFX/Effect/Boss_Casting");



                // Half a second of wind-up in IDLEWAIT before the cast proper.
                t = 0.5f;
                state = AIState.IDLEWAIT;
                anim.Play("Boss_Attack_In");
            }
        }
        else if (state == AIState.IDLEWAIT)
        {
            t -= dt;
            if (t < 0f)
            {
                t = bosscasting;
                state = AIState.TRACEING;
                hitgrid = null;

                currenthit = 0;
            }
        }
        else if (state == AIState.TRACEING)
        {

            t -= dt;
            multihitdelay -= dt;
            // Turns toward attarea[0] for every boss, boss 2 included.
            FaceTo(attarea[0].gameObject.transform.position);
            if (bossid == 2)
            {
                int i = currenthit;
                // Places at most three strikes, indices 0 to 2, each 0.5 seconds after the
                // previous one; each telegraphs for 0.4 of bosscasting, which is 1.2 seconds with
                // the default of 3.
                if (multihitdelay < 0 && currenthit <= 2)
                {

                    attarea[i].gameObject.SetActive(true);
                    attarea[i].gameObject.transform.parent = null;
                    Vector3 pos = Vector3.zero;
                    // The first strike lands on the player's grid. If the player is still on the
                    // grid struck last, the next strike goes to a random neighbour through an open
                    // path; otherwise it follows the player to the new grid.
                    if (hitgrid == null)
                    {
                        hitgrid = PlayerControl.instance.mainplayer.GetCurrentGrid();
                        pos = hitgrid.transform.position + new Vector3(0, 0.02f, 0f);
                    }
                    else if (hitgrid == PlayerControl.instance.mainplayer.GetCurrentGrid())
                    {
                        hitgrid = hitgrid.GetNeighbourGrid((WALLDIRECTION)hitgrid.RandomAExsitPath());
                        pos = hitgrid.transform.position + new Vector3(0, 0.02f, 0f);
                    }
                    else
                    {
                        hitgrid = PlayerControl.instance.mainplayer.GetCurrentGrid();
                        pos = hitgrid.transform.position + new Vector3(0, 0.02f, 0f);
                    }
                    attarea[i].gameObject.transform.position = pos;
                    attarea[i].StartAttack(bosscasting * 0.4f, bossid);
                    currenthit++;
                    multihitdelay = 0.5f;
                }
            }
            // Keeps the cast looping once Attack_In or an earlier loop has finished.
            if (!anim.isPlaying)
            {
                anim.Play("Boss_Attack_Loop");
            }
            if (t < 0f)
            {
                castps.Stop();
                anim.Play("Boss_Attack_Out");
                state = AIState.ATTACKING;
            }
        }
        else if (state == AIState.ATTACKING)
        {

            // ATTACKING lasts a single frame: it only loads the rest time and goes back to IDLE.
            t = bossidea;
            state = AIState.IDLE;
        }
    }
    /// <summary>
    /// Turns on the left head icon and moves the camera to the player's camera position, or turns
    /// on the right (boss) icon and moves the camera over the boss, choosing by bossid and lv. Boss
    /// 0 gets the left icon at steps 0 and 2, boss 1 only at step 0, and boss 2 at steps 2 and 4
    /// with no z offset. Any other id changes nothing, and the method always returns false.
    /// </summary>
    private bool switchhead()
    {
        if (bossid == 0)
        {
            if (lv == 0 || lv == 2)
            {
                epop.headiconL.gameObject.SetActive(true);
                epop.headiconR.gameObject.SetActive(false);
                PlayerControl.instance.mainplayercam.transform.position = PlayerControl.instance.getPlayerCamPos() + new Vector3(0f, 0.5f, 0.2f);
            }
            else
            {
                epop.headiconL.gameObject.SetActive(false);
                epop.headiconR.gameObject.SetActive(true);
                PlayerControl.instance.mainplayercam.transform.position = this.gameObject.transform.position + PlayerControl.instance.camoffset + new Vector3(0f, 0.5f, 0.2f);
            }
        }
        if (bossid == 1)
        {
            if (lv == 0)
            {
                epop.headiconL.gameObject.SetActive(true);
                epop.headiconR.gameObject.SetActive(false);
                PlayerControl.instance.mainplayercam.transform.position = PlayerControl.instance.getPlayerCamPos() + new Vector3(0f, 0.5f, 0.2f);
            }
            else
            {
                epop.headiconL.gameObject.SetActive(false);
                epop.headiconR.gameObject.SetActive(true);
                PlayerControl.instance.mainplayercam.transform.position = this.gameObject.transform.position + PlayerControl.instance.camoffset + new Vector3(0f, 0.5f, 0.2f);
            }
        }
        if (bossid == 2)
        {
            if (lv == 2 || lv == 4)
            {
                epop.headiconL.gameObject.SetActive(true);
                epop.headiconR.gameObject.SetActive(false);
                PlayerControl.instance.mainplayercam.transform.position = PlayerControl.instance.getPlayerCamPos() + new Vector3(0f, 0.5f, 0f);
            }
            else
            {
                epop.headiconL.gameObject.SetActive(false);
                epop.headiconR.gameObject.SetActive(true);
                PlayerControl.instance.mainplayercam.transform.position = this.gameObject.transform.position + PlayerControl.instance.camoffset + new Vector3(0f, 0.5f, 0.2f);
            }
        }
        return false;
    }

    /// <summary>
    /// Moves the dialogue on by one step. If epop is null, the tutorial popup is what is showing,
    /// so it is closed and play resumes. An empty line marks where the tutorial belongs: the bubble
    /// is destroyed, that entry is skipped and the tutorial opens. Any other line reuses the
    /// bubble, and a null line ends the dialogue, clears the boss from BossUI and calls Delete.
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
            // Clearing epop makes the next call close the tutorial rather than touch a destroyed
            // bubble.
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
