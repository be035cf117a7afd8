// Stand-in for NGUI: AnimationOrTween, the option names UIPlayAnimation uses.
namespace AnimationOrTween
{
    public enum EnableCondition
    {
        DoNothing,
    }
}
