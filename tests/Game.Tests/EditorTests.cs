/*
 * Builds the GameEditor scene by hand from empty GameObjects and drives it with simulated mouse
 * input. The input goes through the plan camera onto maze cells. Build wires the generator in
 * editor mode, the selection, the scroll lists and the flow controller, and only then activates
 * the root. The tests then choose a maze pack, which moves the flow into zone editing, and set the
 * start and exit. After that, gotoState switches to trap editing, and each step is checked through
 * the generator's lists and the flow's message label. Every test gets a fresh instance, so the
 * constructor rebuilds the scene each time.
 */
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>The maze editor scene: pick a maze pack, edit its walls and doors, place traps, and the rules check.</summary>
    public class EditorTests : GameTest
    {
        /// <summary>
        /// Set once by Build and shared by the helpers and tests of the same instance.
        /// </summary>
        MazeEditorFlowControl flow;
        MazeGenerator gen;
        Camera plan;
        GameObject enter, exit;
        MazeEditorUIScorller_Maze packs;
        MazeEditorUIScorller_Trap traps;

        public EditorTests()
        {
            MotionManager.Clear();
            // A fixed seed makes the maze walls come out the same on every run, so the cell
            // searches below find the same cells.
            UnityEngine.Random.seed = 7;
            Build();
            // One frame lets the newly activated components run their start-up code.
            Frames(1);
        }

        static T Node<T>(GameObject parent, string name) where T : Component
        {
            var go = new GameObject(name);
            go.transform.parent = parent.transform;
            // Transform is already on every GameObject and cannot be added twice, so an existing
            // component is reused before AddComponent is tried.
            return go.GetComponent<T>() ?? go.AddComponent<T>();
        }

        static GameObject Node(GameObject parent, string name)
        {
            return Node<Transform>(parent, name).gameObject;
        }

        /// <summary>What the GameEditor scene holds: the generator in editor mode, the plan camera
        /// looking down on the maze, the selection and the editor's panels.</summary>
        void Build()
        {
            var root = new GameObject("GameEditor");
            // The root stays inactive while references are assigned, so no component's Awake or
            // OnEnable runs before its fields are set.
            root.SetActive(false);
            gen = Node<MazeGenerator>(root, "maze");
            gen.mode = MAZEMODE.EDITOR;
            plan = Node<Camera>(root, "planview");
            plan.orthographic = true;
            plan.orthographicSize = 10;
            plan.transform.position = new Vector3(0, 20, 0);
            // Straight down from 20 units up, with an orthographic size of 10, so the maze's x and
            // z map directly onto the viewport.
            plan.transform.rotation = Quaternion.Euler(90, 0, 0);
            EditorSelection selection = Node<EditorSelection>(root, "selection");
            selection.planview = plan;
            selection.gplan = Node<Renderer>(root, "gplan").gameObject;
            selection.shadowwall = Node<MazeWall>(root, "shadowwall");
            // The shadow wall needs a Renderer of its own besides the MazeWall.
            selection.shadowwall.gameObject.AddComponent<Renderer>();

            packs = Node<MazeEditorUIScorller_Maze>(root, "mazepack");
            packs.MazeScorllview = Node(packs.gameObject, "scroll");
            Node<UIScrollView>(packs.MazeScorllview, "mazeview");
            packs.scrollroot = Node(packs.MazeScorllview, "grid");
            packs.TypeScorllview = Node(packs.gameObject, "types");
            Node<UIScrollView>(packs.TypeScorllview, "view");
            packs.Typeroot = Node(packs.TypeScorllview, "grid");
            packs.typebn = Node(packs.gameObject, "typebn");
            packs.tw = Node<TweenWidth>(packs.gameObject, "tw");
            packs.tp = Node<TweenPosition>(packs.gameObject, "tp");

            traps = Node<MazeEditorUIScorller_Trap>(root, "trapui");
            traps.TrapScorllview = Node(traps.gameObject, "scroll");
            Node<UIScrollView>(traps.TrapScorllview, "view");
            traps.scrollroot = Node(traps.TrapScorllview, "grid");
            traps.DrapPlane = Node(root, "dragplane");
            traps.TrapBn = Node(traps.gameObject, "trapbn");
            traps.filter = Node(traps.gameObject, "filter");
            traps.filterbn = Node(traps.gameObject, "filterbn");
            MazeEditorUIScorller_Item items = Node<MazeEditorUIScorller_Item>(root, "itemui");
            items.chestbn = Node(items.gameObject, "chestbn");

            GameObject zone = Node(root, "zoneedit");
            enter = Node<EnterPointDragBn>(zone, "enter").gameObject;
            exit = Node<ExitPointDragBn>(zone, "exit").gameObject;
            GameObject twins = Node(root, "twins");
            Node<TwinUIControl>(twins, "control").dragbn = Node<Editor_TwinsObjBn>(twins, "dragbn");

            flow = Node<MazeEditorFlowControl>(root, "flow");
            flow.mormgr = Node<MazeObjResMgr>(root, "resmgr");
            flow.mazepackUI = packs;
            flow.TrapUI = traps;
            flow.ItemUI = items;
            flow.ButtonUI = Node(root, "buttons");
            flow.ZoneEditUI = zone;
            flow.WallUI = Node(root, "walls");
            flow.ZoomUI = Node(root, "zoom");
            flow.TwinsUI = twins;
            flow.Textmsg = Node<UILabel>(root, "msg");
            flow.SetpControlBack = Node(root, "back");
            flow.SetpControlNext = Node(root, "next");
            flow.SetpControlstep1 = Node(root, "step1");
            flow.SetpControlstep2 = Node(root, "step2");
            flow.SetpControlstep3 = Node(root, "step3");
            flow.mazepointui = Node<UILabel>(root, "points");
            flow.mazename = Node<UILabel>(root, "name");
            root.SetActive(true);
        }

        MazeGrid Cell(int x, int y)
        {
            return gen.GetGrid(x, y);
        }

        /// <summary>Points the mouse at a spot on the maze as the plan camera sees it.</summary>
        void Aim(MazeGrid cell, float dx = 0, float dz = 0)
        {
            // The offsets dx and dz are in world units, which lets a drop aim at the edge of a
            // cell instead of its centre. The viewport point is scaled by the screen size into
            // pixels.
            Vector3 v = plan.WorldToViewportPoint(cell.transform.position + new Vector3(dx, 0, dz));
            Input.SetMouse(new Vector3(v.x * Screen.width, v.y * Screen.height, 0));
        }

        void DragTo(GameObject button, MazeGrid cell, float dx = 0, float dz = 0)
        {
            // Press, move, a zero drag, then release: the drop lands wherever Aim put the mouse
            // before the release.
            UICamera.Press(button, true);
            Aim(cell, dx, dz);
            UICamera.Drag(button, new Vector2(0, 0));
            UICamera.Press(button, false);
        }

        MazePackIcon ChoosePack()
        {
            MazePackIcon icon = packs.scrollroot.GetComponentsInChildren<MazePackIcon>()[0];
            UICamera.Click(icon.gameObject);
            // A frame gives the generator time to build the chosen pack's maze.
            Frames(1);
            return icon;
        }

        [Fact]
        public void EditorBuildsThePackEditsWallsAndDoorsPlacesTrapsAndChecksTheRules()
        {
            MazePackIcon[] icons = packs.scrollroot.GetComponentsInChildren<MazePackIcon>();
            Assert.Equal(9, icons.Length);
            Assert.Equal("6x6 Grassland", icons[0].title.text);
            Assert.All(icons, i => Assert.Equal(i.mp.locked, i.locked.enabled));
            // Icons are laid out 150 units apart along x.
            Assert.Equal(new[] { 0f, 150f, 300f }, icons.Take(3).Select(i => i.transform.localPosition.x));
            Assert.True(packs.gameObject.activeSelf);

            ChoosePack();
            Assert.Equal(MazeEditorFlowControl.EDITORSTATE.EDITZONE, flow.state);
            Assert.False(packs.gameObject.activeSelf);
            Assert.True(flow.WallUI.activeSelf);
            // The first pack is 6x6, giving 36 grids.
            Assert.Equal(36, gen.mazegrids.Length);
            Assert.Equal("Enter point is missing !!", flow.Textmsg.text);

            // A double click takes out an inner wall; the border stays.
            MazeGrid owner = gen.mazegrids.First(g => Enumerable.Range(0, 4).Any(d => g.GetWall((WALLDIRECTION)d) != null && g.GetNeighbourGrid((WALLDIRECTION)d) != null));
            WALLDIRECTION side = Enumerable.Range(0, 4).Select(d => (WALLDIRECTION)d).First(d => owner.GetWall(d) != null && owner.GetNeighbourGrid(d) != null);
            UICamera.DoubleClick(owner.GetWall(side).gameObject);
            Assert.False(owner.hasWall(side));
            MazeWall border = Cell(0, 0).GetWall(WALLDIRECTION.LOWER);
            UICamera.DoubleClick(border.gameObject);
            Assert.True(Cell(0, 0).hasWall(WALLDIRECTION.LOWER));

            DragTo(enter, Cell(0, 0));
            Assert.Same(Cell(0, 0), gen.startgrid);
            Assert.Equal("exit point is missing !!", flow.Textmsg.text);
            // The exit dropped just beside the start is rejected.
            DragTo(exit, Cell(0, 0), -0.15f, -0.15f);
            Assert.Equal("exit is too close or No way out!!", flow.Textmsg.text);
            DragTo(exit, Cell(5, 5));
            Assert.Same(Cell(5, 5), gen.exitgrid);
            Assert.Equal("Everything Fine!!", flow.Textmsg.text);
            Assert.Equal("0/30", flow.mazepointui.text);

            // Traps come from the list, which filters by cost, and are dragged onto free cells.
            flow.gotoState(MazeEditorFlowControl.EDITORSTATE.EDITRAP);
            traps.loadTrap(2, 2);
            Assert.Equal(new[] { "OB017", "OB021" }, traps.scrollroot.GetComponentsInChildren<ObstacleScollItem>().Select(i => i.title.text));
            traps.loadTrap(-1, -1);
            GameObject npc = traps.scrollroot.GetComponentsInChildren<ObstacleScollItem>().First(i => i.title.text == "NPC001A").gameObject;
            // One NPC001A adds 3 to both the trap list and the points.
            DragTo(npc, Cell(2, 2));
            Assert.Equal(3, gen.traplist.Count);
            Assert.Equal("3/30", flow.mazepointui.text);
            Assert.Equal("Everything Fine!!", flow.Textmsg.text);
            // A second drop on the occupied cell (2,2) and a drop on the start cell (0,0) are both
            // refused, so the count stays at 3.
            DragTo(npc, Cell(2, 2));
            DragTo(npc, Cell(0, 0));
            Assert.Equal(3, gen.traplist.Count);

            // Over the budget of 30 points the check says so.
            for (int x = 1; x < 5 && gen.currentmazept <= 30; x++)
                for (int y = 1; y < 5 && gen.currentmazept <= 30; y++)
                    if (Cell(x, y).mazetrap.All(t => t == null)) DragTo(npc, Cell(x, y));
            Assert.Equal(33, gen.currentmazept);
            Assert.Equal("you r run out of point", flow.Textmsg.text);
            Frames(2);
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void MazeIconsDragTheMazeList()
        {
            UIScrollView view = packs.MazeScorllview.GetComponentInChildren<UIScrollView>();
            // Every icon's drag component points at the pack list's scroll view, so dragging an
            // icon scrolls the list.
            Assert.All(packs.scrollroot.GetComponentsInChildren<UIDragScrollView>(), d => Assert.Same(view, d.scrollView));
        }

        [Fact]
        public void DoorKeyGoesOnACellTheStartReachesBeforeTheDoor()
        {
            ChoosePack();
            DragTo(enter, Cell(0, 0));
            DragTo(exit, Cell(5, 5));
            flow.gotoState(MazeEditorFlowControl.EDITORSTATE.EDITRAP);

            // A door on an open side of an inner cell, dragged from a button of its own.
            DragObjBn doorbn = Node<DragObjBn>(traps.gameObject, "doorbn");
            doorbn.dragicon = Node(traps.gameObject, "dragicon");
            doorbn.dragobj = (GameObject)Resources.Load("prefabs/trap/OB046");
            // An inner cell with its UPPER or RIGHT side open. If UPPER has a wall, RIGHT must be
            // open, so the chosen side is always free.
            MazeGrid doorcell = gen.mazegrids.First(g => g.grid_x > 1 && g.grid_x < 4 && g.grid_y > 1 && g.grid_y < 4 && !(g.hasWall(WALLDIRECTION.UPPER) && g.hasWall(WALLDIRECTION.RIGHT)));
            WALLDIRECTION side = doorcell.hasWall(WALLDIRECTION.UPPER) ? WALLDIRECTION.RIGHT : WALLDIRECTION.UPPER;
            // The 0.3 offset moves the drop toward the chosen side, so it lands on that edge.
            DragTo(doorbn.gameObject, doorcell, side == WALLDIRECTION.RIGHT ? 0.3f : 0f, side == WALLDIRECTION.UPPER ? 0.3f : 0f);
            // Placing a door moves the flow into TWINSTRAP, where it waits for the door's key.
            Assert.Equal(MazeEditorFlowControl.EDITORSTATE.TWINSTRAP, flow.state);

            // Its key goes on a cell the start reaches without passing the door.
            MazeGrid keycell = MazeAutoGenLogic.FindArea(gen.startgrid, doorcell).Cast<MazeGrid>()
                .First(g => g != gen.startgrid && g != gen.exitgrid && g.CountTrap() == 0);
            // Dropping the key returns the flow to EDITRAP, and exactly one Key001 sits on the
            // chosen cell.
            DragTo(TwinUIControl.instance.dragbn.gameObject, keycell, -0.6f, 0.6f);
            Assert.Equal(MazeEditorFlowControl.EDITORSTATE.EDITRAP, flow.state);
            Assert.Same(keycell, gen.traplist.OfType<Key001>().Single().trapgrid);
        }
    }
}
