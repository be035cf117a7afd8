using UnityEngine;
using System.Collections.Generic;

public class MazeGrid : Path_node
{
    public MazeObstacle mazeplacement = null;
    public Material chillmat;
    public MazeFloor floor;
    public float grid_x;
    public float grid_y;
    public Material[] mats;
    public MazeObstacle[] mazetrap = new MazeObstacle[5];
    public MazeWall[] wall = new MazeWall[4];
    public GameObject[] underfloor = new GameObject[4];
    /// <summary>
    /// Builds a cube from six faces of four vertices each, with two triangles per face. That gives
    /// 24 / 4 * 2 * 3 = 36 indices. Each face gets one random colour.
    /// </summary>
    Mesh MakeCube(float fSize)
    {
        float fHalfSize = fSize / 2.0f;

        Mesh m = new Mesh();

        m.vertices = new Vector3[] {
                                    new Vector3(-fHalfSize, fHalfSize , -fHalfSize),
                                    new Vector3(fHalfSize , fHalfSize , -fHalfSize),
                                    new Vector3(fHalfSize , -fHalfSize , -fHalfSize),
                                    new Vector3(-fHalfSize , -fHalfSize , -fHalfSize),

                                    new Vector3(-fHalfSize , fHalfSize , fHalfSize),
                                    new Vector3(fHalfSize , fHalfSize , fHalfSize),
                                    new Vector3(fHalfSize , fHalfSize , -fHalfSize),
                                    new Vector3(-fHalfSize , fHalfSize , -fHalfSize),

                                    new Vector3(-fHalfSize , -fHalfSize , fHalfSize),
                                    new Vector3(fHalfSize , -fHalfSize , fHalfSize),
                                    new Vector3(fHalfSize , fHalfSize , fHalfSize),
                                    new Vector3(-fHalfSize , fHalfSize , fHalfSize),

                                    new Vector3(-fHalfSize , -fHalfSize , -fHalfSize),
                                    new Vector3(fHalfSize , -fHalfSize , -fHalfSize),
                                    new Vector3(fHalfSize , -fHalfSize , fHalfSize),
                                    new Vector3(-fHalfSize , -fHalfSize , fHalfSize),

                                    new Vector3(-fHalfSize , fHalfSize , fHalfSize),
                                    new Vector3(-fHalfSize , fHalfSize , -fHalfSize),
                                    new Vector3(-fHalfSize , -fHalfSize , -fHalfSize),
                                    new Vector3(-fHalfSize , -fHalfSize , fHalfSize),

                                    new Vector3(fHalfSize , fHalfSize , -fHalfSize),
                                    new Vector3(fHalfSize , fHalfSize , fHalfSize),
                                    new Vector3(fHalfSize , -fHalfSize , fHalfSize),
                                    new Vector3(fHalfSize , -fHalfSize , -fHalfSize)
                                };
        int[] IB = new int[m.vertices.Length / 4 * 2 * 3];

        int nIndex = 0;
        for (int i = 0; i < m.vertices.Length; i += 4)
        {
            IB[nIndex++] = i;
            IB[nIndex++] = i + 1;
            IB[nIndex++] = i + 2;
            IB[nIndex++] = i;
            IB[nIndex++] = i + 2;
            IB[nIndex++] = i + 3;
        }
        m.triangles = IB;

        Color c = Color.red;
        Color[] cls = new Color[m.vertices.Length];
        for (int i = 0; i < cls.Length; i++)
        {
            if (i % 4 == 0)
            {
                c = new Color(Random.Range(0, 1.0f), Random.Range(0, 1.0f), Random.Range(0, 1.0f), 1);
            }
            cls[i] = c;


        }
        m.colors = cls;
        m.RecalculateNormals();
        return m;
    }

    /// <summary>
    /// The color argument is ignored. The floor is reset to mats unless it is marked freak or is
    /// missing.
    /// </summary>
    public override void changeNodeColor(Color color)
    {
        if (floor != null && !floor.freak)
        {
            floor.renderer.materials = mats;
        }
    }

