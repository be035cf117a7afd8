using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Builds the maze of cells, walls, doors, traps, chests and coins, and in play drives each frame
/// the objects that have no Update of their own: the player, the touch pad, the obstacles, the
/// zone environment and the mission goals.
/// </summary>
public class MazeGenerator : MonoBehaviour
{
    public static MazeGenerator instance;

    // Walls sit 0.75 from a cell's centre, so a cell is 1.5 units wide.
    public static float grid_size = 1.5f;
    public static bool hotkeyactive = true;
    public static int MAXGRIDTRAP = 2;

    public GENSTATE state;
    public MAZEMODE mode;
    public MazeInfo mazeinfo;
    public MazeGrid[] mazegrids;
    public MazeGrid startgrid;
    public MazeGrid exitgrid;
    public List<MazeObstacle> traplist = new List<MazeObstacle>();
    public GameObject desui;
    public int currentmazept;

    GameObject trapparent;
    bool pause = false;

    void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// Play mode builds the current level here, after every Awake has set its instance. The
    /// editor builds through genGrid, initObjectList and buildmaze once a maze is picked.
    /// </summary>
    void Start()
    {
        if (mode == MAZEMODE.EDITOR)
            return;

        mazeinfo = MazeInfo.LoadLevel(GameData.currentZone, GameData.currentlv);
        genGrid();
        initObjectList();
        buildmaze();

        // With no player yet, ChangeCharater makes one at the start grid and applies the zone
        // effects itself.
        if (PlayerControl.instance.mainplayer == null)
        {
            PlayerControl.instance.ChangeCharater(PLAYERID.CHA001);
        }
        else
        {
            PlayerControl.instance.mainplayer.transform.position = startgrid.transform.position;
            MazeZoneEnvironmentHandler.instance.ApplyEnviromentEffect(mazeinfo);
        }
        MinMapControl.instance.Setup();
        MissionControl.instance.init();

        // MainGameUiHandler asks for Playing only if the maze was finished before its Start ran.
        Ingame.GameManager.instance.statusNext = Ingame.GameManager.Status.Playing;
    }

    void Update()
    {
        if (mode == MAZEMODE.EDITOR || state != GENSTATE.FINISH || pause)
            return;

        Player player = PlayerControl.instance.mainplayer;
        if (player == null)
            return;

        float dt = Time.deltaTime;

        // Input first: the keys while one is held, then the touch pad, which wins while it shows;
        // the player uses the move given this frame and then clears it.
        if (NGUIINputControl.instance != null)
        {
            if (Input.GetKey(KeyCode.W) || Input.GetKey(KeyCode.A) || Input.GetKey(KeyCode.S) || Input.GetKey(KeyCode.D))
                NGUIINputControl.instance.UpdateObjWeb(dt);
            NGUIINputControl.instance.UpdateObj(dt);
        }
        player.UpdateObj(dt);

        // A copy, since an obstacle may delete itself or add another while it updates.
        MazeObstacle[] objs = traplist.ToArray();
        for (int i = 0; i < objs.Length; i++)
        {
            if (objs[i] != null && objs[i].CheckActiveObj())
                objs[i].UpdateObj(dt);
        }

        if (MazeZoneEnvironmentHandler.instance != null)
            MazeZoneEnvironmentHandler.instance.UpdateHandler(mazeinfo, dt);
        if (MissionControl.instance != null)
            MissionControl.instance.UpdategoalResult(dt);

        CheckExit(player);
    }

    /// <summary>
    /// Reaching the exit cell wins, once, while playing. A hidden exit object (GoToExit hides it)
    /// does not count.
    /// </summary>
    void CheckExit(Player player)
    {
        if (exitgrid == null || !player.alive)
            return;
        MazeObstacle exit = exitgrid.GetTrap(WALLDIRECTION.UPPER);
        if (exit == null || !exit.gameObject.activeSelf)
            return;
        if (player.GetCurrentGrid() != exitgrid)
            return;
        if (Ingame.GameManager.instance.statusCurr == Ingame.GameManager.Status.Playing)
        {
            Ingame.GameManager.instance.statusNext = Ingame.GameManager.Status.Win;
            Ingame.GameManager.instance.statusCurr = Ingame.GameManager.Status.End;
        }
    }

