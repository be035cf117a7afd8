// Stand-in for NGUI: UIInput, the text field component (the typed text lives on its UILabel).
using UnityEngine;

public class UIInput : MonoBehaviour
{
}
