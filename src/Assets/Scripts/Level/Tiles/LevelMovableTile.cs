/*
 * A tile that sinks by a fixed height or rises back over a fixed time when toggled, and announces
 * each toggle through a static event. A toggle flips IsOut and starts a coroutine that lerps the
 * local position. A new move stops the running one and measures from the previous target, not the
 * current position, so rapid toggles never leave the tile stranded between heights.
 */
using System.Collections;
using UnityEngine;

public class LevelMovableTile : LevelTile
{
    public static System.Action<LevelMovableTile> OnMovableTileStateChange;

    public bool IsOut { get; private set; }
    private Vector3 _cachedPosition;
    private bool _moving;
    [SerializeField]
    private float _height = 0.5f;
    [SerializeField]
    private float _time = 0.25f;

    public void MoveOut()
    {
        StopAllCoroutines();
        // If a move is in flight, measure from its target so an interrupted move still lands
        // exactly one height step from where it was heading.
        StartCoroutine(Move((_moving ? _cachedPosition : transform.localPosition) - new Vector3(0, _height, 0)));
    }

    public void MoveIn()
    {
        StopAllCoroutines();
        StartCoroutine(Move((_moving ? _cachedPosition : transform.localPosition) + new Vector3(0, _height, 0)));
    }

    public void SetMaterial(Material mat)
    {
        MeshRenderer renderer = GetMeshRenderer();
        if (renderer != null)
        {
            renderer.material = mat;
        }
    }

    private IEnumerator Move(Vector3 target)
    {
        Vector3 start = transform.localPosition;
        _cachedPosition = target;
        _moving = true;
        float countedTime = 0;
        while (countedTime < _time)
        {
            countedTime += Time.deltaTime;
            // On the last frame t can exceed 1; Vector3.Lerp clamps it, so the tile stops exactly
            // on target.
            float t = countedTime / _time;
            transform.localPosition = Vector3.Lerp(start, target, t);
            yield return null;
        }
        _moving = false;
    }

    public void OnSwitchToggle(LevelTrigger trigger)
    {
        OnSwitchToggle();
    }
    public void OnSwitchToggle()
    {
        if (IsOut)
        {
            MoveIn();
        }
        else
        {
            MoveOut();
        }

        // IsOut flips at once, before the animation ends, so listeners see the new state
        // immediately.
        IsOut = !IsOut;

        if (OnMovableTileStateChange != null)
        {
            OnMovableTileStateChange(this);
        }
    }
}
