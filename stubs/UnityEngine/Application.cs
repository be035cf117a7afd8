// Stand-in for Unity's Application: level loads happen at the end of the frame (Engine.Step).
namespace UnityEngine
{
    public static class Application
    {
        public static string loadedLevelName = "MainMenu";
        public static int loadedLevel;

        public static void LoadLevel(string name) { Engine.pendingLevel = name; }

        public static void LoadLevel(int index) { LoadLevel(Engine.Levels[index]); }

        public static AsyncOperation LoadLevelAsync(string name)
        {
            LoadLevel(name);
            // isDone is already true here, though the level loads only at the end of the frame;
            // Unity's stays false until the load has finished.
            return new AsyncOperation { isDone = true };
        }

        public static AsyncOperation LoadLevelAsync(int index) { return LoadLevelAsync(Engine.Levels[index]); }

        public static void Quit() { Engine.QuitRequested = true; }
    }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
    }
}
