// Stand-in for NGUI: UIRoot, holds the UI's virtual screen height.
using UnityEngine;

public class UIRoot : MonoBehaviour
{
    public int activeHeight;
}
