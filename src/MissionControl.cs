/*
 * Builds the current level's mission goals from a Resources prefab, lays them out as rows on
 * Targetpanel, and routes game events to them. init loads and sorts the goals;
 * SendMissionTargetAdd, SendMissionTargetAddItem and SendMissionTargetDone find matching goals and
 * change their counters. UpdategoalResult is polled with a frame time to ask whether every
 * top-level goal is met, and it ends the level when a time limit runs out. A goal that names a
 * parenttarget only takes progress while that parent is met.
 */
using UnityEngine;
using System.Collections.Generic;

public class MissionControl : MonoBehaviour
{
    public enum GOALTYPE
    {
        /// <summary>
        /// VAL1, VAL2 and VAL3 all have the value 0, so USECAVE is 1 and the values climb from
        /// there up to MAX.
        /// </summary>
        VAL1,
        VAL2 = 0,
        VAL3 = 0,
        USECAVE,
        ENEMYPATROL,
        ENEMYATTACK,
        ENEMYTRACE,
        OPENBOX,
        USEDEFENCE,
        USEDTRAP,
        USESPEEDUP,
        BREAKDEFENCE,
        OPENDOOR,
        TRAPENEMY,
        KILLBOSS,
        MAX,
    };

    public static MissionControl instance = null;
    public GameObject Targetpanel;

    MissionGoal currenttable;

    /// <summary>
    /// init fills this list in prefab child order, and SortTarget and the Send methods walk it in
    /// that order. init only appends to it.
    /// </summary>
    public List<MissionTarget> mstarget = new List<MissionTarget>();

    public static MT_SUBTARGET GetPlayerSub(PLAYERID playerid)
    {
        // Any id other than CHA001 to CHA005 falls back to MTS_PLAYER001.
        MT_SUBTARGET target = MT_SUBTARGET.MTS_PLAYER001;

        if (playerid == PLAYERID.CHA001)
            target = MT_SUBTARGET.MTS_PLAYER001;
        else if (playerid == PLAYERID.CHA002)
            target = MT_SUBTARGET.MTS_PLAYER002;
        else if (playerid == PLAYERID.CHA003)
            target = MT_SUBTARGET.MTS_PLAYER003;
        else if (playerid == PLAYERID.CHA004)
            target = MT_SUBTARGET.MTS_PLAYER004;
        else if (playerid == PLAYERID.CHA005)
            target = MT_SUBTARGET.MTS_PLAYER005;

        return target;
    }

    public static MT_SUBTARGET GetMonsterSub(NPC.NPCID npcid)
    {
        // NPC ids without a case fall back to MTS_NPC001A.
        MT_SUBTARGET target = MT_SUBTARGET.MTS_NPC001A;

        if (npcid == NPC.NPCID.NPC001A)
            target = MT_SUBTARGET.MTS_NPC001A;
        else if (npcid == NPC.NPCID.NPC002A)
            target = MT_SUBTARGET.MTS_NPC002A;
        else if (npcid == NPC.NPCID.NPC003A)
            target = MT_SUBTARGET.MTS_NPC003A;
        else if (npcid == NPC.NPCID.NPC004A)
            target = MT_SUBTARGET.MTS_NPC004A;
        else if (npcid == NPC.NPCID.NPC005A)
            target = MT_SUBTARGET.MTS_NPC005A;
        else if (npcid == NPC.NPCID.NPC006A)
            target = MT_SUBTARGET.MTS_NPC006A;
        else if (npcid == NPC.NPCID.NPC007A)
            target = MT_SUBTARGET.MTS_NPC007A;
        else if (npcid == NPC.NPCID.NPC008A)
            target = MT_SUBTARGET.MTS_NPC008A;
        else if (npcid == NPC.NPCID.NPC009A)
            target = MT_SUBTARGET.MTS_NPC009A;
        else if (npcid == NPC.NPCID.NPC010A)
            target = MT_SUBTARGET.MTS_NPC010A;
        return target;
    }

