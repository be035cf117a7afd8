// Stand-in for NGUI: UIAnchor, holds where it would pin its object on the screen.
using UnityEngine;

public class UIAnchor : MonoBehaviour
{
    public enum Side
    {
        Center,
    }

    public Camera uiCamera;
    public Side side;
    public bool runOnlyOnce;
}
