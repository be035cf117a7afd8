// Stand-in for NGUI: UIAtlas, the sprite sheet a UISprite names (a plain component here).
using UnityEngine;

public class UIAtlas : MonoBehaviour
{
}
