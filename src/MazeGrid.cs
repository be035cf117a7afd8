/*
 * Represents one square of the maze and holds the walls, traps and floor that belong to it.
 * Squares are looked up through MazeGenerator.instance.GetGrid, with the upper neighbour at grid_y
 * + 1 and the right neighbour at grid_x + 1. A wall on a shared edge can be held by both squares
 * in opposite slots: LinkSameWall shares it, ClearSameWall drops a duplicate and RemoveWall
 * unlinks both sides. Once walls exist, replaceWall swaps pieces that meet a perpendicular line
 * for shorter prefabs, and calconcer adds corner pieces at L-shaped corners. SetTrap fills the
 * five mazetrap slots, can turn a trap into a wall, and updates the generator's start, exit,
 * points and trap list, which GetNeighbourNodes then reads for its four search rules.
 */
using UnityEngine;
using System.Collections.Generic;

public class MazeGrid : Path_node
{
    /// <summary>
    /// The obstacle last given to SetPlacement; the next SetPlacement calls Delete() on it before
    /// storing the new one.
    /// </summary>
    public MazeObstacle mazeplacement = null;
    /// <summary>
    /// Material whose main texture changeZone swaps for the zone's cliff texture.
    /// </summary>
    public Material chillmat;
    public MazeFloor floor;
    /// <summary>
    /// Grid coordinates passed to GetGrid; neighbours differ by exactly 1, and SetTrap casts them
    /// to int for setGridpos.
    /// </summary>
    public float grid_x;
    public float grid_y;
    /// <summary>
    /// Materials assigned to the floor renderer by changeNodeColor.
    /// </summary>
    public Material[] mats;
    /// <summary>
    /// Five trap slots: small traps are stored by sub, LARGE traps by (int)direction. CountTrap and
    /// hasTrap() read all five, while RandomAExsitTrapSpace and Awake only touch slots 0 to 3.
    /// </summary>
    public MazeObstacle[] mazetrap = new MazeObstacle[5];
    /// <summary>
    /// Index 0 is upper, 1 lower, 2 left and 3 right, as LinkSameWall pairs them with neighbours;
    /// an entry may be the same object as the neighbour's opposite slot.
    /// </summary>
    public MazeWall[] wall = new MazeWall[4];
    /// <summary>
    /// Objects destroyed by ReomverUnderground; every entry must be set before it runs.
    /// </summary>
    public GameObject[] underfloor = new GameObject[4];
    /// <summary>
    /// Builds a cube of side fSize centred on the origin, with each face given its own random
    /// colour.
    /// </summary>
    Mesh MakeCube(float fSize)
    {
        float fHalfSize = fSize / 2.0f;

        Mesh mesh = new Mesh();

        // Six faces of four corners each, so 24 vertices; faces do not share vertices, which lets
        // each face carry its own colour and normal.
        mesh.vertices = new Vector3[] {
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
        // 24 / 4 * 2 * 3 = 36 indices: two triangles of three indices for each of the six faces.
        int[] indices = new int[mesh.vertices.Length / 4 * 2 * 3];

        int nIndex = 0;
        // Each quad is split along its diagonal from i to i + 2 into the triangles (i, i+1, i+2)
        // and (i, i+2, i+3).
        for (int i = 0; i < mesh.vertices.Length; i += 4)
        {
            indices[nIndex++] = i;
            indices[nIndex++] = i + 1;
            indices[nIndex++] = i + 2;
            indices[nIndex++] = i;
            indices[nIndex++] = i + 2;
            indices[nIndex++] = i + 3;
        }
        mesh.triangles = indices;

        Color color = Color.red;
        Color[] colors = new Color[mesh.vertices.Length];
        for (int i = 0; i < colors.Length; i++)
        {
            // A new opaque random colour starts at the first vertex of every face, so all four
            // corners of a face match; the red start value is replaced at i = 0.
            if (i % 4 == 0)
            {
                color = new Color(Random.Range(0, 1.0f), Random.Range(0, 1.0f), Random.Range(0, 1.0f), 1);
            }
            colors[i] = color;


        }
        mesh.colors = colors;
        // Normals are computed from the triangles already set; since faces share no vertices, each
        // face comes out flat.
        mesh.RecalculateNormals();
        return mesh;
    }

    /// <summary>
    /// Puts the mats array on the floor renderer unless the floor is gone or flagged freak.
    /// </summary>
    public override void changeNodeColor(Color color)
    {
        if (floor != null && !floor.freak)
        {
            floor.renderer.materials = mats;
        }
    }

    /// <summary>
    /// Returns true only when the wall has a MazeObstacle child whose type is not DOOR; a null
    /// wall, a wall with no obstacle and a DOOR obstacle all give false.
    /// </summary>
    bool isDoor(MazeWall mazeWall)
    {
        if (mazeWall == null)
            return false;

        MazeObstacle obstacle = mazeWall.GetComponentInChildren<MazeObstacle>();
        if (!obstacle) return false;


        if (obstacle.type == MazeObstacle.TRAPTYPE.DOOR)
            return false;



        return true;

    }
    /// <summary>
    /// Collects the adjacent squares reachable across each side under the rule picked by
    /// searchType; any value other than 0 to 3 returns an empty list.
    /// </summary>
    public override List<Path_node> GetNeighbourNodes(int searchType)
    {
        List<Path_node> neighbours = new List<Path_node>();
        // Rule 0: a side counts only if it has no wall and the neighbour still has a floor, so
        // squares whose floor a floor trap destroyed in play mode are skipped.
        if (searchType == 0)
        {
            if (!GetUpperWall() && GetNeighbourGrid(WALLDIRECTION.UPPER).floor)
                neighbours.Add(GetNeighbourGrid(WALLDIRECTION.UPPER));


            if (!GetlowerWall() && GetNeighbourGrid(WALLDIRECTION.LOWER).floor)
                neighbours.Add(GetNeighbourGrid(WALLDIRECTION.LOWER));

            if (!GetRightWall() && GetNeighbourGrid(WALLDIRECTION.RIGHT).floor)
                neighbours.Add(GetNeighbourGrid(WALLDIRECTION.RIGHT));

            if (!GetLeftWall() && GetNeighbourGrid(WALLDIRECTION.LEFT).floor)
                neighbours.Add(GetNeighbourGrid(WALLDIRECTION.LEFT));
        }
        else if (searchType == 1)
        {

            // Rule 1: any side without a wall, with no floor check.
            if (!GetUpperWall())
                neighbours.Add(GetNeighbourGrid(WALLDIRECTION.UPPER));

            if (!GetlowerWall())
                neighbours.Add(GetNeighbourGrid(WALLDIRECTION.LOWER));

            if (!GetRightWall())
                neighbours.Add(GetNeighbourGrid(WALLDIRECTION.RIGHT));

            if (!GetLeftWall())
                neighbours.Add(GetNeighbourGrid(WALLDIRECTION.LEFT));
        }
        else if (searchType == 2)
        {



            // Rule 2: trap walls are passable as well as open sides.
            if (!GetUpperWall() || GetUpperWall().istrap)
                neighbours.Add(GetNeighbourGrid(WALLDIRECTION.UPPER));

            if (!GetlowerWall() || GetlowerWall().istrap)
                neighbours.Add(GetNeighbourGrid(WALLDIRECTION.LOWER));

            if (!GetRightWall() || GetRightWall().istrap)
                neighbours.Add(GetNeighbourGrid(WALLDIRECTION.RIGHT));

            if (!GetLeftWall() || GetLeftWall().istrap)
                neighbours.Add(GetNeighbourGrid(WALLDIRECTION.LEFT));
        }
        else if (searchType == 3)
        {



            // Rule 3: a trap wall is passable only when isDoor returns true for it, that is when
            // its obstacle child exists and is not of type DOOR.
            if (!GetUpperWall() || (GetUpperWall().istrap && isDoor(GetUpperWall())))
                neighbours.Add(GetNeighbourGrid(WALLDIRECTION.UPPER));

            if (!GetlowerWall() || (GetlowerWall().istrap && isDoor(GetlowerWall())))
                neighbours.Add(GetNeighbourGrid(WALLDIRECTION.LOWER));

            if (!GetRightWall() || (GetRightWall().istrap && isDoor(GetRightWall())))
                neighbours.Add(GetNeighbourGrid(WALLDIRECTION.RIGHT));

            if (!GetLeftWall() || (GetLeftWall().istrap && isDoor(GetLeftWall())))
                neighbours.Add(GetNeighbourGrid(WALLDIRECTION.LEFT));
        }

        return neighbours;
    }


    /// <summary>
    /// Positions the trap on this square with realset false, so no slot, wall or generator state is
    /// changed.
    /// </summary>
    public void SetVirtualTrap(MazeObstacle trap, WALLDIRECTION direction, int sub)
    {

        SetTrap(trap, direction, sub, false);
    }
    public void SetTrap(MazeObstacle trap, WALLDIRECTION direction, int sub)
    {

        SetTrap(trap, direction, sub, true);
    }
    /// <summary>
    /// Places the trap like SetVirtualTrap, then makes it the current placement, deleting the
    /// previous one first.
    /// </summary>
    public void SetPlacement(MazeObstacle trap, WALLDIRECTION direction, int sub)
    {
        SetTrap(trap, direction, sub, false);
        if (mazeplacement != null)
            mazeplacement.Delete();
        mazeplacement = trap;


    }
    /// <summary>
    /// Moves a trap onto this square. With realset it is also recorded in a slot, possibly as a
    /// wall, and registered with the generator; without it only the position, floor handling and
    /// enable state are applied.
    /// </summary>
    public void SetTrap(MazeObstacle trap, WALLDIRECTION direction, int sub, bool realset)
    {


        // Removes the trap from every slot of the square it was on, including this one, so a moved
        // trap leaves no stale slot behind.
        if (trap.trapgrid != null)
        {
            for (int i = 0; i < trap.trapgrid.mazetrap.Length; i++)
            {
                if (trap.trapgrid.mazetrap[i] == trap)
                {
                    trap.trapgrid.mazetrap[i] = null;
                }
            }
        }
        trap.direction = direction;
        trap.sub = sub;
        if (realset)
        {
            // For example a small trap with sub 2 lands in slot 2 whatever its direction, while a
            // LARGE trap facing a side lands in that side's slot.
            if (trap.size == MazeObstacle.TRAPSIZE.LARGE)
            {
                mazetrap[(int)direction] = trap;
            }
            else
            {
                mazetrap[sub] = trap;
            }


                // A MazeWall with istrap true is added so wall lookups see the trap as a wall,
                // while rules 2 and 3 of GetNeighbourNodes can still pass it.
                if (trap.isWall)
                {
                    MazeWall trapWall = trap.gameObject.AddComponent<MazeWall>();
                    trapWall.parent = this;
                    trapWall.direction = direction;
                    trapWall.istrap = true;
                    if (direction != WALLDIRECTION.NONE)
                    {

                        wall[(int)direction] = trapWall;
                    }
                    // Shares the new trap wall into the neighbour's opposite slot when that slot
                    // is empty.
                    LinkSameWall();
                }
           
            
            if (trap.startgrid)
            {
                MazeGenerator.instance.startgrid = this;
            }
            if (trap.exitgrid)
            {
                MazeGenerator.instance.exitgrid = this;

            }
            // Points are recalculated after the slot and wall changes above, and the editor
            // display is refreshed from them.
            MazeGenerator.instance.CalMazePt();
            if (MazeGenerator.instance.mode == MAZEMODE.EDITOR)
            {
                MazeEditorFlowControl.instance.updatepoint();

            }
            // The Contains check keeps traplist free of duplicates when the same trap is set
            // again.
            if (!MazeGenerator.instance.traplist.Contains(trap))
                MazeGenerator.instance.traplist.Add(trap);
        }
        // Runs for virtual sets too. The editor only hides the floor so it can still be edited; in
        // play the floor is destroyed and nulled, which rule 0 of GetNeighbourNodes then treats as
        // no floor.
        if (trap.floortrap)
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



        // Set after the clearing loop above, so the next SetTrap on this trap clears this square's
        // slots.
        trap.trapgrid = this;
        trap.gameObject.transform.parent = MazeGenerator.instance.GetTrapParent().transform;

        // The fixed 180 degree turn on Y is applied before setGridpos and setDirection run.
        trap.gameObject.transform.localRotation = Quaternion.Euler(new Vector3(0, 180, 0));
        trap.setGridpos((int)grid_x, (int)grid_y, sub);
        trap.setDirection(direction);
        trap.ChangeZone(MazeGenerator.instance.mazeinfo.zone);

        // In play the trap component is enabled; in the editor its colliders are switched off
        // instead.
        if (MazeGenerator.instance.mode != MAZEMODE.EDITOR)
            trap.enabled = true;

        if (MazeGenerator.instance.mode == MAZEMODE.EDITOR)
        {
            Collider[] trapColliders = trap.gameObject.GetComponentsInChildren<Collider>();

            foreach (Collider trapCollider in trapColliders)
            {
                trapCollider.enabled = false;
            }

        }

    }

    /// <summary>
    /// Returns the existing wall on that side if there is one; otherwise builds a thin wall,
    /// parents it to this square and stores it in the slot.
    /// </summary>
    public MazeWall CreateWall(WALLDIRECTION dir)
    {
        if (wall[(int)dir] != null)
            return wall[(int)dir];

        GameObject wallObject = (GameObject)GameObject.Instantiate(Resources.Load("prefabs/wall/wall_thinner"));
        MazeWall newWall = wallObject.GetComponent<MazeWall>();
        newWall.parent = this;

        // The name uses the running MazeWall.totalwall count, raised below, so the wall made while
        // the count is 7 is named "wall7".
        wallObject.name = "wall" + MazeWall.totalwall;
        wallObject.transform.parent = this.gameObject.transform;

        // Side walls and upper or lower walls need different rotations of the same prefab to run
        // along their edge.
        if (dir == WALLDIRECTION.LEFT || dir == WALLDIRECTION.RIGHT)
        {
            wallObject.transform.localRotation = Quaternion.Euler(new Vector3(90, 180, 0));
        }
        else
        {
            wallObject.transform.localRotation = Quaternion.Euler(new Vector3(0, 270, 90));
        }


        // Each wall sits 0.75 from the centre toward its side; corners are at (plus or minus 0.75,
        // plus or minus 0.75), where calconcer places corner pieces.
        if (dir == WALLDIRECTION.UPPER)
        {
            wallObject.transform.localPosition = new Vector3(0, 0.75f, 0);
        }
        if (dir == WALLDIRECTION.LOWER)
        {
            wallObject.transform.localPosition = new Vector3(0, -0.75f, 0);
        }
        if (dir == WALLDIRECTION.LEFT)
        {
            wallObject.transform.localPosition = new Vector3(-0.75f, 0, 0);
        }
        if (dir == WALLDIRECTION.RIGHT)
        {
            wallObject.transform.localPosition = new Vector3(0.75f, 0, 0);
        }


        newWall.direction = dir;

        // Only this square's slot is set; LinkSameWall shares it with the neighbour.
        wall[(int)dir] = newWall;
        MazeWall.totalwall++;

        return newWall;
    }

    /// <summary>
    /// Replaces wall[index] with a short prefab at the same place. The shift value picks the move: 0
    /// is +0.14 on x, 1 is -0.14 on x, 2 is -0.14 on y, 3 is +0.14 on y, and -1 gives the
    /// supershort piece with no shift.
    /// </summary>
    void ReplaceWall(WALLDIRECTION side, int shift)
    {
        int index = (int)side;
        // wall[index] must be set, since its name and transform are read in both branches.
        if (shift == -1)
        {
            GameObject supershortWall = (GameObject)GameObject.Instantiate(Resources.Load("prefabs/wall/wall_supershort"));
            // The new name is built from the old one before that object is destroyed.
            supershortWall.name = "ss" + shift + ":" + wall[index].name;
            supershortWall.transform.parent = wall[index].gameObject.transform.parent;
            supershortWall.transform.localPosition = wall[index].gameObject.transform.localPosition;
            supershortWall.transform.localRotation = wall[index].gameObject.transform.localRotation;

            // Unity removes the destroyed object at the end of the frame; the slot is pointed at
            // the replacement right away.
            GameObject.DestroyObject(wall[index].gameObject);
            wall[index] = supershortWall.GetComponent<MazeWall>();
            wall[index].direction = side;
            wall[index].parent = this;

            return;
        }

        GameObject shortWall = (GameObject)GameObject.Instantiate(Resources.Load("prefabs/wall/wall_short"));
        shortWall.name = "s" + shift + ":" + wall[index].name;
        shortWall.transform.parent = wall[index].gameObject.transform.parent;
        shortWall.transform.localPosition = wall[index].gameObject.transform.localPosition;
        // The original rotation is kept so it can be restored once the shift is done.
        Quaternion rotation = wall[index].gameObject.transform.localRotation;
        // With zero local rotation, Translate's self axes line up with the square's own x and y,
        // so shifts move along the grid whatever the wall's orientation; for example an upper wall
        // at (0, 0.75) with shift 0 ends at (0.14, 0.75).
        shortWall.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, 0));