    /// <summary>
    /// A wall with no MazeObstacle child, or whose obstacle has type DOOR, gives false here. Only
    /// other obstacle types give true.
    /// </summary>
    bool isDoor(MazeWall mw_)
    {
        if (mw_ == null)
            return false;

        MazeObstacle mo = mw_.GetComponentInChildren<MazeObstacle>();
        if (!mo) return false;


        if (mo.type == MazeObstacle.TRAPTYPE.DOOR)
            return false;



        return true;

    }
    /// <summary>
    /// Search types differ in what counts as passable. Type 0 needs no wall and a floor on the far
    /// side. Type 1 needs only no wall. Type 2 also passes through trap walls. Type 3 passes
    /// through trap walls for which isDoor returns true. Edge squares can give a null neighbour for
    /// types 1 to 3.
    /// </summary>
    public override List<Path_node> GetNeighbourNodes(int screachtype)
    {
        List<Path_node> lstedgenode = new List<Path_node>();
        if (screachtype == 0)
        {
            // GetNeighbourGrid is called again for the add, so both calls must return the same
            // square.
            if (!GetUpperWall() && GetNeighbourGrid(WALLDIRECTION.UPPER).floor)
                lstedgenode.Add(GetNeighbourGrid(WALLDIRECTION.UPPER));


            if (!GetlowerWall() && GetNeighbourGrid(WALLDIRECTION.LOWER).floor)
                lstedgenode.Add(GetNeighbourGrid(WALLDIRECTION.LOWER));

            if (!GetRightWall() && GetNeighbourGrid(WALLDIRECTION.RIGHT).floor)
                lstedgenode.Add(GetNeighbourGrid(WALLDIRECTION.RIGHT));

            if (!GetLeftWall() && GetNeighbourGrid(WALLDIRECTION.LEFT).floor)
                lstedgenode.Add(GetNeighbourGrid(WALLDIRECTION.LEFT));
        }
        else if (screachtype == 1)
        {

            if (!GetUpperWall())
                lstedgenode.Add(GetNeighbourGrid(WALLDIRECTION.UPPER));

            if (!GetlowerWall())
                lstedgenode.Add(GetNeighbourGrid(WALLDIRECTION.LOWER));

            if (!GetRightWall())
                lstedgenode.Add(GetNeighbourGrid(WALLDIRECTION.RIGHT));

            if (!GetLeftWall())
                lstedgenode.Add(GetNeighbourGrid(WALLDIRECTION.LEFT));
        }
        else if (screachtype == 2)
        {



            if (!GetUpperWall() || GetUpperWall().istrap)
                lstedgenode.Add(GetNeighbourGrid(WALLDIRECTION.UPPER));

            if (!GetlowerWall() || GetlowerWall().istrap)
                lstedgenode.Add(GetNeighbourGrid(WALLDIRECTION.LOWER));

            if (!GetRightWall() || GetRightWall().istrap)
                lstedgenode.Add(GetNeighbourGrid(WALLDIRECTION.RIGHT));

            if (!GetLeftWall() || GetLeftWall().istrap)
                lstedgenode.Add(GetNeighbourGrid(WALLDIRECTION.LEFT));
        }
        else if (screachtype == 3)
        {



            if (!GetUpperWall() || (GetUpperWall().istrap && isDoor(GetUpperWall())))
                lstedgenode.Add(GetNeighbourGrid(WALLDIRECTION.UPPER));

            if (!GetlowerWall() || (GetlowerWall().istrap && isDoor(GetlowerWall())))
                lstedgenode.Add(GetNeighbourGrid(WALLDIRECTION.LOWER));

            if (!GetRightWall() || (GetRightWall().istrap && isDoor(GetRightWall())))
                lstedgenode.Add(GetNeighbourGrid(WALLDIRECTION.RIGHT));

            if (!GetLeftWall() || (GetLeftWall().istrap && isDoor(GetLeftWall())))
                lstedgenode.Add(GetNeighbourGrid(WALLDIRECTION.LEFT));
        }

        return lstedgenode;
    }


