/*
 * Marks a scene object as a path graph node, exposing its transform position and neighbour links.
 */
using UnityEngine;

namespace MainMenu
{
    public class PathNode : MonoBehaviour
    {
        public Vector3 position { get { return transform.position; } set { transform.position = value; } }
        public bool isEdge = false;
        public PathNode[] neighbours;
    }
}
