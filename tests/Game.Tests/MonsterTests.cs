/*
 * Tests the maze's monsters on an open Level1. Each test places enemy prefabs and the player at
 * cells through the Danger helpers, then steps frames to check AI states, hits on the player's
 * shields or life, traps laid by items, and pausing. Until steps one frame at a time until a
 * condition holds, and a returned count below its limit means the event came in time. Apart
 * measures distance on the ground only.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using EFFECTTYPE = StateEffect.EFFECTTYPE;

namespace Game.Tests
{
    /// <summary>
    /// The maze's monsters, set into a cell of an open Level1 through MazeGrid's placement and driven
    /// by MazeGenerator's frames. A monster starts out looking toward +z.
    /// </summary>
    public class MonsterTests : GameTest
    {
        // Frames until the condition holds, at most n; the count is returned.
        static int Until(System.Func<bool> done, int n)
        {
            // Returns 0 without stepping if the condition already holds, and n if it never does. A
            // condition that first holds after the n-th frame still returns n, because the loop
            // tests i < n before done.
            int i = 0;
            for (; i < n && !done(); i++)
            {
                Danger.Frames(1);
            }
            return i;
        }

        // Horizontal distance.
        static float Apart(Vector3 a, Vector3 b)
        {
            // Height is dropped, so a monster's y offset from a cell's centre does not count.
            return new Vector3(a.x - b.x, 0, a.z - b.z).magnitude;
        }

        [Fact]
        public void Chasers_SpotThePlayerAheadRunUpAndStrike()
        {
            MazeScene s = Danger.OpenMaze();
            // Three shields, one for each of the three chasers below.
            Danger.Shields(3);
            MissionTarget traced = Danger.Goal(s, MISSION_TARGET.TRACE, MT_SUBTARGET.MTS_NONE);
            Danger.Put(s, Danger.Cell(1, 4));

            // Out of its sight (behind it), it only patrols.
            NPC001A walker = Danger.Place<NPC001A>("prefabs/Enemy/NPC001A", 1, 5);
            Danger.Frames(3);
            Assert.Equal(NPC.AIState.PARTOL, walker.state);
            walker.Delete();

            foreach (string name in new[] { "NPC001A", "NPC002A", "Monster002" })
            {
                int shields = Danger.ShieldsLeft(s);
                // Row 2 is two cells before the player along +z, the way a new monster faces, so
                // it sees the player at once.
                NPC npc = Danger.Place<NPC>("prefabs/Enemy/" + name, 1, 2);
                Danger.Frames(1);
                Assert.Equal(NPC.AIState.TRACEING, npc.state);
                Assert.True(Until(() => Danger.ShieldsLeft(s) < shields, 60) < 60, name);
                Assert.True((npc.transform.position - s.Player.transform.position).magnitude < 1f);
                npc.Delete();
                Danger.Frames(21);
            }
            // Being chased completes the TRACE goal.
            Assert.True(traced.CheckState(0));

            // The ice monster freezes instead, and leaves a frozen player alone.
            NPC005A frost = Danger.Place<NPC005A>("prefabs/Enemy/NPC005A", 1, 2);
            Assert.True(Until(() => s.Player.HasEffect(EFFECTTYPE.ICED), 60) < 60);
            // The three chasers used up the three shields, so the freeze lands with none left and
            // costs nothing further.
            Assert.Equal(0, Danger.ShieldsLeft(s));
            Danger.Frames(2);
            Assert.NotEqual(NPC.AIState.TRACEING, frost.state);
            frost.Delete();
            Danger.Frames(35);

            // The poison monster sprays a puddle where it strikes.
            Danger.Place<NPC010A>("prefabs/Enemy/NPC010A", 1, 2);
            // With no shields left, the strike kills the player, and a poison puddle must remain.
            Assert.True(Until(() => !s.Player.alive, 60) < 60);
            Assert.NotEmpty(Object.FindObjectsOfType<PosionLiquid>());
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void Wanderers_PatrolCellToCellLeavingPuddlesThatKeepWhilePaused()
        {
            MazeScene s = Danger.OpenMaze();
            Danger.Put(s, Danger.Cell(2, 4));
            NPC006A sticky = Danger.Place<NPC006A>("prefabs/Enemy/NPC006A", 1, 1);
            NPC009A fiery = Danger.Place<NPC009A>("prefabs/Enemy/NPC009A", 3, 1);
            Danger.Frames(25);
            // After 25 frames both wanderers are more than half a unit from their start cells.
            Assert.True(Apart(Danger.Cell(1, 1), sticky.transform.position) > 0.5f);
            Assert.True(Apart(Danger.Cell(3, 1), fiery.transform.position) > 0.5f);
            HoldingLiquid[] drops = Object.FindObjectsOfType<HoldingLiquid>();
            // Each wanderer leaves two or three puddles of its own kind.
            Assert.InRange(drops.Length, 2, 3);
            Assert.InRange(Object.FindObjectsOfType<LavaLiquid>().Length, 2, 3);

            // While the maze is paused nothing moves and the puddles do not dry up.
            s.Generator.Pause(true);
            Vector3 at = sticky.transform.position;
            Danger.Frames(40);
            Assert.Equal(at, sticky.transform.position);
            // Unity objects read false once destroyed, so this holds only while every puddle still
            // exists.
            Assert.All(drops, d => Assert.True(d));
            s.Generator.Pause(false);
            Danger.Frames(40);
            Assert.All(drops, d => Assert.False(d));
            // The old puddles are gone, but new ones keep being laid.
            Assert.NotEmpty(Object.FindObjectsOfType<HoldingLiquid>());
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void ShyMonster_FleesSleeperChargesAndBomberExplodes()
        {
            MazeScene s = Danger.OpenMaze();
            // Two shields: one for the sleeper and one for the bomber.
            Danger.Shields(2);

            // Seen by the player, the shy one raises its alarm and runs off the player's path.
            Danger.Put(s, Danger.Cell(2, 3));
            NPC004A shy = Danger.Place<NPC004A>("prefabs/Enemy/NPC004A", 2, 2);
            Danger.Frames(1);
            Assert.Equal(NPC.AIState.RUNAWAY, shy.state);
            Assert.True(shy.alramicon.gameObject.activeSelf);
            // The shy monster ends on (2,1), one cell further from the player at (2,3).
            Assert.True(Until(() => Apart(shy.transform.position, Danger.Cell(2, 1)) < 0.01f, 30) < 30);
            shy.Delete();

            // The sleeper wakes when the player comes near and charges into them.
            NPC007A sleeper = Danger.Place<NPC007A>("prefabs/Enemy/NPC007A", 4, 1);
            Danger.Put(s, Danger.Cell(0, 4));
            Danger.Frames(10);
            // After ten frames with the player far off, the sleeper has not left its cell.
            Assert.True(Apart(Danger.Cell(4, 1), sleeper.transform.position) < 0.01f);
            Danger.Put(s, Danger.Cell(4, 3));
            Assert.True(Until(() => Danger.ShieldsLeft(s) < 2, 40) < 40);
            sleeper.Delete();
            Danger.Frames(20);

            // The bomber, once touched, blows up after 3 s, hurting anyone within 3, and comes back.
            NPC008A bomber = Danger.Place<NPC008A>("prefabs/Enemy/NPC008A", 1, 4);
            // Stepping onto the bomber sets it off; the player then moves one cell away, inside
            // the blast range.
            Danger.Put(s, bomber.transform.position);
            Danger.Frames(2);
            Danger.Put(s, Danger.Cell(2, 4));
            Danger.Frames(25);
            // Twenty-seven frames after the touch, only the sleeper's hit has counted.
            Assert.Equal(1, Danger.ShieldsLeft(s));
            Danger.Frames(10);
            // Ten frames later the blast has taken the last shield and the bomber's body is
            // hidden.
            Assert.Equal(0, Danger.ShieldsLeft(s));
            Assert.False(bomber.npc.activeSelf);
            Danger.Frames(30);
            Assert.True(bomber.npc.activeSelf);
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void MonsterTraps_HoldSendAwayOrKnockOutTheMonsterThatRunsIn()
        {
            MazeScene s = Danger.OpenMaze();
            MissionTarget trapped = Danger.Goal(s, MISSION_TARGET.TRAPMONSTER, MT_SUBTARGET.MTS_NONE);
            Danger.Put(s, Danger.Cell(2, 3));
            // The item lays the cage, which is then found by type, between the chaser at row 1 and
            // the player at row 3.
            s.Control.useItem(Constant.ITEMID.IT100);
            OB100 cage = Object.FindObjectOfType<OB100>();
            NPC002A chaser = Danger.Place<NPC002A>("prefabs/Enemy/NPC002A", 2, 1);
            Assert.True(Until(() => chaser.acon == NPC.AICondition.TRAP, 20) < 20);
            Assert.Equal(cage.transform.position, chaser.transform.position);
            Assert.True(trapped.CheckState(0));
            // Thirty-one frames later the monster is free and the cage is destroyed.
            Danger.Frames(31);
            Assert.Equal(NPC.AICondition.Normal, chaser.acon);
            Assert.False(cage);

            chaser.Delete();

            Danger.Put(s, Danger.Cell(4, 3));
            s.Control.useItem(Constant.ITEMID.IT101);
            OB101 gate = Object.FindObjectOfType<OB101>();
            chaser = Danger.Place<NPC002A>("prefabs/Enemy/NPC002A", 4, 1);
            Vector3 gatepos = gate.transform.position;
            // The gate disappears once used, and the chaser ends more than a unit from it and no
            // longer tracing.
            Assert.True(Until(() => !gate, 20) < 20);
            Assert.True(Apart(gatepos, chaser.transform.position) > 1f);
            Assert.NotEqual(NPC.AIState.TRACEING, chaser.state);
            chaser.Delete();

            Danger.Put(s, Danger.Cell(0, 3));
            s.Control.useItem(Constant.ITEMID.IT102);
            OB102 knock = Object.FindObjectOfType<OB102>();
            chaser = Danger.Place<NPC002A>("prefabs/Enemy/NPC002A", 0, 1);
            // The knock-out trap leaves the monster dead with its model hidden. It stays dead
            // after the trap is gone.
            Assert.True(Until(() => chaser.acon == NPC.AICondition.DIE, 20) < 20);
            Danger.Frames(2);
            Assert.False(chaser.anim.gameObject.activeSelf);
            Danger.Frames(30);
            Assert.False(knock);
            Assert.Equal(NPC.AICondition.DIE, chaser.acon);
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void Chaser_LooksAroundAtAWaypointAndLeavesTheCageNotTracing()
        {
            MazeScene s = Danger.OpenMaze();
            Danger.Put(s, Danger.Cell(1, 4));
            // At its first waypoint it looks around for as long as the look-around clip plays.
            NPC002A chaser = Danger.Place<NPC002A>("prefabs/Enemy/NPC002A", 1, 2);
            // The look-around clip is shortened to 1 so the wait ends within the frames checked:
            // still waiting after 5 frames, done after 11.
            chaser.anim["Idle2"].length = 1f;
            Assert.True(Until(() => chaser.state == NPC.AIState.IDLEWAIT, 30) < 30);
            Danger.Frames(5);
            Assert.Equal(NPC.AIState.IDLEWAIT, chaser.state);
            Danger.Frames(6);
            Assert.NotEqual(NPC.AIState.IDLEWAIT, chaser.state);
            chaser.Delete();

            // Caught mid-chase, it leaves the cage idle and no longer counted as tracing.
            MissionTarget tracing = Danger.Goal(s, MISSION_TARGET.TRACEING, MT_SUBTARGET.MTS_NONE);
            Danger.Put(s, Danger.Cell(3, 3));
            // The cage is laid at (3,3), then the player steps to (3,4) so that the chase from
            // (3,2) runs into it.
            s.Control.useItem(Constant.ITEMID.IT100);
            Danger.Put(s, Danger.Cell(3, 4));
            chaser = Danger.Place<NPC002A>("prefabs/Enemy/NPC002A", 3, 2);
            Assert.True(Until(() => chaser.acon == NPC.AICondition.TRAP, 20) < 20);
            Assert.Equal(NPC.AIState.TRACEING, chaser.state);
            Assert.True(tracing.CheckState(0));
            Assert.True(Until(() => chaser.acon == NPC.AICondition.Normal, 40) < 40);
            // On release the monster is IDLE, so the TRACEING goal no longer holds.
            Assert.Equal(NPC.AIState.IDLE, chaser.state);
            Assert.False(tracing.CheckState(0));
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void ShyMonster_WaitsWhileThePlayerIsOffTheGridAndFleesFromWhereItStands()
        {
            MazeScene s = Danger.OpenMaze();
            // With the player off the grid it stays idle.
            Danger.Put(s, Danger.Cell(0, 0) + new Vector3(-3, 0, 0));
            NPC004A shy = Danger.Place<NPC004A>("prefabs/Enemy/NPC004A", 2, 1);
            Danger.Frames(3);
            // The monster must cope with a player outside every cell without logging an error.
            Assert.Empty(Engine.Errors);
            Assert.Equal(NPC.AIState.IDLE, shy.state);

            // Spotted on the frame it reaches its patrol cell, it starts to flee from there.
            Danger.Put(s, Danger.Cell(5, 4));
            // Waits until the shy monster is patrolling and stands on its target point.
            Assert.True(Until(() => shy.state == NPC.AIState.PARTOL && Apart(shy.transform.position, shy.tgrpos) < 0.1f, 30) < 30);
            MazeGrid g = shy.GetCurrentGrid();
            // The player is placed one row above the monster's current cell.
            Danger.Put(s, Danger.Cell((int)g.grid_x, (int)g.grid_y + 1));
            Vector3 at = shy.transform.position;
            Danger.Frames(1);
            Assert.Equal(NPC.AIState.RUNAWAY, shy.state);
            // On the frame it flees, it moves less than 0.15 from where it stood rather than
            // jumping elsewhere.
            Assert.True(Apart(at, shy.transform.position) < 0.15f);
            Assert.Empty(Engine.Errors);
        }
    }
}