    public void SetVirtualTrap(MazeObstacle mt_, WALLDIRECTION dir_, int sub)
    {

        SetTrap(mt_, dir_, sub, false);
    }
    public void SetTrap(MazeObstacle mt_, WALLDIRECTION dir_, int sub)
    {

        SetTrap(mt_, dir_, sub, true);
    }
    /// <summary>
    /// A placement is set up without filling any slot. The previous placement is deleted, so a
    /// square holds at most one.
    /// </summary>
    public void SetPlacement(MazeObstacle mt_, WALLDIRECTION dir_, int sub)
    {
        // The new placement goes through SetTrap before the old one is deleted, so any cleanup in
        // Delete runs after the new trap has moved.
        SetTrap(mt_, dir_, sub, false);
        if (mazeplacement != null)
            mazeplacement.Delete();
        mazeplacement = mt_;


    }
    /// <summary>
    /// Moves a trap into this square. It first clears the trap from every slot of the square it
    /// held before, so it is never listed twice. When realset is false only the position, parent,
    /// zone and colliders are updated; the slot arrays, start and exit squares and the trap list
    /// are left as they were.
    /// </summary>
    public void SetTrap(MazeObstacle mt_, WALLDIRECTION dir_, int sub, bool realset)
    {


        if (mt_.trapgrid != null)
        {
            for (int i = 0; i < mt_.trapgrid.mazetrap.Length; i++)
            {
                if (mt_.trapgrid.mazetrap[i] == mt_)
                {
                    mt_.trapgrid.mazetrap[i] = null;
                }
            }
        }
        mt_.direction = dir_;
        mt_.sub = sub;
        if (realset)
        {
            // Large traps are keyed by direction and small ones by sub slot, so both share the
            // five-entry mazetrap array. A direction of NONE indexes past the four walls, which is
            // why mazetrap has five slots and wall has four.
            if (mt_.size == MazeObstacle.TRAPSIZE.LARGE)
            {
                mazetrap[(int)dir_] = mt_;
            }
            else
            {
                mazetrap[sub] = mt_;
            }


                // A wall-type trap gets a MazeWall added to its own object. It is then marked
                // istrap so that pathfinding, wall shortening and zone changes can treat it apart
                // from plain walls.
                if (mt_.isWall)
                {
                    MazeWall tmpwall = mt_.gameObject.AddComponent<MazeWall>();
                    tmpwall.parent = this;
                    tmpwall.direction = dir_;
                    tmpwall.istrap = true;
                    if (dir_ != WALLDIRECTION.NONE)
                    {

                        wall[(int)dir_] = tmpwall;
                    }
                    // Shares the new trap wall with the neighbour facing it, so both squares see
                    // the same wall object.
                    LinkSameWall();
                }
           
            
            if (mt_.startgrid)
            {
                MazeGenerator.instance.startgrid = this;
            }
            if (mt_.exitgrid)
            {
                MazeGenerator.instance.exitgrid = this;

            }
            // Recomputes the maze totals after the trap lists change. In the editor the displayed
            // points are refreshed as well.
            MazeGenerator.instance.CalMazePt();
            if (MazeGenerator.instance.mode == MAZEMODE.EDITOR)
            {
                MazeEditorFlowControl.instance.updatepoint();

            }
            if (!MazeGenerator.instance.traplist.Contains(mt_))
                MazeGenerator.instance.traplist.Add(mt_);
        }
        // A floor trap replaces the floor. The editor only hides the floor so it can be undone,
        // but play mode destroys it and sets floor to null. Code that reads floor afterwards must
        // allow for null.
        if (mt_.floortrap)
        {

            if (MazeGenerator.instance.mode == MAZEMODE.EDITOR)
            {
                floor.renderer.enabled = false;
            }
            else
            {
                GameObject.DestroyObject(floor.gameObject);
                floor = null;

            }
        }



        // This is set after the old slot was cleared above. Setting it earlier would make the
        // cleanup loop search this square instead of the previous one.
        mt_.trapgrid = this;
        mt_.gameObject.transform.parent = MazeGenerator.instance.GetTrapParent().transform;

        mt_.gameObject.transform.localRotation = Quaternion.Euler(new Vector3(0, 180, 0));
        mt_.setGridpos((int)grid_x, (int)grid_y, sub);
        mt_.setDirection(dir_);
        mt_.ChangeZone(MazeGenerator.instance.mazeinfo.zone);

        if (MazeGenerator.instance.mode != MAZEMODE.EDITOR)
            mt_.enabled = true;

        // In the editor the trap's colliders are turned off and the trap stays disabled, so placed
        // traps do not fire while they are being edited.
        if (MazeGenerator.instance.mode == MAZEMODE.EDITOR)
        {
            Collider[] clds = mt_.gameObject.GetComponentsInChildren<Collider>();

            foreach (Collider cld in clds)
            {
                cld.enabled = false;
            }

        }

    }