    /// <summary>
    /// Pausing stops the per-frame driving in Update and the obstacles' animations.
    /// </summary>
    public void Pause(bool yesno)
    {
        pause = yesno;
        for (int i = 0; i < traplist.Count; i++)
        {
            traplist[i].Pasue(yesno);
        }
    }

    public bool isPause()
    {
        return pause;
    }

    /// <summary>
    /// Puts every plain wall on layer 2 (Ignore Raycast) or back on layer 0. Trap walls keep their
    /// layer.
    /// </summary>
    public void SetAllwallIngroneRaycast(bool yesno)
    {
        for (int i = 0; i < mazegrids.Length; i++)
        {
            for (int j = 0; j < 4; j++)
            {
                MazeWall mw = mazegrids[i].GetNonTrapWall((WALLDIRECTION)j);
                if (mw != null)
                    mw.gameObject.layer = yesno ? 2 : 0;
            }
        }
    }

    /// <summary>
    /// Takes grid indexes; x runs along world x and y along world z. Null off the maze.
    /// </summary>
    public MazeGrid GetGrid(float x, float y)
    {
        if (x < 0 || y < 0 || x >= mazeinfo.maze_w || y >= mazeinfo.maze_h)
            return null;
        return mazegrids[(int)x + (int)y * (int)mazeinfo.maze_w];
    }

    /// <summary>
    /// Centre of cell (x, y), with the maze centred on this object: the inverse of
    /// Player.GetCurrentGrid.
    /// </summary>
    public Vector3 GetGridpos(int x, int y)
    {
        return new Vector3(x * grid_size - grid_size * mazeinfo.maze_w * 0.5f, 0, y * grid_size - grid_size * mazeinfo.maze_h * 0.5f);
    }

    public int CalMazePt()
    {
        currentmazept = 0;
        for (int i = 0; i < traplist.Count; i++)
        {
            currentmazept += traplist[i].cost;
        }
        return currentmazept;
    }

    public GameObject GetTrapParent()
    {
        if (trapparent == null)
        {
            trapparent = new GameObject("traps");
            trapparent.transform.parent = transform;
            trapparent.transform.localPosition = Vector3.zero;
        }
        return trapparent;
    }

    /// <summary>
    /// Replaces any earlier maze with maze_w x maze_h cells from prefabs/wall/grid, each with its
    /// floor, and closes the border. Cells are turned 90 degrees on x so their local y (the wall
    /// axis of MazeGrid) points along world z.
    /// </summary>
    public void genGrid()
    {
        if (mazegrids != null)
        {
            for (int i = 0; i < mazegrids.Length; i++)
            {
                if (mazegrids[i] != null)
                    Destroy(mazegrids[i].gameObject);
            }
        }

        int w = (int)mazeinfo.maze_w;
        int h = (int)mazeinfo.maze_h;
        mazegrids = new MazeGrid[w * h];
        Object gridres = Resources.Load("prefabs/wall/grid");
        for (int y = 0; y < h; y++)
        {
            for (int x = 0; x < w; x++)
            {
                GameObject go = (GameObject)Instantiate(gridres);
                go.name = "grid" + x + "_" + y;
                go.transform.parent = transform;
                go.transform.localPosition = GetGridpos(x, y);
                go.transform.localRotation = Quaternion.Euler(new Vector3(90, 0, 0));
                MazeGrid mg = go.GetComponent<MazeGrid>();
                mg.grid_x = x;
                mg.grid_y = y;
                mazegrids[x + y * w] = mg;
            }
        }

        for (int i = 0; i < mazegrids.Length; i++)
        {
            MazeGrid mg = mazegrids[i];
            if (mg.grid_y == h - 1)
                mg.CreateWall(WALLDIRECTION.UPPER);
            if (mg.grid_y == 0)
                mg.CreateWall(WALLDIRECTION.LOWER);
            if (mg.grid_x == 0)
                mg.CreateWall(WALLDIRECTION.LEFT);
            if (mg.grid_x == w - 1)
                mg.CreateWall(WALLDIRECTION.RIGHT);
        }
    }

    /// <summary>
    /// Drops the obstacles of an earlier maze and clears the doors and points.
    /// </summary>
    public void initObjectList()
    {
        if (trapparent != null)
            Destroy(trapparent);
        trapparent = null;
        traplist.Clear();
        startgrid = null;
        exitgrid = null;
        currentmazept = 0;
    }

