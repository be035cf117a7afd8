using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The two bosses, laid by Level1's own trap setting on an open maze, with the HUD's boss bar.
    /// </summary>
    public class BossTests : GameTest
    {
        // Uses n rocket launchers of CHA004 along a border row, stepping back to the next row between
        // them so each is walked into afresh.
        static void FireRockets(MazeScene s, int row, int n)
        {
            int back = row == 0 ? 1 : row - 1;
            for (int x = 0; x < n; x++)
            {
                Trap048 launcher = Danger.Place<Trap048>("prefabs/trap/OB048", x, row);
                Danger.Put(s, Danger.Cell(x, back));
                Danger.Frames(1);
                Danger.Put(s, launcher.transform.position);
                Danger.Frames(2);
                UICamera.Click(s.Control.playerSkillbn.gameObject);
                Danger.Frames(2);
            }
        }

        // Frames until the boss starts or ends a charge, at most n.
        static int Charge(Boss02 boss, int n = 60)
        {
            bool charging = boss.state == NPC.AIState.ATTACKING;
            int i = 0;
            for (; i < n && (boss.state == NPC.AIState.ATTACKING) == charging; i++)
            {
                Danger.Frames(1);
            }
            return i;
        }

        [Fact]
        public void Boss01_TalksStrikesWhereThePlayerStandsAndFallsToRockets()
        {
            GameData.SetEventState(POPUPEVENT.EVENT_USESKILL, 1);
            MazeScene s = Danger.OpenMaze(MAZEZONE.PLAIN, "prefabs/Enemy/Boss01");
            MissionTarget killed = Danger.Goal(s, MISSION_TARGET.KILLBOSS, MT_SUBTARGET.MTS_NONE);
            BossUI bar = Danger.BossBar(s);
            Danger.Frames(1);
            Boss01 boss = Assert.IsType<Boss01>(bar.boss);
            Assert.True(bar.hpbar.gameObject.activeSelf);

            // The opening talk pauses the maze; its empty line hands over to the boss's tutorial.
            Assert.True(s.Generator.isPause());
            EventPopUp line = Danger.Popup(s);
            Assert.Equal("Something big is moving in the dark...", line.tutorialtext.text);
            Assert.True(line.headiconL.gameObject.activeSelf);
            UICamera.Click(line.gameObject);
            Assert.Equal("Intruder! You will never leave my maze!", line.tutorialtext.text);
            Assert.True(line.headiconR.gameObject.activeSelf);
            UICamera.Click(line.gameObject);
            Danger.Frames(1);
            Assert.NotNull(s.EventRoot.transform.Find("popup_boss1(Clone)"));
            Assert.Equal(1, Danger.Talk(s));
            Assert.False(s.Generator.isPause());

            // Its strike lands where the player stood when it began casting.
            Danger.Shields(1);
            Danger.Put(s, Danger.Cell(2, 2));
            BossAttackArea area = boss.attarea[0];
            for (int i = 0; i < 30 && !area.gameObject.activeSelf; i++)
            {
                Danger.Frames(1);
            }
            Assert.Equal(Danger.Cell(2, 2).x, area.transform.position.x, 3);
            Danger.Frames(40);
            Assert.Equal(0, Danger.ShieldsLeft(s));
            Assert.True(s.Player.alive);

            FireRockets(s, 5, 5);
            Danger.Frames(45);
            Assert.Equal(0f, bar.hpbar.transform.localScale.x);
            Assert.Equal(NPC.AIState.DIE, boss.state);
            Assert.True(killed.CheckState(0));

            // Its last words, then it is gone and the bar with it.
            Assert.Equal("Argh... You win this time...", Danger.Popup(s).tutorialtext.text);
            Assert.Equal(1, Danger.Talk(s));
            Assert.False(boss);
            Assert.Null(bar.boss);
            Assert.False(bar.hpbar.gameObject.activeSelf);
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void Boss02_RamsAlongAClearLineUntilAWallStopsIt()
        {
            GameData.SetEventState(POPUPEVENT.EVENT_USESKILL, 1);
            MazeScene s = Danger.OpenMaze(MAZEZONE.PLAIN, "prefabs/Enemy/Boss02");
            BossUI bar = Danger.BossBar(s);
            Danger.Frames(1);
            Boss02 boss = Assert.IsType<Boss02>(bar.boss);
            Assert.Equal(3, Danger.Talk(s));
            Danger.Shields(2);

            // Seen down a clear column it winds up, then charges through the player to the wall.
            MazeGrid cell = boss.GetCurrentGrid();
            int x = (int)cell.grid_x, y = (int)cell.grid_y;
            int py = y >= 2 ? y - 2 : y + 2;
            Danger.Put(s, Danger.Cell(x, py));
            Assert.True(Charge(boss) < 40);
            Assert.True(Charge(boss) < 60);
            Assert.Equal(1, Danger.ShieldsLeft(s));
            Assert.Equal(NPC.AIState.IDLEWAIT, boss.state);
            Assert.Equal(py < y ? 0 : 5, (int)boss.GetCurrentGrid().grid_y);

            // Charging over the teleport's spike hurts it and ends the charge.
            cell = boss.GetCurrentGrid();
            y = (int)cell.grid_y;
            py = y == 0 ? 2 : 3;
            Danger.Put(s, Danger.Cell(x, py));
            Assert.True(Charge(boss) < 40);
            Trap050 spike = Danger.Place<Trap050>("prefabs/trap/OB050", x, (y + py) / 2, WALLDIRECTION.LEFT);
            Assert.True(Charge(boss) < 60);
            Assert.Null(spike.spike);
            Assert.Equal(0.8f, bar.hpbar.transform.localScale.x, 3);
            Assert.Equal(NPC.AIState.STRAG, boss.state);

            FireRockets(s, (y + py) / 2 >= 3 ? 0 : 5, 4);
            Danger.Frames(45);
            Assert.Equal(NPC.AIState.DIE, boss.state);
            Assert.Equal("Argh... You win this time...", Danger.Popup(s).tutorialtext.text);
            Assert.Equal(1, Danger.Talk(s));
            Assert.False(boss);
            Assert.Empty(Engine.Errors);
        }
    }
}
