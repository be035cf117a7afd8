/*
 * Tests the maze's core on a freshly built Level1: the generated grid and its doors, coins and
 * chests, the area and path searches, MotionManager's tweens, cell lookup by position, pausing,
 * and loading walls from a string. Each test builds its own scene through MazeScene.Build or
 * Danger.OpenMaze and steps frames before checking. AssertWalkable checks any path step by step
 * against the walls, and MotionProbe records the motion that reports finishing.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>The maze's base: MazeGenerator building Level1, the area and path searches over its
    /// cells, MotionManager's tweens, and the generator's grid and pause rules.</summary>
    public class MazeTests : GameTest
    {
        /// <summary>
        /// The four directions tried, in this order, when finding which side joins two cells of a
        /// path.
        /// </summary>
        static readonly WALLDIRECTION[] Sides = { WALLDIRECTION.UPPER, WALLDIRECTION.LOWER, WALLDIRECTION.LEFT, WALLDIRECTION.RIGHT };

        /// <summary>Receives the FinishMotion a motion sends to its motionCB.</summary>
        class MotionProbe : MonoBehaviour
        {
            public MotionObject finished;

            void FinishMotion(MotionObject m)
            {
                // Keeps the reported motion, so a test can check it is the same object that was
                // started.
                finished = m;
            }
        }

        // Each step of the path goes to a neighbour through an open side.
        static void AssertWalkable(List<Path_node> path)
        {
            for (int i = 0; i + 1 < path.Count; i++)
            {
                MazeGrid from = (MazeGrid)path[i];
                // First throws if no side leads to the next node, so a path that jumps between
                // cells that are not neighbours fails here.
                WALLDIRECTION side = Sides.First(d => from.GetNeighbourGrid(d) == (MazeGrid)path[i + 1]);
                Assert.False(from.hasWall(side));
            }
        }

        [Fact]
        public void MazeGenerator_BuildsLevel1WithDoorsCoinsAndChests()
        {
            MazeScene s = MazeScene.Build();
            MazeGenerator g = s.Generator;
            // The maze sizes are cast to int before being used as loop bounds and cell counts.
            int w = (int)g.mazeinfo.maze_w, h = (int)g.mazeinfo.maze_h;

            Assert.Equal(GENSTATE.FINISH, g.state);
            Assert.Equal("Level1", g.mazeinfo.mazename);
            Assert.Equal(w * h, g.mazegrids.Length);
            for (int y = 0; y < h; y++)
            {
                for (int x = 0; x < w; x++)
                {
                    MazeGrid mg = g.GetGrid(x, y);
                    // Each cell stores its own coordinates, and those coordinates match the ones
                    // used to fetch it.
                    Assert.Equal(new Vector2(x, y), new Vector2(mg.grid_x, mg.grid_y));
                    Assert.NotNull(mg.floor);
                    // The border is closed.
                    Assert.True(y < h - 1 || mg.hasWall(WALLDIRECTION.UPPER));
                    Assert.True(y > 0 || mg.hasWall(WALLDIRECTION.LOWER));
                    Assert.True(x > 0 || mg.hasWall(WALLDIRECTION.LEFT));
                    Assert.True(x < w - 1 || mg.hasWall(WALLDIRECTION.RIGHT));
                }
            }

            // The start door is at corner (0,0) and the exit at the opposite corner (w-1, h-1).
            Assert.Same(g.GetGrid(0, 0), g.startgrid);
            Assert.Same(g.GetGrid(w - 1, h - 1), g.exitgrid);
            Assert.True(g.exitgrid.GetTrap(WALLDIRECTION.UPPER).exitgrid);
            Assert.Same(g.startgrid, s.Player.GetCurrentGrid());
            Assert.NotNull(PathFinding.FindPath(g.startgrid, g.exitgrid));

            // Both chests of the reward list are laid; a coin lies on every cell but the doors and
            // the chests' and stars' cells.
            Assert.Equal(2, g.mazeinfo.totalchest);
            // Distinct counts each cell once, even when a chest and a star share it. For example,
            // on a 6 by 6 maze with 3 such cells, 36 - 2 doors - 3 = 31 coins.
            int taken = g.traplist.Where(o => o is ChestObj || o is Starobj).Select(c => c.trapgrid).Distinct().Count();
            Assert.Equal(w * h - 2 - taken, s.Manager.totalCoin);
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void FindArea_ReturnsTheCellsReachableWithoutPassingTheBlock()
        {
            MazeGenerator g = MazeScene.Build().Generator;
            List<Path_node> path = PathFinding.FindPath(g.startgrid, g.exitgrid);
            // A cell halfway along the start-to-exit path. The checks below expect that blocking
            // it leaves start and exit on separate sides.
            int mid = path.Count / 2;
            MazeGrid block = (MazeGrid)path[mid];

            List<Path_node> near = MazeAutoGenLogic.FindArea(g.startgrid, block);
            List<Path_node> far = MazeAutoGenLogic.FindArea(g.exitgrid, block);

            // The search lists its start cell first.
            Assert.Same(g.startgrid, near[0]);
            Assert.Contains(path[mid - 1], near);
            Assert.DoesNotContain(block, near);
            Assert.DoesNotContain(g.exitgrid, near);
            Assert.Empty(near.Intersect(far));
            // With no block, the whole maze is reachable from the start.
            Assert.Equal(g.mazegrids.Length, MazeAutoGenLogic.FindArea(g.startgrid, null).Count);
            // Starting on the blocked cell itself yields an empty list.
            Assert.Empty(MazeAutoGenLogic.FindArea(block, block));
        }

        [Fact]
        public void FindPath_JoinsTwoCellsThroughOpenSides()
        {
            MazeGenerator g = MazeScene.Build().Generator;
            // Opposite corners: lower right and upper left.
            MazeGrid a = g.GetGrid(g.mazeinfo.maze_w - 1, 0);
            MazeGrid b = g.GetGrid(0, g.mazeinfo.maze_h - 1);

            List<Path_node> path = PathFinding.FindPath(a, b);

            Assert.Same(a, path[0]);
            Assert.Same(b, path[path.Count - 1]);
            // No cell appears twice in the path.
            Assert.Equal(path.Count, path.Distinct().Count());
            AssertWalkable(path);
            // Giving up after the try limit.
            Assert.Null(PathFinding.FindPath(a, b, 2, 0));
        }

        [Fact]
        public void MotionObject_ThroughMotionManager_ReachesItsEndAndReportsFinish()
        {
            // A MotionManager has to exist in the scene; Clear then drops motions left over from
            // earlier tests.
            new GameObject("MotionManager").AddComponent<MotionManager>();
            MotionManager.Clear();
            GameObject go = new GameObject("mover");
            MotionObject mo = go.AddComponent<MotionObject>();
            MotionProbe probe = go.AddComponent<MotionProbe>();
            mo.motionCB = go;
            mo.duration = 1f;
            mo.SetPositionMotion(Vector3.zero, new Vector3(2, 0, 0));
            MotionManager.Add(mo);
            mo.StartMotion();

            Frames(5);
            Assert.Equal(MOTIONSTATE.RUNNING, mo.astate);
            // Halfway from 0 to 2 after 5 of the frames, within three decimals.
            Assert.Equal(1f, go.transform.localPosition.x, 3);
            Assert.True(MotionManager.hasMotionRunning());

            // Six more frames take the motion past its 1 s end, so the finish is reached and
            // reported.
            Frames(6);
            Assert.Equal(MOTIONSTATE.FINISH, mo.astate);
            Assert.Equal(new Vector3(2, 0, 0), go.transform.localPosition);
            Assert.Same(mo, probe.finished);
            Assert.False(MotionManager.hasMotionRunning());
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void MotionObject_ReverseCycle_GoesOutAndBackThenRemovesItself()
        {
            new GameObject("MotionManager").AddComponent<MotionManager>();
            MotionManager.Clear();
            GameObject go = new GameObject("mover");
            MotionObject mo = go.AddComponent<MotionObject>();
            // With reverseCycle and one loop, the motion goes out to z = 4 and comes back.
            // RemoveWhenFinish makes it destroy itself at the end.
            mo.duration = 0.5f;
            mo.reverseCycle = true;
            mo.loop = 1;
            mo.RemoveWhenFinish = true;
            mo.SetPositionMotion(Vector3.zero, new Vector3(0, 0, 4));
            mo.StartMotion();

            Frames(6);
            // After 6 frames it is near the far end, and still registered.
            Assert.True(go.transform.localPosition.z > 3f);
            Assert.True(MotionManager.IsMotionExsit(mo));

            Frames(8);
            Assert.Equal(Vector3.zero, go.transform.localPosition);
            Assert.False(MotionManager.IsMotionExsit(mo));
            // Unity's equality makes a destroyed component compare equal to null, so this shows
            // the MotionObject was destroyed.
            Assert.True(mo == null);
        }

        [Fact]
        public void GetGrid_IsNullOffTheMaze_AndCellCentresReadBackAsTheirCell()
        {
            MazeScene s = MazeScene.Build();
            MazeGenerator g = s.Generator;
            int w = (int)g.mazeinfo.maze_w, h = (int)g.mazeinfo.maze_h;

            // Indices outside 0..w-1 or 0..h-1 return null rather than throwing.
            Assert.Null(g.GetGrid(-1, 0));
            Assert.Null(g.GetGrid(0, -1));
            Assert.Null(g.GetGrid(w, 0));
            Assert.Null(g.GetGrid(0, h));

            // A corner, an inner cell and the exit serve as samples.
            foreach (MazeGrid mg in new[] { g.GetGrid(w - 1, 0), g.GetGrid(2, 3), g.exitgrid })
            {
                Assert.Equal(g.GetGridpos((int)mg.grid_x, (int)mg.grid_y), mg.transform.position);
                // Standing on a cell's centre must read back as that cell.
                s.Player.transform.position = mg.transform.position;
                Assert.Same(mg, s.Player.GetCurrentGrid());
            }
        }

        [Fact]
        public void Pause_StopsThePlayerAndTheObstaclesUntilResumed()
        {
            MazeScene s = MazeScene.Build();
            // One frame first, so the start position is taken after the player has settled.
            Frames(1);
            Vector3 start = s.Player.transform.position;

            s.Generator.Pause(true);
            for (int i = 0; i < 10; i++)
            {
                // The move input is pushed every frame. While paused, the position must stay
                // exactly the same.
                s.Player.move(15, 0, 90);
                Engine.Step(MazeScene.Dt);
            }
            Assert.True(s.Generator.isPause());
            Assert.Equal(start, s.Player.transform.position);
            // Gathers the clip states of every trap that has an Animation. Cast is needed because
            // Animation enumerates its states without a generic type.
            AnimationState[] states = s.Generator.traplist.Where(mo => mo.anim != null).SelectMany(mo => mo.anim.Cast<AnimationState>()).ToArray();
            Assert.NotEmpty(states);
            Assert.All(states, st => Assert.Equal(0f, st.speed));

            s.Generator.Pause(false);
            for (int i = 0; i < 10; i++)
            {
                s.Player.move(15, 0, 90);
                Engine.Step(MazeScene.Dt);
            }
            // After resuming, the same input moves the player more than 0.3 along x.
            Assert.True(s.Player.transform.position.x > start.x + 0.3f);
            Assert.All(states, st => Assert.Equal(1f, st.speed));
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void Buildmaze_LaysTheWallsOfMazedataWhenLoadedFromString()
        {
            MazeGenerator g = MazeScene.Build().Generator;
            MazeInfo info = new GameObject("maze").AddComponent<MazeInfo>();
            info.maze_w = 3;
            info.maze_h = 2;
            info.LoadformString = true;
            // One hex wall mask per cell, row 0 first: (0,0) closed above, (1,0) closed right.
            info.mazedata = "1 8 0\n0 0 0";

            g.mazeinfo = info;
            // The three calls run in this order: first the 3 by 2 cells, then the object lists,
            // then the walls from mazedata.
            g.genGrid();
            g.initObjectList();
            g.buildmaze();

            Assert.Equal(6, g.mazegrids.Length);
            // Neighbours share one wall object, so the upper wall of (0,0) is the same object as
            // the lower wall of (0,1).
            Assert.Same(g.GetGrid(0, 0).GetWall(WALLDIRECTION.UPPER), g.GetGrid(0, 1).GetWall(WALLDIRECTION.LOWER));
            Assert.Same(g.GetGrid(1, 0).GetWall(WALLDIRECTION.RIGHT), g.GetGrid(2, 0).GetWall(WALLDIRECTION.LEFT));
            Assert.False(g.GetGrid(0, 0).hasWall(WALLDIRECTION.RIGHT));
            Assert.False(g.GetGrid(1, 1).hasWall(WALLDIRECTION.LOWER));

            List<Path_node> path = PathFinding.FindPath(g.GetGrid(0, 0), g.GetGrid(2, 0));
            // The right wall of (1,0) blocks the direct step to (2,0), so the path climbs into row
            // 1 and comes back down.
            Assert.Equal(new[] { g.GetGrid(0, 0), g.GetGrid(1, 0), g.GetGrid(1, 1), g.GetGrid(2, 1), g.GetGrid(2, 0) }, path.Cast<MazeGrid>());
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void FindAllowPosition_ASmallLinkedTrapLinksOnlyTowardACellThatExists()
        {
            MazeScene s = Danger.OpenMaze();
            int w = (int)s.Generator.mazeinfo.maze_w;
            MazeObstacle fire = ((GameObject)Object.Instantiate(Resources.Load("prefabs/trap/OB017"))).GetComponent<MazeObstacle>();
            // Link2Grid makes the trap's position depend on its neighbouring cells.
            fire.Link2Grid = true;
            // The lower right corner: only its left slot has a neighbour on that side.
            MazeGrid corner = s.Generator.GetGrid(w - 1, 0);
            // FindAllowPosition may pick among slots, so ten calls must all give LL.
            for (int i = 0; i < 10; i++)
            {
                Assert.Equal(TRAPPOSTION.LL, fire.FindAllowPosition(corner));
            }
            // On the path, the left slot opens onto its neighbour there too.
            fire.dirtype = MazeObstacle.TRAPDIRTYPE.ONPATH;
            // With ONPATH, LL has to appear at least once in ten tries.
            Assert.Contains(TRAPPOSTION.LL, Enumerable.Range(0, 10).Select(i => fire.FindAllowPosition(corner)));
        }

        [Fact]
        public void HasWallOfASlot_LooksAtTheTwoSidesOfThatCorner()
        {
            MazeScene s = Danger.OpenMaze();
            int w = (int)s.Generator.mazeinfo.maze_w, h = (int)s.Generator.mazeinfo.maze_h;
            // The upper corners: walled above and on the left, and above and on the right.
            Assert.True(s.Generator.GetGrid(0, h - 1).hasWall(0));
            // At the upper right only the upper side of slot 0 is walled, and slot 0 reads false
            // there. Slot 1, whose two sides are both walled, reads true.
            Assert.False(s.Generator.GetGrid(w - 1, h - 1).hasWall(0));
            Assert.True(s.Generator.GetGrid(w - 1, h - 1).hasWall(1));
        }
    }
}