    /// <summary>
    /// Returns the existing wall when the slot is filled, so calling this again never adds a second
    /// wall. Side walls and upper and lower walls use different rotations of the same thin prefab.
    /// </summary>
    public MazeWall CreateWall(WALLDIRECTION dir)
    {
        if (wall[(int)dir] != null)
            return wall[(int)dir];

        GameObject wallb = (GameObject)GameObject.Instantiate(Resources.Load("prefabs/wall/wall_thinner"));
        MazeWall tmpwall = wallb.GetComponent<MazeWall>();
        tmpwall.parent = this;

        // totalwall only gives each wall a distinct name. It grows for each wall created and is
        // never decreased here.
        wallb.name = "wall" + MazeWall.totalwall;
        wallb.transform.parent = this.gameObject.transform;

        if (dir == WALLDIRECTION.LEFT || dir == WALLDIRECTION.RIGHT)
        {
            wallb.transform.localRotation = Quaternion.Euler(new Vector3(90, 180, 0));
        }
        else
        {
            wallb.transform.localRotation = Quaternion.Euler(new Vector3(0, 270, 90));
        }


        if ((int)dir == 0)
        {
            wallb.transform.localPosition = new Vector3(0, 0.75f, 0);
        }
        if (dir == WALLDIRECTION.LOWER)
        {
            wallb.transform.localPosition = new Vector3(0, -0.75f, 0);
        }
        if (dir == WALLDIRECTION.LEFT)
        {
            wallb.transform.localPosition = new Vector3(-0.75f, 0, 0);
        }
        if (dir == WALLDIRECTION.RIGHT)
        {
            wallb.transform.localPosition = new Vector3(0.75f, 0, 0);
        }


        tmpwall.direction = dir;

        wall[(int)dir] = tmpwall;
        MazeWall.totalwall++;

        return tmpwall;
    }