    /// <summary>
    /// Lays the inner walls, from mazedata when LoadformString is set, else a random maze. The
    /// editor then only links the walls and hands over to GenDone. Play also places the doors,
    /// traps, chests and coins, then trims the walls.
    /// </summary>
    public void buildmaze()
    {
        int w = (int)mazeinfo.maze_w;
        int h = (int)mazeinfo.maze_h;
        int[] walls;
        if (mazeinfo.LoadformString)
            walls = ReadMaze(mazeinfo.mazedata, w * h);
        else
            walls = MazeAutoGenLogic.GenMaze(w, h);

        for (int i = 0; i < mazegrids.Length; i++)
        {
            for (int d = 0; d < 4; d++)
            {
                if ((walls[i] & (1 << d)) != 0)
                    mazegrids[i].CreateWall((WALLDIRECTION)d);
            }
        }

        if (mode == MAZEMODE.EDITOR)
        {
            for (int i = 0; i < mazegrids.Length; i++)
                mazegrids[i].ClearSameWall();
            for (int i = 0; i < mazegrids.Length; i++)
                mazegrids[i].LinkSameWall();
            for (int i = 0; i < mazegrids.Length; i++)
                mazegrids[i].changeZone(mazeinfo.zone);
            state = GENSTATE.FINISH;
            MazeEditorFlowControl.instance.GenDone();
            return;
        }

        // Zone first: changeZone needs the floor, which a floor trap removes.
        for (int i = 0; i < mazegrids.Length; i++)
            mazegrids[i].changeZone(mazeinfo.zone);

        SetDoor("prefabs/Exit/Enter", GetGrid(0, 0));
        SetDoor("prefabs/Exit/Exit", GetGrid(w - 1, h - 1));

        List<MazeGrid> cells = new List<MazeGrid>(mazegrids);
        if (mazeinfo.trapsetting != null)
        {
            for (int i = 0; i < mazeinfo.trapsetting.Length; i++)
            {
                for (int n = 0; n < mazeinfo.trapsetting[i].number; n++)
                {
                    GameObject go = (GameObject)Instantiate(mazeinfo.trapsetting[i].trapobject);
                    PlaceTrap(go.GetComponent<MazeObstacle>(), cells);
                }
            }
        }

        mazeinfo.totalchest = 0;
        for (int i = 0; i < mazeinfo.rewardlist.Count; i++)
        {
            MazeRewardSetting rs = mazeinfo.rewardlist[i];
            // dropweight is the chance in percent that this chest is laid.
            if (Random.Range(0, 100) >= rs.dropweight)
                continue;
            GameObject go = (GameObject)Instantiate(rs.chestobject);
            ChestObj chest = go.GetComponent<ChestObj>();
            chest.setitem(rs.itemid);
            chest.number = Random.Range(rs.min, rs.max + 1);
            if (PlaceObstacle(chest, cells))
                mazeinfo.totalchest++;
            else
                Destroy(go);
        }

        Ingame.MainGameManager.instance.totalCoin = PlaceCoins();

        // Each edge keeps one wall, walls are shortened where they meet while every cell still
        // owns its walls, then the neighbours are linked and corners added.
        for (int i = 0; i < mazegrids.Length; i++)
            mazegrids[i].ClearSameWall();
        for (int i = 0; i < mazegrids.Length; i++)
            mazegrids[i].replaceWall();
        for (int i = 0; i < mazegrids.Length; i++)
            mazegrids[i].LinkSameWall();
        for (int i = 0; i < mazegrids.Length; i++)
            mazegrids[i].calconcer();

        state = GENSTATE.FINISH;
    }

    /// <summary>
    /// mazedata holds one hex digit per cell, row y = 0 first and x left to right, each the wall
    /// mask of that cell (1 upper, 2 lower, 4 left, 8 right). White space is skipped; missing
    /// cells are open.
    /// </summary>
    static int[] ReadMaze(string data, int count)
    {
        int[] walls = new int[count];
        int n = 0;
        for (int i = 0; i < data.Length && n < count; i++)
        {
            if (char.IsWhiteSpace(data[i]))
                continue;
            walls[n] = System.Convert.ToInt32(data[i].ToString(), 16);
            n++;
        }
        return walls;
    }

