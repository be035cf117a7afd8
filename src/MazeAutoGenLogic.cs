using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Maze layout helpers: the random maze MazeGenerator lays, and the area search the editor uses to
/// keep a door's key on the near side of the door.
/// </summary>
public static class MazeAutoGenLogic
{
    /// <summary>
    /// Cells reachable from start by open sides (search type 1, so trap walls block too) without
    /// entering block. Start comes first. A null start, or start equal to block, gives an empty
    /// list.
    /// </summary>
    public static List<Path_node> FindArea(MazeGrid start, MazeGrid block)
    {
        List<Path_node> area = new List<Path_node>();
        if (start == null || start == block)
            return area;

        area.Add(start);
        for (int i = 0; i < area.Count; i++)
        {
            List<Path_node> next = area[i].GetNeighbourNodes(1);
            for (int j = 0; j < next.Count; j++)
            {
                // Type 1 can give a null neighbour where the border has no wall.
                if (next[j] != null && next[j] != block && !area.Contains(next[j]))
                    area.Add(next[j]);
            }
        }
        return area;
    }

    /// <summary>
    /// Randomized depth-first carve over a w x h grid. Returns one wall mask per cell, index x + y
    /// * w, bit (1 &lt;&lt; WALLDIRECTION) set where the side is closed. Every cell is reachable
    /// from every other by exactly one path. Uses UnityEngine.Random, so a seed repeats the maze.
    /// </summary>
    public static int[] GenMaze(int w, int h)
    {
        int[] walls = new int[w * h];
        bool[] visited = new bool[w * h];
        for (int i = 0; i < walls.Length; i++)
        {
            walls[i] = 15;
        }
        if (walls.Length == 0)
            return walls;

        Stack<int> stack = new Stack<int>();
        int first = Random.Range(0, walls.Length);
        visited[first] = true;
        stack.Push(first);

        List<WALLDIRECTION> dirs = new List<WALLDIRECTION>();
        while (stack.Count > 0)
        {
            int cur = stack.Peek();
            int x = cur % w;
            int y = cur / w;

            dirs.Clear();
            if (y + 1 < h && !visited[cur + w])
                dirs.Add(WALLDIRECTION.UPPER);
            if (y > 0 && !visited[cur - w])
                dirs.Add(WALLDIRECTION.LOWER);
            if (x > 0 && !visited[cur - 1])
                dirs.Add(WALLDIRECTION.LEFT);
            if (x + 1 < w && !visited[cur + 1])
                dirs.Add(WALLDIRECTION.RIGHT);

            // A dead end: step back until a cell with an unvisited neighbour is found.
            if (dirs.Count == 0)
            {
                stack.Pop();
                continue;
            }

            WALLDIRECTION d = dirs[Random.Range(0, dirs.Count)];
            int next = cur;
            if (d == WALLDIRECTION.UPPER)
                next = cur + w;
            if (d == WALLDIRECTION.LOWER)
                next = cur - w;
            if (d == WALLDIRECTION.LEFT)
                next = cur - 1;
            if (d == WALLDIRECTION.RIGHT)
                next = cur + 1;

            walls[cur] &= ~(1 << (int)d);
            walls[next] &= ~(1 << (int)MazeWall.GetOppositeDirection(d));
            visited[next] = true;
            stack.Push(next);
        }
        return walls;
    }
}
