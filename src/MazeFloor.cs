using UnityEngine;

/// <summary>
/// Floor of one maze cell. It sits directly under the cell's MazeGrid and carries the "Grid"
/// tagged collider, so a raycast hit on it finds the cell as its parent.
/// </summary>
public class MazeFloor : MonoBehaviour
{
    // A freak floor keeps its own look: MazeGrid.changeNodeColor and the exit-path marker skip it.
    public bool freak = false;

    /// <summary>
    /// Zone folders are numbered from 1, so PLAIN loads "zone1/floor_zone1". Like the walls, it
    /// sets the texture on the shared material.
    /// </summary>
    public void ChangeZone(MAZEZONE zone)
    {
        int zoneNumber = (int)zone;
        zoneNumber++;
        renderer.sharedMaterial.SetTexture("_MainTex", (Texture)Resources.Load("prefabs/wall/zone" + zoneNumber + "/floor_zone" + zoneNumber));
    }
}
