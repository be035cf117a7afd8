// Stand-in for Unity's Social API and Game Center: the local user signs in at once and achievement
// progress is kept in memory.
using System;
using System.Collections.Generic;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        bool authenticated { get; }
        void Authenticate(Action<bool> callback);
    }

    public interface IAchievement
    {
        string id { get; set; }
        double percentCompleted { get; set; }
    }
}

namespace UnityEngine.SocialPlatforms.GameCenter
{
    public class GameCenterPlatform
    {
        public static void ShowDefaultAchievementCompletionBanner(bool value)
        {
        }
    }
}

namespace UnityEngine
{
    public static class Social
    {
        class LocalUser : ILocalUser
        {
            public bool authenticated { get; set; }

            /// <summary>
            /// Signs in at once and always passes true, where Unity asks the platform and answers
            /// later, possibly with false.
            /// </summary>
            public void Authenticate(Action<bool> callback)
            {
                authenticated = true;
                if (callback != null) callback(true);
            }
        }

        class Achievement : IAchievement
        {
            public string id { get; set; }
            public double percentCompleted { get; set; }
        }

        static readonly LocalUser user = new LocalUser();
        static readonly List<Achievement> achievements = new List<Achievement>();

        public static ILocalUser localUser { get { return user; } }

        /// <summary>
        /// Keeps progress only in memory and always passes true, where Unity sends it to the
        /// platform.
        /// </summary>
        public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            Achievement a = achievements.Find(x => x.id == achievementID);
            if (a == null)
            {
                a = new Achievement { id = achievementID };
                achievements.Add(a);
            }
            a.percentCompleted = progress;
            if (callback != null) callback(true);
        }

        public static void LoadAchievements(Action<IAchievement[]> callback)
        {
            callback(achievements.ToArray());
        }

        internal static void Reset()
        {
            user.authenticated = false;
            achievements.Clear();
        }
    }
}
