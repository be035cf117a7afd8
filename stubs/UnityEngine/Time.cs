// Stand-in for Unity's Time and Debug, driven by Engine.Step.
using System;

namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
        public static int frameCount { get; internal set; }
        public static float fixedDeltaTime = 0.02f;
    }

    public static class Debug
    {
        /// <summary>Always false: it guards a free-purchase path, and nothing sets it.</summary>
        public static bool isDebugBuild { get { return false; } }

        /// <summary>Where log lines go; the host and tests may point it elsewhere.</summary>
        public static Action<string> Output = Console.WriteLine;

        public static void Log(object message) { Output("" + message); }
        public static void LogWarning(object message) { Output("Warning: " + message); }
        public static void LogError(object message) { Output("Error: " + message); }
    }
}

namespace UnityEngine
{
    // Stand-in for Unity's static batching: a rendering optimisation with nothing to do here.
    public static class StaticBatchingUtility
    {
        public static void Combine(GameObject staticBatchRoot) { }
    }
}
