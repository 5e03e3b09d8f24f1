/*
 * Base for level tiles: it stores the tile's level index, caches its mesh renderer and animates
 * spawning and despawning with Go tweens. Spawn moves the tile 30 units down and tweens it back to
 * its original local position. Despawn tweens it 30 units up and destroys it on completion. Each
 * tween waits a random delay below one second.
 */
using UnityEngine;

public class LevelTile : MonoBehaviour, ILevelPosition
{
    public const float transitionDuration = 1f;
    public const float transitionRandomDelay = 1f;
    public const float transitionHeight = 30f;

    public int LevelPosition { get; set; }
    public bool HasBeenTouched { get; set; }

    private MeshRenderer _meshRenderer;

    public MeshRenderer GetMeshRenderer()
    {
        if (_meshRenderer == null)
        {
            _meshRenderer = GetComponent<MeshRenderer>();
        }
        return _meshRenderer;
    }

    GameObject ILevelPosition.gameObject { get { return this.gameObject; } }

    public void Despawn()
    {
        // An inactive or disabled tile skips the tween and is destroyed at once.
        if (isActiveAndEnabled)
        {
            float delay = Random.Range(0, transitionRandomDelay);

            Vector3 newPosition = transform.localPosition + Vector3.up * transitionHeight;
            Go.to(transform, transitionDuration, 
                new GoTweenConfig().localPosition(newPosition).setEaseType(GoEaseType.QuintInOut).setDelay(delay)
                    .onComplete((tween => { Destroy(this.gameObject); }))
                );
        }
        else
        {
            Destroy(this.gameObject);
        }
    }

    public void Spawn()
    {
        float delay = Random.Range(0, transitionRandomDelay);

        Vector3 newPosition = transform.localPosition;
        transform.localPosition += Vector3.down * transitionHeight;
        Go.to(transform, transitionDuration, 
            new GoTweenConfig().localPosition(newPosition).setEaseType(GoEaseType.QuintInOut).setDelay(delay)
            );
    }

    void OnDestroy()
    {
        // Stops any tween still driving this transform, such as an unfinished Spawn.
        Go.killAllTweensWithTarget(transform);
    }
}
