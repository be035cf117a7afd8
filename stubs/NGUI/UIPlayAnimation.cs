// Stand-in for NGUI: UIPlayAnimation, holds which clip it plays and how.
using UnityEngine;

public class UIPlayAnimation : MonoBehaviour
{
    public string clipName;
    public AnimationOrTween.EnableCondition ifDisabledOnPlay;
}
