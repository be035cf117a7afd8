/// <summary>
/// Playable characters. The name builds file and animation names ("CHA005_Idle1"), the number
/// builds prefab and prefs keys ("Player5", "character5").
/// </summary>
public enum PLAYERID
{
    CHA001 = 1,
    CHA002 = 2,
    CHA003 = 3,
    CHA004 = 4,
    CHA005 = 5,
    CHA006 = 6,
    CHA007 = 7,
    CHA008 = 8,
}

/// <summary>
/// Head items; the number builds the prefab name "CL_{n}". 0 is the empty slot.
/// </summary>
public enum EQ_HEAD
{
    CL_NONE = 0,
    CL_2 = 2,
    CL_7 = 7,
    CL_8 = 8,
    CL_9 = 9,
    CL_10 = 10,
    CL_11 = 11,
    CL_12 = 12,
    CL_13 = 13,
    CL_15 = 15,
    CL_20 = 20,
    CL_21 = 21,
    CL_22 = 22,
}

/// <summary>
/// Cloth items; the number builds the prefab name "EQ_{n}". 0 is the empty slot.
/// </summary>
public enum EQ_CLOTH
{
    EQ_NONE = 0,
    EQ_1 = 1,
    EQ_2 = 2,
    EQ_3 = 3,
    EQ_4 = 4,
    EQ_5 = 5,
    EQ_6 = 6,
    EQ_7 = 7,
    EQ_8 = 8,
    EQ_9 = 9,
}

/// <summary>
/// Equipment effects; the value indexes Equipment.effetcolddown, so it stays below 32.
/// </summary>
public enum EQ_EFFECT
{
    EQ_EFFECT_2 = 2,
    EQ_EFFECT_7 = 7,
    EQ_EFFECT_8 = 8,
    EQ_EFFECT_9 = 9,
    EQ_EFFECT_10 = 10,
    EQ_EFFECT_11 = 11,
    EQ_EFFECT_12 = 12,
    EQ_EFFECT_13 = 13,
    EQ_EFFECT_15 = 15,
    EQ_EFFECT_20 = 20,
    EQ_EFFECT_21 = 21,
    EQ_EFFECT_22 = 22,
    EQ_EFFECT_25 = 25,
    EQ_EFFECT_26 = 26,
    EQ_EFFECT_27 = 27,
    EQ_EFFECT_29 = 29,
    EQ_EFFECT_30 = 30,
    EQ_EFFECT_31 = 31,
}

/// <summary>
/// Sides of a maze cell, indexing MazeGrid.wall; NONE is the fifth mazetrap slot.
/// </summary>
public enum WALLDIRECTION
{
    UPPER = 0,
    LOWER = 1,
    LEFT = 2,
    RIGHT = 3,
    NONE = 4,
}

/// <summary>
/// Quarter slots of a cell, indexing MazeGrid.mazetrap; FAIL is MazeGrid's "no free slot".
/// </summary>
public enum TRAPPOSTION
{
    FAIL = -1,
    UL = 0,
    UR = 1,
    LL = 2,
    LR = 3,
}

/// <summary>
/// Zones; resource folders are numbered from 1 ("zone1"). MAX stands for every zone.
/// </summary>
public enum MAZEZONE
{
    PLAIN = 0,
    ICECAVE = 1,
    LAVACAVE = 2,
    DARKFOREST = 3,
    MAX,
}

public enum MAZEMODE
{
    PLAY = 0,
    EDITOR,
}

public enum GENSTATE
{
    NONE = 0,
    FINISH,
}

public enum MOTIONSTATE
{
    IDLE = 0,
    START,
    RUNNING,
    FINISH,
}

public enum MOTIONTYPE
{
    Linear = 0,
    Ease,
}

public enum MISSION_TARGET
{
    ACTIVETRAP,
    COLLECTCHEST,
    COLLECTCOIN,
    CONTROLMOVE,
    JUMPTHOUGHWALL,
    KILLBOSS,
    LIMITEDTIME,
    STAR,
    TAKEEFFECT,
    TRACE,
    TRACEING,
    TRAPMONSTER,
    USEITEM,
    USESKILL,
}

/// <summary>
/// Subjects and objects of mission events. MissionControl matches MTS_NONE (0) with anything.
/// </summary>
public enum MT_SUBTARGET
{
    MTS_NONE = 0,
    MTS_PLAYER001,
    MTS_PLAYER002,
    MTS_PLAYER003,
    MTS_PLAYER004,
    MTS_PLAYER005,
    MTS_NPC001A,
    MTS_NPC002A,
    MTS_NPC003A,
    MTS_NPC004A,
    MTS_NPC005A,
    MTS_NPC006A,
    MTS_NPC007A,
    MTS_NPC008A,
    MTS_NPC009A,
    MTS_NPC010A,
    MTS_BOSSHEAD1,
    MTS_BOSSHEAD2,
    MTS_TRAP004,
    MTS_TRAP007,
    MTS_TRAP008,
    MTS_TRAP011,
    MTS_TRAP023,
    MTS_TRAP025,
    MTS_TRAP029,
    MTS_TRAP030,
    MTS_TRAP035,
    MTS_OB100,
    MTS_OB101,
    MTS_SKILLC4,
    MTS_SKILLC5,
    MTS_ALARM,
    MTS_CHEST,
    MTS_CLOCK,
    MTS_COIN,
    MTS_CONTORL,
    MTS_DEFENCE,
    MTS_ITEMOBJ,
    MTS_ITEMS,
    MTS_ITEMSUB,
    MTS_STAR,
}

/// <summary>
/// Achievements; reported as "ACH{n:000}" and keyed in prefs as "Achievement{n}".
/// </summary>
public enum ACHIEVEMENTID
{
    ACH001 = 1,
    ACH002,
    ACH003,
    ACH004,
    ACH005,
    ACH006,
    ACH007,
    ACH008,
    ACH009,
    ACH010,
    ACH011,
    ACH012,
    ACH013,
    ACH014,
    ACH015,
    ACH016,
    ACH017,
    ACH018,
    ACH019,
    ACH020,
    ACH021,
    ACH022,
    ACH023,
    ACH024,
    ACH025,
    ACH026,
    ACH027,
    ACH028,
    ACH029,
    ACH030,
    ACH031,
    ACH032,
}

/// <summary>
/// One-time popup events, stored in prefs as "EVENTID{n}".
/// </summary>
public enum POPUPEVENT
{
    EVENT_USESKILL = 0,
}

/// <summary>
/// Request method of a raw HTTP request parsed by ReceiveData.
/// </summary>
public enum HttpMethod
{
    GET,
    POST,
}
