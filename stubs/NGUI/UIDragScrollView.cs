// Stand-in for NGUI: UIDragScrollView, holds the scroll view its drags would move.
using UnityEngine;

public class UIDragScrollView : MonoBehaviour
{
    public UIScrollView scrollView;
}