    /// <summary>
    /// Replaces wall[wd] with a short prefab at the same place. The dir value selects the shift: 0
    /// is +0.14 on x, 1 is -0.14 on x, 2 is -0.14 on y, 3 is +0.14 on y, and -1 gives the
    /// supershort piece with no shift.
    /// </summary>
    void ReplaceWall(WALLDIRECTION w, int dir)
    {
        int wd = (int)w;
        if (dir == -1)
        {
            GameObject wallb = (GameObject)GameObject.Instantiate(Resources.Load("prefabs/wall/wall_supershort"));
            wallb.name = "ss" + dir + ":" + wall[wd].name;
            wallb.transform.parent = wall[wd].gameObject.transform.parent;
            wallb.transform.localPosition = wall[wd].gameObject.transform.localPosition;
            wallb.transform.localRotation = wall[wd].gameObject.transform.localRotation;

            GameObject.DestroyObject(wall[wd].gameObject);
            wall[wd] = wallb.GetComponent<MazeWall>();
            wall[wd].direction = w;
            wall[wd].parent = this;

            return;
        }

        GameObject wallc = (GameObject)GameObject.Instantiate(Resources.Load("prefabs/wall/wall_short"));
        wallc.name = "s" + dir + ":" + wall[wd].name;
        wallc.transform.parent = wall[wd].gameObject.transform.parent;
        wallc.transform.localPosition = wall[wd].gameObject.transform.localPosition;
        Quaternion qu = wall[wd].gameObject.transform.localRotation;
        // Rotation is reset before Translate, which works in local space, so the 0.14 shift is
        // along the grid axes. The wall's own rotation is restored afterwards.
        wallc.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, 0));

        GameObject.DestroyObject(wall[wd].gameObject);
        wall[wd] = wallc.GetComponent<MazeWall>();
        wall[wd].direction = w;
        wall[wd].parent = this;
        if (dir == 0)
        {
            wall[wd].gameObject.transform.Translate(new Vector3(0.14f, 0, 0));
        }
        if (dir == 1)
        {
            wall[wd].gameObject.transform.Translate(new Vector3(-0.14f, 0, 0));
        }
        if (dir == 2)
        {
            wall[wd].gameObject.transform.Translate(new Vector3(0, -0.14f, 0));
        }
        if (dir == 3)
        {
            wall[wd].gameObject.transform.Translate(new Vector3(0, 0.14f, 0));
        }
        wallc.transform.localRotation = qu;
    }

    GameObject Makeconcer()
    {
        GameObject wallconcer = (GameObject)GameObject.Instantiate(Resources.Load("prefabs/wall/wall_concer"));
        wallconcer.transform.parent = this.gameObject.transform;
        MazeWall cell = wallconcer.GetComponent<MazeWall>();


        // Zone folders are numbered from 1 while the enum starts at 0. Zone value 0 loads
        // zone1/wallcorner_zone1.
        int t = (int)MazeGenerator.instance.mazeinfo.zone;
        t++;
        // This writes to sharedMaterial, so the texture change reaches every object using that
        // material, not just this corner.
        cell.renderer.sharedMaterial.SetTexture("_MainTex", (Texture)Resources.Load("prefabs/wall/zone" + t + "/wallcorner_zone" + t));

        return wallconcer;
    }

    /// <summary>
    /// Every underfloor entry must be set, because each one is dereferenced before it is destroyed.
    /// </summary>
    public void ReomverUnderground()
    {
        MazeGrid t = MazeGenerator.instance.GetGrid(grid_x, grid_y + 1);
        MazeGrid b = MazeGenerator.instance.GetGrid(grid_x, grid_y - 1);
        MazeGrid l = MazeGenerator.instance.GetGrid(grid_x - 1, grid_y);
        MazeGrid r = MazeGenerator.instance.GetGrid(grid_x + 1, grid_y);
        for (int i = 0; i < underfloor.Length; i++)
        {
            GameObject.DestroyObject(underfloor[i].gameObject);
            underfloor[i] = null;
        }
    }

    /// <summary>
    /// Wall slots are 0 for upper, 1 for lower, 2 for left and 3 for right. The upper neighbour is
    /// at grid_y + 1. The neighbour's opposite slot is filled only when it is empty, so a wall the
    /// neighbour already owns is never replaced.
    /// </summary>
    public void LinkSameWall()
    {
        MazeGrid t = MazeGenerator.instance.GetGrid(grid_x, grid_y + 1);
        MazeGrid b = MazeGenerator.instance.GetGrid(grid_x, grid_y - 1);
        MazeGrid l = MazeGenerator.instance.GetGrid(grid_x - 1, grid_y);
        MazeGrid r = MazeGenerator.instance.GetGrid(grid_x + 1, grid_y);

        if (wall[0] != null && t != null && t.wall[1] == null)
        {
            t.wall[1] = wall[0];
        }

        if (wall[1] != null && b != null && b.wall[0] == null)
        {
            b.wall[0] = wall[1];
        }

        if (wall[2] != null && l != null && l.wall[3] == null)
        {
            l.wall[3] = wall[2];
        }

        if (wall[3] != null && r != null && r.wall[2] == null)
        {
            r.wall[2] = wall[3];
        }


    }

    /// <summary>
    /// Where this square and its neighbour hold two different walls on the same edge, this square's
    /// copy is destroyed, leaving one wall per edge.
    /// </summary>
    public void ClearSameWall()
    {
        MazeGrid t = MazeGenerator.instance.GetGrid(grid_x, grid_y + 1);
        MazeGrid b = MazeGenerator.instance.GetGrid(grid_x, grid_y - 1);
        MazeGrid l = MazeGenerator.instance.GetGrid(grid_x - 1, grid_y);
        MazeGrid r = MazeGenerator.instance.GetGrid(grid_x + 1, grid_y);

        if (wall[0] != null && t != null && t.wall[1] != null && t.wall[1] != wall[0])
        {
            GameObject.DestroyObject(wall[0].gameObject);
            wall[0] = null;
        }

        if (wall[1] != null && b != null && b.wall[0] != null && b.wall[0] != wall[1])
        {
            GameObject.DestroyObject(wall[1].gameObject);
            wall[1] = null;
        }

        if (wall[2] != null && l != null && l.wall[3] != null && l.wall[3] != wall[2])
        {
            GameObject.DestroyObject(wall[2].gameObject);
            wall[2] = null;
        }

        if (wall[3] != null && r != null && r.wall[2] != null && r.wall[2] != wall[3])
        {
            GameObject.DestroyObject(wall[3].gameObject);
            wall[3] = null;
        }

    }

    /// <summary>
    /// Where a wall meets a perpendicular wall, it is swapped for a shorter piece so the two do not
    /// overlap. Upper and lower walls are shortened only when the side square has no matching wall.
    /// For side walls, flag 1 means a meeting at the upper end, 2 at the lower end, and 3 at both
    /// ends, which uses the supershort piece.
    /// </summary>
    public void replaceWall()
    {
        MazeGrid t = MazeGenerator.instance.GetGrid(grid_x, grid_y + 1);
        MazeGrid b = MazeGenerator.instance.GetGrid(grid_x, grid_y - 1);
        MazeGrid l = MazeGenerator.instance.GetGrid(grid_x - 1, grid_y);
        MazeGrid r = MazeGenerator.instance.GetGrid(grid_x + 1, grid_y);

        // Trap walls are never swapped here, because ReplaceWall would destroy the trap's object.
        if (wall[0] != null && !wall[0].istrap && wall[2] != null && t != null && t.wall[2] != null)
        {
            if (l == null || l.wall[0] == null)
            {
                ReplaceWall(WALLDIRECTION.UPPER, 0);
            }
        }

        if (wall[0] != null && !wall[0].istrap && wall[3] != null && t != null && t.wall[3] != null)
        {
            if (r == null || r.wall[0] == null)
            {
                ReplaceWall(WALLDIRECTION.UPPER, 1);
            }
        }

        if (wall[1] != null && !wall[1].istrap && wall[2] != null && b != null && b.wall[2] != null)
        {
            if (l == null || l.wall[1] == null)
            {
                ReplaceWall(WALLDIRECTION.LOWER, 0);
            }

        }

        if (wall[1] != null && !wall[1].istrap && wall[3] != null && b != null && b.wall[3] != null)
        {
            if (r == null || r.wall[1] == null)
            {
                ReplaceWall(WALLDIRECTION.LOWER, 1);
            }
        }


        int flag = 0;
        if (wall[2] != null && !wall[2].istrap && wall[0] != null && l != null && l.wall[0] != null)
        {
            flag++;
        }
        if (wall[2] != null && !wall[2].istrap && wall[1] != null && l != null && l.wall[1] != null)
        {
            flag += 2;
        }
        if (flag == 1)
        {
            ReplaceWall(WALLDIRECTION.LEFT, 2);
        }
        if (flag == 2)
        {
            ReplaceWall(WALLDIRECTION.LEFT, 3);
        }
        if (flag == 3)
        {
            ReplaceWall(WALLDIRECTION.LEFT, -1);
        }

        flag = 0;
        if (wall[3] != null && !wall[3].istrap && wall[0] != null && r != null && r.wall[0] != null)
        {
            flag++;
        }
        if (wall[3] != null && !wall[3].istrap && wall[1] != null && r != null && r.wall[1] != null)
        {
            flag += 2;
        }
        if (flag == 1)
        {
            ReplaceWall(WALLDIRECTION.RIGHT, 2);
        }
        if (flag == 2)
        {
            ReplaceWall(WALLDIRECTION.RIGHT, 3);
        }
        if (flag == 3)
        {
            ReplaceWall(WALLDIRECTION.RIGHT, -1);
        }



    }


    /// <summary>
    /// Adds a corner piece only at an outer corner, that is where two walls of this square meet and
    /// neither the neighbour above or below nor the side neighbour continues a wall into that
    /// corner. This stops two squares from each adding a corner at the same spot.
    /// </summary>
    public void calconcer()
    {

        MazeGrid t = MazeGenerator.instance.GetGrid(grid_x, grid_y + 1);
        MazeGrid b = MazeGenerator.instance.GetGrid(grid_x, grid_y - 1);
        MazeGrid l = MazeGenerator.instance.GetGrid(grid_x - 1, grid_y);
        MazeGrid r = MazeGenerator.instance.GetGrid(grid_x + 1, grid_y);


        if (wall[0] != null && wall[2] != null)
        {
            if ((t == null || t.wall[2] == null) && (l == null || l.wall[0] == null))
            {

                GameObject wallconcer = Makeconcer();

                // Walls lie 0.75 from the square's centre, so the corners are at (±0.75, ±0.75).
                wallconcer.transform.localPosition = new Vector3(-0.75f, 0.75f, 0);
            }

        }
        if (wall[0] != null && wall[3] != null)
        {
            if ((t == null || t.wall[3] == null) && (r == null || r.wall[0] == null))
            {
                GameObject wallconcer = Makeconcer();

                wallconcer.transform.localPosition = new Vector3(0.75f, 0.75f, 0);

            }

        }
        if (wall[1] != null && wall[2] != null)
        {
            {
                if ((b == null || b.wall[2] == null) && (l == null || l.wall[1] == null))
                {
                    GameObject wallconcer = Makeconcer();


                    wallconcer.transform.localPosition = new Vector3(-0.75f, -0.75f, 0);

                }
            }

        }
        if (wall[1] != null && wall[3] != null)
        {
            if ((b == null || b.wall[3] == null) && (r == null || r.wall[1] == null))
            {
                GameObject wallconcer = Makeconcer();

                wallconcer.transform.localPosition = new Vector3(0.75f, -0.75f, 0);

            }

        }


    }




    /// <summary>
    /// Clears the four wall slots and the first four trap slots before any setup runs.
    /// </summary>
    void Awake()
    {
        for (int i = 0; i < 4; i++)
        {
            wall[i] = null;
            mazetrap[i] = null;
        }

    }

    /// <summary>
    /// Trap walls keep their own look and are skipped. The floor must be present here, so calling
    /// this after a floor trap has removed it in play mode would fail.
    /// </summary>
    public void changeZone(MAZEZONE z_)
    {

        for (int i = 0; i < wall.Length; i++)
        {
            if (wall[i] != null && !wall[i].istrap)
                wall[i].ChangeZone(z_);


        }
        int t = (int)z_;
        floor.ChangeZone(z_);
        t++;




        // chillmat is a shared asset reference, so every square using it gets the new cliff
        // texture.
        chillmat.SetTexture("_MainTex", (Texture)Resources.Load("prefabs/wall/zone" + t + "/cliff_zone" + t));


    }


    void Start()
    {

    }

    /// <summary>
    /// Returns a random empty trap slot from 0 to 3, or -1 when all four are filled. Slot 4 is
    /// never offered.
    /// </summary>
    public int RandomAExsitTrapSpace()
    {
        List<int> traplst_ = new List<int>();
        if (mazetrap[0] == null)
        {
            traplst_.Add(0);
        }

        if (mazetrap[1] == null)
        {
            traplst_.Add(1);
        }


        if (mazetrap[2] == null)
        {
            traplst_.Add(2);
        }

        if (mazetrap[3] == null)
        {
            traplst_.Add(3);
        }
        if (traplst_.Count == 0)
        {
            Debug.Log("traplst_.Count-1");
            return -1;
        }
        // Taking a value in 0 to 3212 modulo the count gives a near-even pick. With 3 free slots
        // it returns index 0, 1 or 2.
        int tmp = Random.Range(0, 3213) % traplst_.Count;
        return traplst_[tmp];
    }




    /// <summary>
    /// Returns the index of a random open side, or -1 when all sides are walled. The values are
    /// wall indices, so right is 3 and left is 2.
    /// </summary>
    public int RandomAExsitPath()
    {
        List<int> dirlst_ = new List<int>();

        if (GetUpperWall() == null)
        {
            dirlst_.Add(0);
        }

        if (GetlowerWall() == null)
        {
            dirlst_.Add(1);
        }

        if (GetRightWall() == null)
        {
            dirlst_.Add(3);
        }


        if (GetLeftWall() == null)
        {
            dirlst_.Add(2);
        }
        if (dirlst_.Count == 0)
        {
            return -1;
        }
        int tmp = Random.Range(0, 3213) % dirlst_.Count;
        return dirlst_[tmp];
    }
    /// <summary>
    /// Returns the index of a random walled side, or -1 when there is none. The values use the same
    /// indices as RandomAExsitPath.
    /// </summary>
    public int RandomAExsitWall()
    {
        List<int> walllst_ = new List<int>();

        if (GetUpperWall() != null)
        {
            walllst_.Add(0);
        }

        if (GetlowerWall()!=null)
        {
            walllst_.Add(1);
        }

        if (GetRightWall() != null)
        {
            walllst_.Add(3);
        }


        if (GetLeftWall() != null)
        {
            walllst_.Add(2);
        }
        if (walllst_.Count == 0)
        {
            return -1;
        }
        int tmp = Random.Range(0, 3213) % walllst_.Count;
        return walllst_[tmp];
    }

    public int CountWall()
    {
        int wallcount_ = 0;
        for (int i = 0; i < wall.Length; i++)
        {
            if (wall[i] != null)
                wallcount_++;


        }
        return wallcount_;
    }

    public int CountTrap()
    {
        int trapcount_ = 0;
        if (mazetrap[0] != null)
        {
            trapcount_++;
        }

        if (mazetrap[1] != null)
        {
            trapcount_++;
        }


        if (mazetrap[2] != null)
        {
            trapcount_++;
        }

        if (mazetrap[3] != null)
        {
            trapcount_++;
        }
        if (mazetrap[4] != null)
        {
            trapcount_++;
        }
        return trapcount_;
    }

    public MazeObstacle GetTrap(WALLDIRECTION dir)
    {
        return mazetrap[(int)dir];
    }
    public bool hasTrap(WALLDIRECTION dir)
    {
        return mazetrap[(int)dir] != null;
    }

    public bool hasTrap()
    {
        return mazetrap[0] != null || mazetrap[1] != null || mazetrap[2] != null || mazetrap[3] != null || mazetrap[4] != null;

    }

    public bool hasWall(WALLDIRECTION dir)
    {
        return wall[(int)dir] != null;
    }

    public bool hasWall()
    {

        return GetUpperWall() != null || GetRightWall() != null || GetlowerWall() != null || GetLeftWall() != null;

    }
    public bool hasWall(int sub)
    {

        if (sub == 0)
        {
            return GetUpperWall() != null && GetLeftWall() != null;
        }
        else if (sub == 1)
        {
            return GetUpperWall() != null && GetRightWall() != null;
        }
        else if (sub == 2)
        {
            return GetlowerWall() != null && GetLeftWall() != null;
        }
        else
        {
            return GetlowerWall() != null && GetRightWall() != null;
        }

    }

    /// <summary>
    /// Returns null for NONE or for any value other than the four sides. GetGrid can also return
    /// null at the maze edge.
    /// </summary>
    public MazeGrid GetNeighbourGrid(WALLDIRECTION wd)
    {
        if ((int)wd == 0)
            return MazeGenerator.instance.GetGrid(grid_x, grid_y + 1);
        if (wd == WALLDIRECTION.LOWER)
            return MazeGenerator.instance.GetGrid(grid_x, grid_y - 1);
        if (wd == WALLDIRECTION.LEFT)
            return MazeGenerator.instance.GetGrid(grid_x - 1, grid_y);
        if (wd == WALLDIRECTION.RIGHT)
            return MazeGenerator.instance.GetGrid(grid_x + 1, grid_y);
        return null;
    }


    /// <summary>
    /// The neighbour's slot is cleared only when it holds this same wall object, so a separate wall
    /// the neighbour owns on that edge is kept. The wall object itself is not destroyed.
    /// </summary>
    public void RemoveWall(WALLDIRECTION wd)
    {
        MazeGrid neighbour = GetNeighbourGrid(wd);
        if (neighbour)
        {
            if (neighbour.GetOppositeWall(wd) != null && wall[(int)wd] == neighbour.GetOppositeWall(wd))
                neighbour.wall[(int)MazeWall.GetOppositeDirection(wd)] = null;
        }
        wall[(int)wd] = null;

    }

    public MazeWall GetNonTrapWall(WALLDIRECTION wd)
    {
    
        if (wall[(int)wd] != null && !wall[(int)wd].istrap)
            return wall[(int)wd];
        return null;
    }

    public MazeWall GetWall(WALLDIRECTION wd)
    {
        return wall[(int)wd];
    }


    public MazeWall GetOppositeWall(WALLDIRECTION wd)
    {
        return wall[(int)MazeWall.GetOppositeDirection(wd)];
    }
    public MazeWall GetUpperWall()
    {

        return wall[(int)WALLDIRECTION.UPPER];
    }
    public MazeWall GetlowerWall()
    {
        return wall[(int)WALLDIRECTION.LOWER];
    }
    public MazeWall GetLeftWall()
    {
        return wall[(int)WALLDIRECTION.LEFT];
    }

    public MazeWall GetRightWall()
    {
        return wall[(int)WALLDIRECTION.RIGHT];
    }
    public void SetUpperWall(MazeWall m)
    {
        wall[(int)WALLDIRECTION.UPPER] = m;
    }
    public void SetlowerWall(MazeWall m)
    {
        wall[(int)WALLDIRECTION.LOWER] = m;
    }
    public void SetLeftWall(MazeWall m)
    {
        wall[(int)WALLDIRECTION.LEFT] = m;
    }

    public void SetRightWall(MazeWall m)
    {
        wall[(int)WALLDIRECTION.RIGHT] = m;
    }
}
