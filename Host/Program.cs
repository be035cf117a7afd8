// The start: does the engine's part for the MainMenu scene. Each line on standard input names a
// button to click ("Escape" presses the back key); ends at end of input, on "quit" or when the game quits.
using System;
using System.Collections.Generic;
using System.Threading;
using Servers;
using UnityEngine;

namespace Host
{
    static class Program
    {
        const int NEWS_PORT = 25080;
        static readonly Dictionary<UILabel, string> labels = new Dictionary<UILabel, string>();

        static void Main()
        {
            PlayerPrefs.Load("playerprefs.json");
            var web = new LoginNewsServer(LoginNewsServer.LOGIN_PORT, NEWS_PORT);
            web.Start();
            Environment.SetEnvironmentVariable("LOGIN_SERVER_HOST", "127.0.0.1");
            Environment.SetEnvironmentVariable("NEWS_SERVER_HOST", "127.0.0.1:" + NEWS_PORT);
            new ScoreServer().Start();
            Engine.LevelLoaded += level => Console.WriteLine("[scene] " + level);
            MainMenuScene.Build();
            Run();
            string line;
            while (!Engine.QuitRequested && (line = Console.ReadLine()) != null && line.Trim() != "quit")
            {
                line = line.Trim();
                Console.WriteLine("> " + line);
                if (line == "Escape") Input.SetKey(KeyCode.Escape, true);
                else if (!MainMenuScene.Click(line)) Console.WriteLine("[no active button " + line + "]");
                Run();
                Input.SetKey(KeyCode.Escape, false);
            }
            if (Engine.QuitRequested) Console.WriteLine("[quit]");
            PlayerPrefs.Save();
            web.Stop();
        }

        /// <summary>Two seconds of frames, printing label texts that change.</summary>
        static void Run()
        {
            for (int i = 0; i < 40 && !Engine.QuitRequested; i++)
            {
                Engine.Step(0.05f);
                Thread.Sleep(10);
                foreach (UILabel label in UnityEngine.Object.FindObjectsOfType<UILabel>())
                {
                    string old;
                    if (labels.TryGetValue(label, out old) ? old != label.text : label.text != "")
                        Console.WriteLine("[label " + label.transform.parent.name + "/" + label.name + "] " + label.text);
                    labels[label] = label.text;
                }
            }
        }
    }
}
