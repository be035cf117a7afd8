using UnityEngine;

/// <summary>
/// Debug messages from the social and input code, written to the log.
/// </summary>
public static class DebugText
{
    public static void Log(string text)
    {
        Debug.Log(text);
    }
}