        GameObject.DestroyObject(wall[index].gameObject);
        wall[index] = shortWall.GetComponent<MazeWall>();
        wall[index].direction = side;
        wall[index].parent = this;
        if (shift == 0)
        {
            wall[index].gameObject.transform.Translate(new Vector3(0.14f, 0, 0));
        }
        if (shift == 1)
        {
            wall[index].gameObject.transform.Translate(new Vector3(-0.14f, 0, 0));
        }
        if (shift == 2)
        {
            wall[index].gameObject.transform.Translate(new Vector3(0, -0.14f, 0));
        }
        if (shift == 3)
        {
            wall[index].gameObject.transform.Translate(new Vector3(0, 0.14f, 0));
        }
        shortWall.transform.localRotation = rotation;
    }

    /// <summary>
    /// Instantiates a corner piece under this square and gives it the current zone's corner
    /// texture. The texture goes on sharedMaterial, so every renderer using that material shows it.
    /// </summary>
    GameObject Makeconcer()
    {
        GameObject wallconcer = (GameObject)GameObject.Instantiate(Resources.Load("prefabs/wall/wall_concer"));
        wallconcer.transform.parent = this.gameObject.transform;
        MazeWall corner = wallconcer.GetComponent<MazeWall>();


        // The zone value is raised by one for the path, so zone 0 loads
        // "prefabs/wall/zone1/wallcorner_zone1".
        int zoneNumber = (int)MazeGenerator.instance.mazeinfo.zone;
        zoneNumber++;
        corner.renderer.sharedMaterial.SetTexture("_MainTex", (Texture)Resources.Load("prefabs/wall/zone" + zoneNumber + "/wallcorner_zone" + zoneNumber));

        return wallconcer;
    }

    /// <summary>
    /// Destroys the four underfloor objects and clears their entries; each entry must be non-null,
    /// since its gameObject is read.
    /// </summary>
    public void ReomverUnderground()
    {
        MazeGrid upper = MazeGenerator.instance.GetGrid(grid_x, grid_y + 1);
        MazeGrid lower = MazeGenerator.instance.GetGrid(grid_x, grid_y - 1);
        MazeGrid left = MazeGenerator.instance.GetGrid(grid_x - 1, grid_y);
        MazeGrid right = MazeGenerator.instance.GetGrid(grid_x + 1, grid_y);
        for (int i = 0; i < underfloor.Length; i++)
        {
            GameObject.DestroyObject(underfloor[i].gameObject);
            underfloor[i] = null;
        }
    }

    /// <summary>
    /// For each side with a wall, puts that wall into the neighbour's opposite slot only if the
    /// slot is empty; a neighbour's own wall is kept, so one edge can still hold two objects.
    /// </summary>
    public void LinkSameWall()
    {
        MazeGrid upper = MazeGenerator.instance.GetGrid(grid_x, grid_y + 1);
        MazeGrid lower = MazeGenerator.instance.GetGrid(grid_x, grid_y - 1);
        MazeGrid left = MazeGenerator.instance.GetGrid(grid_x - 1, grid_y);
        MazeGrid right = MazeGenerator.instance.GetGrid(grid_x + 1, grid_y);

        if (wall[0] != null && upper != null && upper.wall[1] == null)
        {
            upper.wall[1] = wall[0];
        }

        if (wall[1] != null && lower != null && lower.wall[0] == null)
        {
            lower.wall[0] = wall[1];
        }

        if (wall[2] != null && left != null && left.wall[3] == null)
        {
            left.wall[3] = wall[2];
        }

        if (wall[3] != null && right != null && right.wall[2] == null)
        {
            right.wall[2] = wall[3];
        }


    }

    /// <summary>
    /// Where this square and a neighbour hold different wall objects on the same edge, destroys
    /// this square's copy and clears its slot, keeping the neighbour's. A wall already shared by
    /// LinkSameWall is the same object and is left alone.
    /// </summary>
    public void ClearSameWall()
    {
        MazeGrid upper = MazeGenerator.instance.GetGrid(grid_x, grid_y + 1);
        MazeGrid lower = MazeGenerator.instance.GetGrid(grid_x, grid_y - 1);
        MazeGrid left = MazeGenerator.instance.GetGrid(grid_x - 1, grid_y);
        MazeGrid right = MazeGenerator.instance.GetGrid(grid_x + 1, grid_y);

        if (wall[0] != null && upper != null && upper.wall[1] != null && upper.wall[1] != wall[0])
        {
            GameObject.DestroyObject(wall[0].gameObject);
            wall[0] = null;
        }

        if (wall[1] != null && lower != null && lower.wall[0] != null && lower.wall[0] != wall[1])
        {
            GameObject.DestroyObject(wall[1].gameObject);
            wall[1] = null;
        }

        if (wall[2] != null && left != null && left.wall[3] != null && left.wall[3] != wall[2])
        {
            GameObject.DestroyObject(wall[2].gameObject);
            wall[2] = null;
        }

        if (wall[3] != null && right != null && right.wall[2] != null && right.wall[2] != wall[3])
        {
            GameObject.DestroyObject(wall[3].gameObject);
            wall[3] = null;
        }

    }

    /// <summary>
    /// Where a wall meets a perpendicular wall, it is swapped for a shorter piece so the two do not
    /// overlap. Upper and lower walls are shortened only when the side square has no matching wall.
    /// For side walls, endMask 1 means a meeting at the upper end, 2 at the lower end, and 3 at both
    /// ends, which uses the supershort piece.
    /// </summary>
    public void replaceWall()
    {
        MazeGrid upper = MazeGenerator.instance.GetGrid(grid_x, grid_y + 1);
        MazeGrid lower = MazeGenerator.instance.GetGrid(grid_x, grid_y - 1);
        MazeGrid left = MazeGenerator.instance.GetGrid(grid_x - 1, grid_y);
        MazeGrid right = MazeGenerator.instance.GetGrid(grid_x + 1, grid_y);

        // Upper-left junction: this square's left wall continues into the upper square's left
        // wall. If the left square has no upper wall the horizontal line ends there, so the upper
        // wall is shortened and moved +0.14 on x, away from the junction.
        if (wall[0] != null && !wall[0].istrap && wall[2] != null && upper != null && upper.wall[2] != null)
        {
            if (left == null || left.wall[0] == null)
            {
                ReplaceWall(WALLDIRECTION.UPPER, 0);
            }
        }

        // Mirror case on the right: shift 1 moves the shortened upper wall -0.14 on x.
        if (wall[0] != null && !wall[0].istrap && wall[3] != null && upper != null && upper.wall[3] != null)
        {
            if (right == null || right.wall[0] == null)
            {
                ReplaceWall(WALLDIRECTION.UPPER, 1);
            }
        }

        // The same two tests for the lower wall, using the lower square's side walls and the side
        // squares' lower walls.
        if (wall[1] != null && !wall[1].istrap && wall[2] != null && lower != null && lower.wall[2] != null)
        {
            if (left == null || left.wall[1] == null)
            {
                ReplaceWall(WALLDIRECTION.LOWER, 0);
            }

        }

        if (wall[1] != null && !wall[1].istrap && wall[3] != null && lower != null && lower.wall[3] != null)
        {
            if (right == null || right.wall[1] == null)
            {
                ReplaceWall(WALLDIRECTION.LOWER, 1);
            }
        }


        // Bit 1 is set when the left square's upper wall meets this left wall at its top, bit 2
        // when its lower wall meets it at the bottom. For example walls at both ends give 1 + 2 =
        // 3 and the supershort piece.
        int endMask = 0;
        if (wall[2] != null && !wall[2].istrap && wall[0] != null && left != null && left.wall[0] != null)
        {
            endMask++;
        }
        if (wall[2] != null && !wall[2].istrap && wall[1] != null && left != null && left.wall[1] != null)
        {
            endMask += 2;
        }
        if (endMask == 1)
        {
            ReplaceWall(WALLDIRECTION.LEFT, 2);
        }
        if (endMask == 2)
        {
            ReplaceWall(WALLDIRECTION.LEFT, 3);
        }
        if (endMask == 3)
        {
            ReplaceWall(WALLDIRECTION.LEFT, -1);
        }

        // The mask is reset and the same test is run for the right wall against the right square.
        endMask = 0;
        if (wall[3] != null && !wall[3].istrap && wall[0] != null && right != null && right.wall[0] != null)
        {
            endMask++;
        }
        if (wall[3] != null && !wall[3].istrap && wall[1] != null && right != null && right.wall[1] != null)
        {
            endMask += 2;
        }
        if (endMask == 1)
        {
            ReplaceWall(WALLDIRECTION.RIGHT, 2);
        }
        if (endMask == 2)
        {
            ReplaceWall(WALLDIRECTION.RIGHT, 3);
        }
        if (endMask == 3)
        {
            ReplaceWall(WALLDIRECTION.RIGHT, -1);
        }



    }


    /// <summary>
    /// Adds a corner piece wherever two of this square's walls meet and neither line carries on
    /// into a neighbour. For example, with upper and left walls, no left wall on the upper square
    /// and no upper wall on the left square, a corner goes at (-0.75, 0.75). A new object is made
    /// on each call.
    /// </summary>
    public void calconcer()
    {

        MazeGrid upper = MazeGenerator.instance.GetGrid(grid_x, grid_y + 1);
        MazeGrid lower = MazeGenerator.instance.GetGrid(grid_x, grid_y - 1);
        MazeGrid left = MazeGenerator.instance.GetGrid(grid_x - 1, grid_y);
        MazeGrid right = MazeGenerator.instance.GetGrid(grid_x + 1, grid_y);


        if (wall[0] != null && wall[2] != null)
        {
            if ((upper == null || upper.wall[2] == null) && (left == null || left.wall[0] == null))
            {

                GameObject wallconcer = Makeconcer();

                wallconcer.transform.localPosition = new Vector3(-0.75f, 0.75f, 0);
            }

        }
        if (wall[0] != null && wall[3] != null)
        {
            if ((upper == null || upper.wall[3] == null) && (right == null || right.wall[0] == null))
            {
                GameObject wallconcer = Makeconcer();

                wallconcer.transform.localPosition = new Vector3(0.75f, 0.75f, 0);

            }

        }
        // Lower-left corner; the extra braces inside do not change the test.
        if (wall[1] != null && wall[2] != null)
        {
            {
                if ((lower == null || lower.wall[2] == null) && (left == null || left.wall[1] == null))
                {
                    GameObject wallconcer = Makeconcer();


                    wallconcer.transform.localPosition = new Vector3(-0.75f, -0.75f, 0);

                }
            }

        }
        if (wall[1] != null && wall[3] != null)
        {
            if ((lower == null || lower.wall[3] == null) && (right == null || right.wall[1] == null))
            {
                GameObject wallconcer = Makeconcer();

                wallconcer.transform.localPosition = new Vector3(0.75f, -0.75f, 0);

            }

        }


    }




    /// <summary>
    /// Clears slots 0 to 3 of both arrays; mazetrap[4] keeps the null it starts with.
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
    /// Retextures this square for a zone: non-trap walls and the floor change zone, and chillmat
    /// gets the cliff texture. The floor must still exist here.
    /// </summary>
    public void changeZone(MAZEZONE zone)
    {

        for (int i = 0; i < wall.Length; i++)
        {
            if (wall[i] != null && !wall[i].istrap)
                wall[i].ChangeZone(zone);


        }
        // The zone value is raised by one for the path, so zone 2 loads
        // "prefabs/wall/zone3/cliff_zone3".
        int zoneNumber = (int)zone;
        floor.ChangeZone(zone);
        zoneNumber++;




        chillmat.SetTexture("_MainTex", (Texture)Resources.Load("prefabs/wall/zone" + zoneNumber + "/cliff_zone" + zoneNumber));


    }


    void Start()
    {

    }

    /// <summary>
    /// Picks a random empty slot among 0 to 3, or -1 when all four are taken.
    /// </summary>
    public int RandomAExsitTrapSpace()
    {
        List<int> freeSlots = new List<int>();
        if (mazetrap[0] == null)
        {
            freeSlots.Add(0);
        }

        if (mazetrap[1] == null)
        {
            freeSlots.Add(1);
        }


        if (mazetrap[2] == null)
        {
            freeSlots.Add(2);
        }

        if (mazetrap[3] == null)
        {
            freeSlots.Add(3);
        }
        if (freeSlots.Count == 0)
        {
            Debug.Log("traplst_.Count-1");
            return -1;
        }
        // The integer Random.Range excludes its upper bound and gives 0 to 3212; the modulo maps
        // that onto the list, e.g. free slots [1, 3] and 2000 give 2000 % 2 = 0, which is slot 1.
        int pick = Random.Range(0, 3213) % freeSlots.Count;
        return freeSlots[pick];
    }




    /// <summary>
    /// Returns the wall index of a random side with no wall, using the 0 to 3 numbering of the wall
    /// array, or -1 when all four sides are walled.
    /// </summary>
    public int RandomAExsitPath()
    {
        List<int> openSides = new List<int>();

        if (GetUpperWall() == null)
        {
            openSides.Add(0);
        }

        if (GetlowerWall() == null)
        {
            openSides.Add(1);
        }

        // Right is added before left, so the list order is 0, 1, 3, 2, but each value is still the
        // side's wall index.
        if (GetRightWall() == null)
        {
            openSides.Add(3);
        }


        if (GetLeftWall() == null)
        {
            openSides.Add(2);
        }
        if (openSides.Count == 0)
        {
            return -1;
        }
        int pick = Random.Range(0, 3213) % openSides.Count;
        return openSides[pick];
    }
    /// <summary>
    /// Mirror of RandomAExsitPath: a random walled side, or -1 when no side has a wall.
    /// </summary>
    public int RandomAExsitWall()
    {
        List<int> walledSides = new List<int>();

        if (GetUpperWall() != null)
        {
            walledSides.Add(0);
        }

        if (GetlowerWall()!=null)
        {
            walledSides.Add(1);
        }

        if (GetRightWall() != null)
        {
            walledSides.Add(3);
        }


        if (GetLeftWall() != null)
        {
            walledSides.Add(2);
        }
        if (walledSides.Count == 0)
        {
            return -1;
        }
        int pick = Random.Range(0, 3213) % walledSides.Count;
        return walledSides[pick];
    }

    /// <summary>
    /// Trap walls and walls shared with a neighbour are counted too.
    /// </summary>
    public int CountWall()
    {
        int count = 0;
        for (int i = 0; i < wall.Length; i++)
        {
            if (wall[i] != null)
                count++;


        }
        return count;
    }

    /// <summary>
    /// Checks all five trap slots, including slot 4, which the random slot picker does not
    /// consider.
    /// </summary>
    public int CountTrap()
    {
        int count = 0;
        if (mazetrap[0] != null)
        {
            count++;
        }

        if (mazetrap[1] != null)
        {
            count++;
        }


        if (mazetrap[2] != null)
        {
            count++;
        }

        if (mazetrap[3] != null)
        {
            count++;
        }
        if (mazetrap[4] != null)
        {
            count++;
        }
        return count;
    }

    /// <summary>
    /// The direction is used directly as a slot index, which is where LARGE traps are stored.
    /// </summary>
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
    /// <summary>
    /// Corner test: sub 0 is upper-left, 1 upper-right, 2 lower-left, and any other value falls to
    /// lower-right.
    /// </summary>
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
    /// Upper is grid_y + 1 and right is grid_x + 1; a direction matching none of the four returns
    /// null.
    /// </summary>
    public MazeGrid GetNeighbourGrid(WALLDIRECTION wd)
    {
        if (wd == WALLDIRECTION.UPPER)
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
    /// Clears this side's slot and, when the neighbour's opposite slot holds the same object, that
    /// slot too; a different object there is kept. The wall's GameObject is not destroyed here.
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

    /// <summary>
    /// Returns the wall on that side only when it is not a trap wall.
    /// </summary>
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


    /// <summary>
    /// Called on a neighbour, e.g. neighbour.GetOppositeWall(UPPER) returns the neighbour's lower
    /// slot, the edge it shares with this square.
    /// </summary>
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
    /// <summary>
    /// The setters change only this square's slot; LinkSameWall shares a wall with the neighbour.
    /// </summary>
    public void SetUpperWall(MazeWall newWall)
    {
        wall[(int)WALLDIRECTION.UPPER] = newWall;
    }
    public void SetlowerWall(MazeWall newWall)
    {
        wall[(int)WALLDIRECTION.LOWER] = newWall;
    }
    public void SetLeftWall(MazeWall newWall)
    {
        wall[(int)WALLDIRECTION.LEFT] = newWall;
    }

    public void SetRightWall(MazeWall newWall)
    {
        wall[(int)WALLDIRECTION.RIGHT] = newWall;
    }
}
