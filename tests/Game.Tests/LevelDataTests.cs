using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The level data of the later zones, built by MazeGenerator from GameData's zone and level as
    /// the MainGame scene builds them: a zone's first level with its traps, a boss level with its talk.
    /// </summary>
    public class LevelDataTests : GameTest
    {
        [Fact]
        public void IceCaveFirstLevel_LaysItsZoneStarsTrapsMonstersAndStarGoal()
        {
            MazeScene s = MazeScene.Build(1, 0);
            MazeGenerator g = s.Generator;

            Assert.Equal("Level26", g.mazeinfo.mazename);
            Assert.Equal(MAZEZONE.ICECAVE, g.mazeinfo.zone);
            Assert.Equal(0.4f, s.Player.scratchrate);
            Assert.Equal(3, g.traplist.OfType<Starobj>().Count());
            Assert.Equal(new[] { "Button001", "Key001", "MazeObstacle", "Monster002", "NPC001A", "NPC005A", "Starobj", "Trap018",
                "Trap019", "Trap021", "Trap023", "Trap024", "Trap039", "Trap044", "Trap046" },
                g.traplist.Select(o => o.GetType().Name).Distinct().OrderBy(n => n, System.StringComparer.Ordinal));
            // The broken floor takes the place of its cell's floor.
            Assert.Null(g.traplist.OfType<Trap018>().Single().trapgrid.floor);

            MissionTarget goal = Assert.Single(s.Targetpanel.GetComponentsInChildren<MissionTarget>());
            Assert.Equal(MISSION_TARGET.STAR, goal.type);
            Assert.Equal(3f, goal.val);
            Assert.Equal("Stage 26: collect 3 stars.", s.Missions.GetContent());
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void DarkForestBossLevel_BossTalksInItsZonesLinesThenFights()
        {
            MazeScene s = MazeScene.Build(3, 24);
            BossUI bar = Danger.BossBar(s);
            Danger.Frames(1);

            Assert.Equal(MAZEZONE.DARKFOREST, s.Generator.mazeinfo.zone);
            Assert.IsType<Boss02>(bar.boss);
            Assert.Equal(3, s.Generator.traplist.OfType<Starobj>().Count());
            Assert.Equal(MISSION_TARGET.KILLBOSS, Assert.Single(s.Targetpanel.GetComponentsInChildren<MissionTarget>()).type);

            // Three lines (the boss changes form on the third), then its tutorial popup.
            Assert.True(s.Generator.isPause());
            Assert.Equal("It is so dark in this forest...", Danger.Popup(s).tutorialtext.text);
            Assert.Equal(4, Danger.Talk(s));
            Assert.Equal("btn_boss_2", bar.head.spriteName);
            Assert.False(s.Generator.isPause());
            Assert.Empty(Engine.Errors);
        }
    }
}
