/*
 * Grid pathfinding over the current level, kept as a singleton. Cells are numbered row-major
 * (index = y * Width + x), and one bool per cell marks it walkable. The grid is built from the
 * level's tile list on spawn, cleared on despawn and updated when a movable tile toggles. Queries
 * give a neighbour, a straight run or a best-first route. Every query first rejects a missing
 * level and an out-of-range or unwalkable start.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public enum eDirection
{
    None = 0,
    North = 1,
    West = 2,
    South = 3,
    East = 4
}

public class Pathfinding
{
    #region Static Variables

    public static readonly int[] emptyPath = new int[0];

    public static readonly eDirection[] AllDirections = new eDirection[]
    {
        eDirection.North,
        eDirection.East,
        eDirection.South,
        eDirection.West
    };

    /// <summary>
    /// Per-cell search record used only by PathToPosition; a null entry means the cell was never
    /// reached.
    /// </summary>
    private class PathfindingTile
    {
        public enum eState
        {
            None,
            Open,
            Closed
        }

        public eState state;

        /// <summary>
        /// Cell this one was reached from, or -1 for the start; the route is rebuilt by following
        /// these.
        /// </summary>
        public int parent;
        public int position;
        public int step;
        /// <summary>
        /// Squared distance to the target; only its order matters, so the square root is skipped.
        /// </summary>
        public float distance;
    }

    #endregion

    /// <summary>
    /// Returned by PositionInDirection when no walkable neighbour exists.
    /// </summary>
    public const int emptyPosition = -1;

    private bool[] grid;
    private Level level;

    public Action<int, bool> OnPathStateChange;

    /// <summary>
    /// Built during type initialization. The constructor subscribes to level and tile events and
    /// builds the grid from the current level, or leaves it null when there is none.
    /// </summary>
    public static readonly Pathfinding Instance = new Pathfinding();

    private Pathfinding()
    {
        LevelController.OnLevelDespawning += OnLevelDespawning;
        LevelController.OnLevelSpawning += OnLevelSpawning;

        LevelMovableTile.OnMovableTileStateChange += OnMovableTileStateChange;

        OnLevelSpawning();
    }

    ~Pathfinding()
    {
        LevelController.OnLevelDespawning -= OnLevelDespawning;
        LevelController.OnLevelSpawning -= OnLevelSpawning;

        LevelMovableTile.OnMovableTileStateChange -= OnMovableTileStateChange;
    }

    private void OnMovableTileStateChange(LevelMovableTile tile)
    {
        if (tile == null)
        {
            return;
        }

        if (grid == null)
        {
            return;
        }

        int position = tile.LevelPosition;
        // A tile that is out is unwalkable. LevelPosition is used as an index, so it must lie
        // inside the grid.
        grid[position] = !tile.IsOut;
        if (OnPathStateChange != null)
        {
            OnPathStateChange(position, grid[position]);
        }
    }

    /// <summary>
    /// Gives the direction between two walkable cells in the same row or column, however far apart
    /// and whatever lies between them. Diagonal or identical cells give None. With Width 5, from 7
    /// (2,1) to 17 (2,3) gives South, because y grows southward.
    /// </summary>
    public eDirection Direction(int fromPosition, int toPosition)
    {
        if (level == null || grid == null)
        {
            return eDirection.None;
        }

        if (fromPosition < 0 || fromPosition >= grid.Length)
        {
            return eDirection.None;
        }

        if (!grid[fromPosition])
        {
            return eDirection.None;
        }

        if (toPosition < 0 || toPosition >= grid.Length)
        {
            return eDirection.None;
        }

        if (!grid[toPosition])
        {
            return eDirection.None;
        }

        int fromX = fromPosition % level.Width;
        int fromY = fromPosition / level.Width;
        int toX = toPosition % level.Width;
        int toY = toPosition / level.Width;

        if (fromX == toX && fromY == toY)
        {
            return eDirection.None;
        }

        if (fromX == toX)
        {
            return (fromY < toY) ? eDirection.South : eDirection.North;
        }

        if (fromY == toY)
        {
            return (fromX < toX) ? eDirection.East : eDirection.West;
        }

        return eDirection.None;
    }

    /// <summary>
    /// Grid north (y - 1) is world +x and grid east (x + 1) is world -z; None gives zero.
    /// </summary>
    public static Vector3 DirectionVector(eDirection direction)
    {
        switch (direction)
        {
            case eDirection.North:
                return new Vector3(1.0f, 0, 0);
            case eDirection.East:
                return new Vector3(0, 0, -1.0f);
            case eDirection.South:
                return new Vector3(-1.0f, 0, 0);
            case eDirection.West:
                return new Vector3(0, 0, 1.0f);
            case eDirection.None:
            default:
                return Vector3.zero;

        }
    }

    /// <summary>
    /// Returns the start plus every walkable cell reached by stepping one way until the grid edge
    /// or the first unwalkable cell; nothing past a gap is included. None returns just the start.
    /// </summary>
    public int[] PathInDirection(int fromPosition, eDirection direction)
    {
        if (level == null || grid == null)
        {
            return emptyPath;
        }

        if (fromPosition < 0 || fromPosition >= grid.Length)
        {
            return emptyPath;
        }

        if (!grid[fromPosition])
        {
            return emptyPath;
        }

        if(direction == eDirection.None)
        {
            return new int[] { fromPosition };
        }

        // A straight run can't exceed the longer side, so the list never grows.
        List<int> path = new List<int>(Mathf.Max(level.Width, level.Height));
        path.Add(fromPosition);

        int x = fromPosition % level.Width;
        int y = fromPosition / level.Width;

        while (true)
        {
            switch (direction)
            {
                case eDirection.North: y -= 1; break;
                case eDirection.East: x += 1; break;
                case eDirection.South: y += 1; break;
                case eDirection.West: x -= 1; break;
            }

            if (x < 0 || x >= level.Width)
            {
                break;
            }

            if (y < 0 || y >= level.Height)
            {
                break;
            }

            int position = y * level.Width + x;
            if (!grid[position])
            {
                break;
            }

            path.Add(position);
        }

        return path.ToArray();
    }

    /// <summary>
    /// Greedy best-first search. The open list is sorted so that the cell nearest the target is
    /// expanded next, and the search stops the moment the target is first reached. The route
    /// includes both ends but isn't always the shortest. When from equals to, the result is just
    /// that cell.
    /// </summary>
    public int[] PathToPosition(int fromPosition, int toPosition)
    {
        if (level == null || grid == null)
        {
            return emptyPath;
        }

        if (fromPosition < 0 || fromPosition >= grid.Length)
        {
            return emptyPath;
        }

        if (!grid[fromPosition])
        {
            return emptyPath;
        }

        if (toPosition < 0 || toPosition >= grid.Length)
        {
            return emptyPath;
        }

        if (!grid[toPosition])
        {
            return emptyPath;
        }

        // Local array, so the Shuffle call reorders this copy and not AllDirections; the order of
        // Check calls decides which parent a cell gets first.
        eDirection[] directions = new eDirection[] { eDirection.North, eDirection.East, eDirection.South, eDirection.West };

        Vector2 target = new Vector2(toPosition % level.Width, toPosition / level.Width);

        PathfindingTile[] tiles = new PathfindingTile[grid.Length];
        List<int> open = new List<int>(level.TilesCount);

        // Ignores out-of-grid and unwalkable cells. A new cell becomes Open with the given parent
        // and step, and an Open cell keeps the lower step. Closed cells are left alone.
        Action<int, int, int, int> Check = (parent, step, x, y) =>
            {
                if (x < 0 || x >= level.Width)
                {
                    return;
                }

                if (y < 0 || y >= level.Height)
                {
                    return;
                }

                int position = y * level.Width + x;

                if (!grid[position])
                {
                    return;
                }

                PathfindingTile tile = tiles[position];

                if (tile == null)
                {
                    tiles[position] = new PathfindingTile
                    {
                        state = PathfindingTile.eState.Open,
                        parent = parent,
                        position = position,
                        step = step,
                        distance = Vector2.SqrMagnitude(target - new Vector2(x, y))
                    };
                    open.Add(position);
                }
                else if (tile.state == PathfindingTile.eState.Open)
                {
                    if (step < tile.step)
                    {
                        tile.parent = parent;
                        tile.step = step;
                    }
                }
            };

        // Seeds the start cell with parent -1 and step 0.
        Check(-1, 0, fromPosition % level.Width, fromPosition / level.Width);

        while (open.Count > 0)
        {

            int index = open[open.Count - 1];
            open.RemoveAt(open.Count - 1);

            PathfindingTile tile = tiles[index];
            tile.state = PathfindingTile.eState.Closed;

            int nextStep = tile.step + 1;

            directions.Shuffle();
            int x = index % level.Width;
            int y = index / level.Width;
            for (int j = 0; j < directions.Length; j++)
            {
                switch (directions[j])
                {
                    case eDirection.North: Check(index, nextStep, x, y - 1); break;
                    case eDirection.East: Check(index, nextStep, x + 1, y); break;
                    case eDirection.South: Check(index, nextStep, x, y + 1); break;
                    case eDirection.West: Check(index, nextStep, x - 1, y); break;
                }
            }

            // The search stops as soon as the target has any record, before it is expanded, so the
            // route uses the first parent the target was given.
            if (tiles[toPosition] != null)
            {
                break;
            }

            // Sorts descending so the nearest cell is last and popped next: distances 9, 1, 4
            // become 9, 4, 1.
            open.Sort((a, b) => tiles[b].distance.CompareTo(tiles[a].distance));
        }

        if (tiles[toPosition] == null)
        {
            return emptyPath;
        }

        // Reuses the list to collect target, parents and start, then reverses it into
        // start-to-target order.
        open.Clear();
        open.Add(toPosition);

        PathfindingTile current = tiles[toPosition];
        while (current.parent >= 0)
        {
            open.Add(current.parent);
            current = tiles[current.parent];
        }

        open.Reverse();

        return open.ToArray();
    }

    /// <summary>
    /// Gives the walkable cell one step away, or emptyPosition. For None the coordinates don't
    /// change, so a walkable start returns itself. With Width 5, 6 moving East gives 7.
    /// </summary>
    public int PositionInDirection(int fromPosition, eDirection direction)
    {
        if (level == null || grid == null)
        {
            return emptyPosition;
        }

        if (fromPosition < 0 || fromPosition >= grid.Length)
        {
            return emptyPosition;
        }

        if (!grid[fromPosition])
        {
            return emptyPosition;
        }

        int x = fromPosition % level.Width;
        int y = fromPosition / level.Width;

        switch (direction)
        {
            case eDirection.North: y -= 1; break;
            case eDirection.East: x += 1; break;
            case eDirection.South: y += 1; break;
            case eDirection.West: x -= 1; break;
        }

        if (x < 0 || x >= level.Width)
        {
            return emptyPosition;
        }

        if (y < 0 || y >= level.Height)
        {
            return emptyPosition;
        }

        int position = y * level.Width + x;
        if (!grid[position])
        {
            return emptyPosition;
        }

        return position;
    }

    /// <summary>
    /// Routes while treating the player's cell as blocked, then restores that cell. With no
    /// controller, no player or the player at emptyPosition, it falls back to plain PathToPosition.
    /// Any other player position must lie inside the grid.
    /// </summary>
    public int[] PathToPositionAgainstPlayer(int fromPosition, int toPosition)
    {
        if (level == null || grid == null)
        {
            return emptyPath;
        }

        Player player = null;

        if(LevelController.Instance != null)
        {
            player = LevelController.Instance.Player;
        }

        if (player == null || player.LevelPosition == emptyPosition)
        {
            return PathToPosition(fromPosition, toPosition);
        }

        int position = player.LevelPosition;
        bool wasWalkable = grid[position];

        grid[position] = false;
        int[] path = PathToPosition(fromPosition, toPosition);
        grid[position] = wasWalkable;

        return path;
    }

    public bool TileInDirectionExists(int position, eDirection direction)
    {
        return !(PositionInDirection(position, direction) == emptyPosition);
    }

    public List<eDirection> GetAvailableDirections(int position)
    {
        List<eDirection> available = new List<eDirection>();
        foreach (eDirection d in AllDirections)
        {
            if (TileInDirectionExists(position, d))
            {
                available.Add(d);
            }
        }

        return available;
    }

    #region Event Handlers

    /// <summary>
    /// With both null, every query returns its empty result until the next level spawns.
    /// </summary>
    private void OnLevelDespawning()
    {
        grid = null;
        level = null;
    }

    /// <summary>
    /// Every cell starts unwalkable, and only indices listed in level.Tiles become walkable; each
    /// index must be below Width * Height.
    /// </summary>
    private void OnLevelSpawning()
    {
        LevelController controller = LevelController.Instance;
        if (controller == null || controller.CurrentLevel == null)
        {
            OnLevelDespawning();
            return;
        }

        level = controller.CurrentLevel;

        int[] tiles = level.Tiles;
        grid = new bool[level.Width * level.Height];
        for (int j = 0; j < tiles.Length; j++)
        {
            grid[tiles[j]] = true;
        }
    }

    #endregion
}
