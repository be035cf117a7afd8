// Stand-in for NGUI: UIScrollView, the scrolled area (nothing scrolls here).
using UnityEngine;

public class UIScrollView : MonoBehaviour
{
}
