/*
 * Tests of the achievement flow: static Achievement counters that unlock at fixed counts, an
 * achievement screen assembled by hand from GameObjects and run by AchievementControl, and the
 * SocialExample component. Results are read back through Achievement.IsAchievementunlocked, the
 * badge labels and opened objects, and the Social stub's in-memory report list, which Reported
 * turns into an id-to-percent map. Game Center state is seeded by calling Social.ReportProgress
 * directly, and log output is captured by swapping Debug.Output. The last two tests also require
 * Engine.Errors to be empty.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using Xunit;

namespace Game.Tests
{
    /// <summary>Achievement counters, the Achievement screen's badges and Game Center reports.</summary>
    public class AchievementTests : GameTest
    {
        /// <summary>
        /// Relies on the Social stub calling the LoadAchievements callback before it returns;
        /// otherwise loaded would still be null and ToDictionary would throw. Ids are unique in
        /// that list because ReportProgress updates an existing entry, so ToDictionary meets no
        /// duplicate key.
        /// </summary>
        static Dictionary<string, double> Reported()
        {
            IAchievement[] loaded = null;
            Social.LoadAchievements(a => loaded = a);
            return loaded.ToDictionary(a => a.id, a => a.percentCompleted);
        }

        static void Repeat(int times, System.Action counter)
        {
            for (int i = 0; i < times; i++) counter();
        }

        [Fact]
        public void CountersUnlockAtTheirThresholdAndReportToGameCenter()
        {
            Achievement.Login();
            // 49 deaths leave ACH009 locked and the fiftieth unlocks it, which pins its threshold
            // at exactly 50.
            Repeat(49, Achievement.Die);
            Assert.False(Achievement.IsAchievementunlocked(ACHIEVEMENTID.ACH009));
            Achievement.Die();
            Assert.True(Achievement.IsAchievementunlocked(ACHIEVEMENTID.ACH009));

            Achievement.MixItem();
            Repeat(100, Achievement.TrapMonster);
            Achievement.SkillReachMax(PLAYERID.CHA003);
            // A tier chain unlocks one step per check: the 20th maze opens the second tier.
            Repeat(20, Achievement.CompleteMaze);
            Assert.True(Achievement.IsAchievementunlocked(ACHIEVEMENTID.ACH002));
            Assert.False(Achievement.IsAchievementunlocked(ACHIEVEMENTID.ACH003));

            // Keys are sorted so the check ignores report order; exactly these six ids must have
            // been reported, and the next assertion requires every one of them at 100 percent.
            Assert.Equal(new[] { "ACH001", "ACH002", "ACH009", "ACH012", "ACH019", "ACH026" }, Reported().Keys.OrderBy(k => k));
            Assert.All(Reported().Values, p => Assert.Equal(100.0, p));
        }

        /// <summary>
        /// Builds one badge under the screen: a child named after the id holding the Achievement
        /// component, a "badge" child with a "locked" child under it, and title and description
        /// labels added through NGUITools.
        /// </summary>
        static Achievement Badge(GameObject screen, ACHIEVEMENTID id)
        {
            var go = new GameObject(id.ToString());
            go.transform.parent = screen.transform;
            var badge = new GameObject("badge");
            badge.transform.parent = go.transform;
            new GameObject("locked").transform.parent = badge.transform;
            Achievement a = go.AddComponent<Achievement>();
            a.ach_id = id;
            a.titel = NGUITools.AddChild<UILabel>(go);
            a.des = NGUITools.AddChild<UILabel>(go);
            return a;
        }

        [Fact]
        public void ScreenShowsLockedAndUnlockedBadgesAndSyncsWithGameCenter()
        {
            // Unlocked offline, and one unlocked on another device.
            Repeat(50, Achievement.Die);
            // Puts ACH005 straight into the stub's report list, as if unlocked on another device,
            // while the 50 deaths unlock ACH009 only locally, so it is not yet reported.
            Social.ReportProgress("ACH005", 100.0, null);
            Assert.False(Reported().ContainsKey("ACH009"));

            var screen = new GameObject("Achievement");
            Achievement died = Badge(screen, ACHIEVEMENTID.ACH009);
            Achievement other = Badge(screen, ACHIEVEMENTID.ACH005);
            Achievement locked = Badge(screen, ACHIEVEMENTID.ACH010);
            screen.AddComponent<AchievementControl>();
            // A single 0.1-second step lets AchievementControl fill the labels, set each badge's
            // opened object and send the local unlock before the checks.
            Engine.Step(0.1f);

            Assert.Equal("Never Give Up", died.titel.text);
            Assert.Equal("Fall 50 times.", died.des.text);
            Assert.Equal("Try Again", locked.titel.text);
            // opened is hidden for both unlocked badges, the one earned here and the one known
            // only from Game Center, and shown for the locked ACH010.
            Assert.False(died.opened.activeSelf);
            Assert.False(other.opened.activeSelf);
            Assert.True(locked.opened.activeSelf);
            // ACH009 appears in the report list only after the screen has run, so the screen is
            // what sends local unlocks to Game Center.
            Assert.True(Reported().ContainsKey("ACH009"));
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void SocialExampleReportsThroughGameCenter()
        {
            var logs = new List<string>();
            System.Action<string> output = Debug.Output;
            // Debug.Output is static, so it is swapped for a collector and put back in finally; a
            // throwing step would otherwise leave later tests logging into this list.
            Debug.Output = logs.Add;
            try
            {
                new GameObject("social").AddComponent<SocialExample>();
                Engine.Step(0.1f);
            }
            finally
            {
                Debug.Output = output;
            }
            // The three report keys match the three success lines counted below; the error line
            // comes through Debug.LogError, which the stub prefixes with "Error: ".
            Assert.Equal(new[] { "ACH001", "ACH002", "ACH099" }, Reported().Keys.OrderBy(k => k));
            Assert.Contains("Error: no achievements found", logs);
            Assert.Equal(3, logs.Count(l => l == "Successfully reported achievement progress"));
            Assert.Empty(Engine.Errors);
        }
    }
}
