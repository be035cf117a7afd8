// Stand-in for NGUI: EventDelegate, a callback a tween calls when it finishes: either a delegate,
// or (as a prefab writes it) a method named on a target component.
using System.Reflection;
using UnityEngine;

public class EventDelegate
{
    public delegate void Callback();

    public MonoBehaviour target;
    public string methodName;
    Callback callback;

    public EventDelegate()
    {
    }

    public EventDelegate(Callback call)
    {
        callback = call;
    }

    internal void Execute()
    {
        if (callback != null)
        {
            callback();
        }
        else if (target != null && !string.IsNullOrEmpty(methodName))
        {
            MethodInfo method = target.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            method.Invoke(target, null);
        }
    }
}