    public void Awake()
    {
        instance = this;
    }
    public void init()
    {
        MAZEZONE zone = (MAZEZONE)GameData.currentZone;

        // Without a panel, or without a prefab for this zone and level, the list stays empty and
        // UpdategoalResult returns false.
        if (Targetpanel == null)
        {
            return;
        }

        int zoneNumber = GameData.currentZone + 1;
        int levelNumber = GameData.currentlv + 1;

        // Both indices are zero-based, so zone 0, level 4 loads
        // prefabs/TargetSystem/Zone1/Target5.
        UnityEngine.Object prefab = Resources.Load("prefabs/TargetSystem/Zone" + zoneNumber + "/Target" + levelNumber);
        if (prefab == null)
        {
            return;
        }

        GameObject targetSet = (GameObject)GameObject.Instantiate(prefab);

        MissionTarget[] targets = targetSet.GetComponentsInChildren<MissionTarget>();

        for (int i = 0; i < targets.Length; i++)
        {
            mstarget.Add(targets[i]);

            // Reparenting keeps world scale, so the local scale is reset to 1 afterwards. The
            // instantiated root object stays where it was created.
            targets[i].transform.parent = Targetpanel.transform;
            targets[i].transform.localScale = new Vector3(1f, 1f, 1f);
        }

        SortTarget();
    }

    void SortTarget()
    {
        int row = 0;

        for (int i = 0; i < mstarget.Count; i++)
        {
            // Goals flagged subTraget get no row of their own. A parent is placed only through a
            // goal whose parenttarget points to it.
            if (mstarget[i].subTraget)
            {
                continue;
            }

            if (mstarget[i].parenttarget != null)
            {
                // A goal with a parent shares a row with it: the parent sits at x=1, a cross
                // prefab at crossoffset, and the goal 50 units further right. With the default 200
                // on row 2, that gives (1,-132), (200,-132) and (250,-132).
                GameObject cross = (GameObject)GameObject.Instantiate(Resources.Load("prefabs/TargetSystem/cross"));
                cross.transform.parent = Targetpanel.transform;
                cross.transform.localScale = new Vector3(1f, 1f, 1f);
                cross.transform.localPosition = new Vector3(mstarget[i].crossoffset, row * -66f, 0f);

                mstarget[i].parenttarget.transform.localScale = new Vector3(1f, 1f, 1f);
                mstarget[i].transform.localPosition = new Vector3(mstarget[i].crossoffset + 50f, row * -66f, 0f);

                mstarget[i].parenttarget.transform.localPosition = new Vector3(1f, row * -66f, 0f);
            }
            else
            {
                mstarget[i].transform.localScale = new Vector3(1f, 1f, 1f);
                // Rows are 66 units apart going down. A goal without a parent sits at x=-35.
                mstarget[i].transform.localPosition = new Vector3(-35f, row * -66f, 0f);
            }
            row++;
        }
    }

    // Use this for initialization
    void Start()
    {
    }

    /// <summary>
    /// Returns a fixed prompt for the CN or CNS language setting, and the English text for any
    /// other language.
    /// </summary>
    public string GetTabToContinue()
    {
        Constant.Language language = GameData.GetLanguage();

        if (language == Constant.Language.CN)
        {
            return "請按螢幕繼續";
        }
        if (language == Constant.Language.CNS)
        {
            return "请按萤幕继续";
        }

        return "Tab To Continue...";
    }

    public string GetTitle()
    {
        Constant.Language language = GameData.GetLanguage();

        if (language == Constant.Language.CN)
        {
            return "目標";
        }
        if (language == Constant.Language.CNS)
        {
            return "目标";
        }
        return "Target";
    }

    public string GetContent()
    {
        return LangueControl.GetTargetContent(GameData.currentZone, GameData.currentlv);
    }

    public void SendMissionTargetAddItem(MISSION_TARGET targetType, Constant.ITEMID itemId, MT_SUBTARGET object_, int amount)
    {
        for (int i = 0; i < mstarget.Count; i++)
        {
            if (mstarget[i].type == targetType)
            {
                // ITEM_NONE acts as a wildcard on either side, as MTS_NONE does for the object.
                // The subject is not compared in this overload.
                if ((mstarget[i].itemidsub == itemId || itemId == Constant.ITEMID.ITEM_NONE || mstarget[i].itemidsub == Constant.ITEMID.ITEM_NONE))
                {
                    if (mstarget[i].mobject == object_ || object_ == MT_SUBTARGET.MTS_NONE ||mstarget[i].mobject == MT_SUBTARGET.MTS_NONE)
                    {
                        // CheckState(0f) evaluates the parent without moving a LIMITEDTIME
                        // countdown, though it does rewrite the parent's label. Progress sent
                        // while the parent is unmet is dropped, not held back.
                        if (mstarget[i].parenttarget != null && mstarget[i].parenttarget.CheckState(0f))
                            mstarget[i].Add(amount);
                        else if (mstarget[i].parenttarget == null)
                            mstarget[i].Add(amount);
                    }
                }
            }
        }
    }

