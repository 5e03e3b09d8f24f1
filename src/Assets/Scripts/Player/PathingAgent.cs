/*
 * Moves a transform along a path of level positions by a given distance per call, consuming whole
 * segments and writing the resulting cell back to the ILevelPosition. Pathfinding provides the
 * facing direction toward each new cell. Callers can set, read or clear the path and its current
 * index.
 */
using System.Linq;
using UnityEngine;

public class PathingAgent
{
    public eDirection Direction { get; private set; }

    private int[] _path;
    private int _index;
    private ILevelPosition _position;
    private Transform _transform;

    private LevelController levelController;
    private Pathfinding pathfinding;

    public PathingAgent(ILevelPosition position, Transform transform)
    {
        levelController = LevelController.Instance;
        pathfinding = Pathfinding.Instance;

        _position = position;
        _transform = transform;
        _path = null;
        Direction = eDirection.None;
    }

    /// <summary>
    /// Whole segments are consumed while the remaining distance covers them, and the rest
    /// interpolates along the current segment. Example: 0.3 from the next cell with movement 1.0
    /// and the following cell 1.0 further ends 0.7 along that segment.
    /// </summary>
    public void ProcessMovement(float movement)
    {
        if (!HasPath())
        {
            return;
        }

        int tile = _path[_index];
        Vector3 start = _transform.localPosition;
        Vector3 end = levelController.GetLevelPosition(tile);
        // The floor keeps the division nonzero when the agent already sits on the cell, and lets
        // the loop step past it.
        float dist = Mathf.Max(0.001f, Vector3.Distance(start, end));

        while (dist <= movement)
        {
            movement -= dist;
            start = end;

            _index++;
            if (_index < _path.Length)
            {
                tile = _path[_index];
                end = levelController.GetLevelPosition(tile);
                dist = Vector3.Distance(start, end);

                // Uses the position last written back, which still holds the cell from the start
                // of this call.
                Direction = pathfinding.Direction(_position.LevelPosition, tile);
            }
            else
            {
                // At the end of the path, Lerp with 0 leaves the agent exactly on the last cell,
                // and HasPath becomes false.
                movement = 0;
                break;
            }
        }

        _transform.localPosition = Vector3.Lerp(start, end, movement / dist);
        _position.LevelPosition = levelController.GetPosition(_transform.localPosition);
    }

    public bool PathContains(int tile)
    {
        return _path == null ? false : _path.Contains(tile);
    }

    public bool HasPath()
    {
        return _path != null && _path.Length > 0 && _index < _path.Length;
    }

    public void SetPath(int[] path, int index)
    {
        _path = path;
        _index = index;

        if (path != null && index < path.Length)
        {
            Direction = pathfinding.Direction(_position.LevelPosition, path[index]);
        }
    }

    public void SetPath(int[] path)
    {
        SetPath(path, 0);
    }

    public void ClearPath()
    {
        SetPath(null, 0);
    }

    public int PathLength()
    {
        return (_path == null) ? 0 : _path.Length;
    }

    public int GetPathIndex()
    {
        return _index;
    }

    public int[] GetPath()
    {
        return _path;
    }
}
