// Stand-in for NGUI: UIDragObject, holds the transform its drags would move.
using UnityEngine;

public class UIDragObject : MonoBehaviour
{
    public Transform target;
}