    public void SendMissionTargetAdd(MISSION_TARGET targetType, MT_SUBTARGET subject_, MT_SUBTARGET object_)
    {
        SendMissionTargetAdd(targetType, subject_, object_, 1);
    }
    /// <summary>
    /// Matches goals on type, object and subject, with 0 treated as a wildcard, and adds amount to
    /// each one that passes the parent check.
    /// </summary>
    public void SendMissionTargetAdd(MISSION_TARGET targetType, MT_SUBTARGET subject_, MT_SUBTARGET object_, int amount)
    {
        for (int i = 0; i < mstarget.Count; i++)
        {
            if (mstarget[i].type == targetType)
            {
                if ( mstarget[i].mobject == object_ || object_ == MT_SUBTARGET.MTS_NONE || mstarget[i].mobject == MT_SUBTARGET.MTS_NONE)
                {
                    if (mstarget[i].msubject == subject_ || subject_ == MT_SUBTARGET.MTS_NONE || mstarget[i].msubject == MT_SUBTARGET.MTS_NONE)
                    {
                        if (mstarget[i].parenttarget != null && mstarget[i].parenttarget.CheckState(0f))
                            mstarget[i].Add(amount);
                        else if (mstarget[i].parenttarget == null)
                            mstarget[i].Add(amount);
                    }
                }
            }
        }
    }
    public void SendMissionTargetDone(MISSION_TARGET targetType, MT_SUBTARGET subject_, MT_SUBTARGET object_)
    {
        SendMissionTargetDone(targetType, subject_, object_, 1);
    }
    /// <summary>
    /// Same matching as the add overload, but the progress is set to amount instead of added to.
    /// </summary>
    public void SendMissionTargetDone(MISSION_TARGET targetType, MT_SUBTARGET subject_, MT_SUBTARGET object_, int amount)
    {
        for (int i = 0; i < mstarget.Count; i++)
        {
            if (mstarget[i].type == targetType)
            {
                if (mstarget[i].mobject == object_ || object_ == MT_SUBTARGET.MTS_NONE || mstarget[i].mobject == MT_SUBTARGET.MTS_NONE)
                {
                    if (mstarget[i].msubject == subject_ || subject_ == MT_SUBTARGET.MTS_NONE || mstarget[i].msubject == MT_SUBTARGET.MTS_NONE)
                    {
                        // Done overwrites the counter, so sending 0 wipes earlier progress.
                        if (mstarget[i].parenttarget != null && mstarget[i].parenttarget.CheckState(0f))
                            mstarget[i].Done(amount);
                        else if (mstarget[i].parenttarget == null)
                            mstarget[i].Done(amount);
                    }
                }
            }
        }
    }

    public bool UpdategoalResult(float dt)
    {
        // An empty list means no mission was loaded, and that reports as not met.
        if (mstarget.Count == 0)
        {
            return false;
        }

        bool allMet = true;
        for (int i = 0; i < mstarget.Count; i++)
        {
            if (!mstarget[i].subTraget)
            {
                // CheckState(dt) also advances LIMITEDTIME timers, so this method should be called
                // once per frame with that frame's time. Subtargets are not checked here, so a
                // subtarget's timer advances only through the parent call below.
                if (mstarget[i].CheckState(dt) == false)
                {
                    if (!mstarget[i].subTraget)
                        allMet = false;

                    if (mstarget[i].parenttarget != null)
                    {
                        // When a child is unmet, its parent is evaluated with the same dt, which
                        // rewrites the parent's label and advances it if it is a timer. The result
                        // is ignored.
                        mstarget[i].parenttarget.CheckState(dt);
                    }
                }
            }

            // This check runs for every goal, subtargets included, and reads val after any
            // countdown done above.
            if (mstarget[i].type == MISSION_TARGET.LIMITEDTIME)
            {
                if (mstarget[i].val <= 0)
                {
                    // The level index is zone times 25 plus level, so zone 1 level 3 gives 28. An
                    // expired timer loses the mission only if that level was never finished and
                    // play is in progress.
                    if (GameData.isLVDone((GameData.currentZone * 25) + GameData.currentlv) == false)
                    {
                        if (Ingame.MainGameManager.instance.statusCurr == Ingame.GameManager.Status.Playing)
                        {
                            Ingame.MainGameManager.instance.statusNext = Ingame.GameManager.Status.LoseMission;
                            Ingame.MainGameManager.instance.statusCurr = Ingame.GameManager.Status.End;
                        }
                    }
                }
            }
        }

        // True only when every goal not flagged subTraget returned true from CheckState in this
        // call.
        return allMet;
    }
}

public class MissionGoal : ScriptableObject
{
    protected int i;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }
}
