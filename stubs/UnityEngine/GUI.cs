// Stand-in for Unity's immediate-mode GUI: GUI.Button reports a click the host or a test asked for.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class GUI
    {
        static readonly List<string> clicks = new List<string>();

        // True when a click on a button with this text is pending; the first matching call takes it.
        public static bool Button(Rect position, string text)
        {
            return clicks.Remove(text);
        }

        public static void Click(string text)
        {
            clicks.Add(text);
        }

        internal static void Reset()
        {
            clicks.Clear();
        }
    }
}
