// Stand-in for Unity's 2D collider: the lucky wheel's nails only switch it off.
namespace UnityEngine
{
    public class Collider2D : Behaviour { }
}