    /// <summary>
    /// The door goes in slot 0 facing up; its startgrid or exitgrid flag makes SetTrap set the
    /// matching grid.
    /// </summary>
    void SetDoor(string path, MazeGrid mg)
    {
        GameObject go = (GameObject)Instantiate(Resources.Load(path));
        mg.SetTrap(go.GetComponent<MazeObstacle>(), WALLDIRECTION.UPPER, 0);
    }

    /// <summary>
    /// Places a trap and, for a twin trap, its twin. A door's key (DOORCHILD) goes only where the
    /// start reaches without passing the door. If either cannot be placed both are removed.
    /// </summary>
    void PlaceTrap(MazeObstacle mo, List<MazeGrid> cells)
    {
        if (!PlaceObstacle(mo, cells))
        {
            Destroy(mo.gameObject);
            return;
        }
        if (!mo.Twintrap)
            return;

        MazeObstacle twin = mo.GetTwinsObj();
        mo.twinstrap = twin;
        twin.twinstrap = mo;

        List<MazeGrid> area = cells;
        if (twin.type == MazeObstacle.TRAPTYPE.DOORCHILD)
        {
            MazeGrid block = mo.trapgrid;
            if (mo.direction != WALLDIRECTION.NONE)
                block = mo.trapgrid.GetNeighbourGrid(mo.direction);
            List<Path_node> found = MazeAutoGenLogic.FindArea(startgrid, block);
            area = new List<MazeGrid>();
            for (int i = 0; i < found.Count; i++)
                area.Add((MazeGrid)found[i]);
        }
        if (!PlaceObstacle(twin, area))
            mo.Delete();
    }

    /// <summary>
    /// Tries the cells in random order, skipping the door cells, and sets the obstacle in the
    /// first one whose slot, facing and limits allow it, by the same rules as the editor: a large
    /// obstacle needs an empty cell, a small one a cell under MAXGRIDTRAP.
    /// </summary>
    bool PlaceObstacle(MazeObstacle mo, List<MazeGrid> cells)
    {
        List<MazeGrid> left = new List<MazeGrid>(cells);
        while (left.Count > 0)
        {
            int k = Random.Range(0, left.Count);
            MazeGrid mg = left[k];
            left.RemoveAt(k);

            if (mg == startgrid || mg == exitgrid)
                continue;
            if (mo.floortrap && mg.floor == null)
                continue;
            if (mo.size == MazeObstacle.TRAPSIZE.LARGE && mg.hasTrap())
                continue;
            if (mo.size == MazeObstacle.TRAPSIZE.SMALL && mg.CountTrap() >= MAXGRIDTRAP)
                continue;

            TRAPPOSTION pos = mo.FindAllowPosition(mg);
            if (pos == TRAPPOSTION.FAIL)
                continue;
            WALLDIRECTION dir = mo.FindAllowDirection(mg, pos);
            if (mo.hasdirection && dir == WALLDIRECTION.NONE)
                continue;
            if (mo.Link2Grid)
            {
                MazeGrid other = mg.GetNeighbourGrid(dir);
                if (other == null || other.hasTrap(MazeWall.GetOppositeDirection(dir)))
                    continue;
            }

            mg.SetTrap(mo, dir, (int)pos);
            return true;
        }
        return false;
    }

    /// <summary>
    /// One coin at the centre of every floored cell but the door cells and cells holding an
    /// obstacle marked nocoin. Returns the number laid.
    /// </summary>
    int PlaceCoins()
    {
        Object coinres = Resources.Load("prefabs/misObj/Coin");
        int total = 0;
        for (int i = 0; i < mazegrids.Length; i++)
        {
            MazeGrid mg = mazegrids[i];
            if (mg == startgrid || mg == exitgrid || mg.floor == null)
                continue;

            bool nocoin = false;
            for (int j = 0; j < mg.mazetrap.Length; j++)
            {
                if (mg.mazetrap[j] != null && mg.mazetrap[j].nocoin)
                    nocoin = true;
            }
            if (nocoin)
                continue;

            GameObject go = (GameObject)Instantiate(coinres);
            go.transform.parent = GetTrapParent().transform;
            go.transform.localPosition = GetGridpos((int)mg.grid_x, (int)mg.grid_y);
            total++;
        }
        return total;
    }
}
