using UnityEngine;

/// <summary>
/// One zone of the world map (prefabs/Map/zone_{n}). door[i] is the door of level i, named
/// "door_{i+1}"; MapControl finds the child "character" and its MotionObject itself.
/// </summary>
public class Map_Zone : MonoBehaviour
{
    public Map_Door[] door = new Map_Door[25];
}
