/*
 * Draws a fuse trailing the player as a chain of segment objects ending in a flame, with a length
 * that shrinks with the level timer. OnEnable spawns fuseSegments segments plus the flame in a
 * line along Vector3.forward. LateUpdate pins the first segment to the player and pulls each later
 * one toward its predecessor when it is farther than its allowed length, so the chain drags behind
 * like a rope. OnDisable destroys the spawned objects, which have no parent and would otherwise
 * stay in the scene.
 */
using UnityEngine;

public class PlayerFuse : MonoBehaviour
{
    public const float initialDistance = 0.1f;

    [SerializeField]
    private int fuseSegments;

    [SerializeField]
    private float maxDistance;
    [SerializeField]
    private float fuseMinPercent;

    [SerializeField]
    private Vector3 segmentOffset;
    [SerializeField]
    private Vector3 flameOffset;

    [SerializeField]
    private Transform fuseSegmentPrefab;
    [SerializeField]
    private Transform fuseFlamePrefab;

    private Transform[] segments;

    private LevelTimer levelTimer;

    private Vector3 GetSpawnDirection()
    {
        Player player = GetComponentInParent<Player>();
        Pathfinding pf = Pathfinding.Instance;
        if (pf.PositionInDirection(player.LevelPosition, eDirection.West) >= 0)
            return Vector3.forward;
        else if (pf.PositionInDirection(player.LevelPosition, eDirection.North) >= 0)
            return Vector3.right;
        else if (pf.PositionInDirection(player.LevelPosition, eDirection.East) >= 0)
            return Vector3.back;
        else if (pf.PositionInDirection(player.LevelPosition, eDirection.South) >= 0)
            return Vector3.left;
        return Vector3.forward;
    }

    void OnDisable()
    {
        if (segments != null)
        {
            foreach (Transform s in segments)
            {
                if (s != null)
                    Destroy(s.gameObject);
            }
        }

        segments = null;
    }

    void OnEnable()
    {
        // Any chain left from an earlier enable is destroyed before a new one is built.
        OnDisable();
        this.levelTimer = FindObjectOfType<LevelTimer>();

        Vector3 direction = Vector3.forward;

        // One extra slot holds the flame as the last element, e.g. 5 segments give an array of 6
        // with the flame at index 5.
        this.segments = new Transform[this.fuseSegments+1];
        for (int i = 0; i < this.fuseSegments; i++)
        {
            Transform t = Instantiate(this.fuseSegmentPrefab, null, true);
            t.position = transform.position + this.segmentOffset + (direction * PlayerFuse.initialDistance * i);
            this.segments[i] = t;
        }

        Transform flame = Instantiate(this.fuseFlamePrefab, null, true);
        flame.position = transform.position + this.segmentOffset + this.flameOffset + (Vector3.forward * PlayerFuse.initialDistance * this.fuseSegments);
        this.segments[this.fuseSegments] = flame;
    }

    void LateUpdate()
    {
        //Update fuse percent
        float fusePercent = 1f;
        // Each element owns an equal share of fusePercent. Element i gets the full maxDistance
        // when fusePercent covers its share, part of it inside the share, and zero below it,
        // because Lerp clamps its factor. E.g. with 6 elements and fusePercent 0.5, element 2 gets
        // the full distance and element 3 gets zero.
        float segmentMaxPercent = 1f / this.segments.Length;
        if (this.levelTimer != null)
        {
            fusePercent = this.levelTimer.GameTimer / this.levelTimer.MaxTimer;
        }
        // Remaps the percentage into fuseMinPercent..1 so some fuse remains when the timer runs
        // out; e.g. a minimum of 0.2 with half the time left gives 0.6, and no timer gives 1.
        fusePercent = this.fuseMinPercent + fusePercent * (1f - this.fuseMinPercent);

        //Update fuse segments
        for (int i=0;i<this.segments.Length;i++)
        {
            //Always make first segment where player is
            if (i == 0)
            {
                this.segments[i].position = transform.position + this.segmentOffset;
                continue;
            }

            //The flame's point on the fuse, without its offset
            Vector3 sourcePos = this.segments[i].position - (i + 1 == this.segments.Length ? flameOffset : Vector3.zero);
            Vector3 targetPos = this.segments[i-1].position;
            // The distance is measured at the predecessor's height, so only horizontal gaps are
            // limited and the segment takes on that height.
            sourcePos.y = targetPos.y;

            float dis = (targetPos - sourcePos).magnitude;

            float maxDis = Mathf.Lerp(0, this.maxDistance, (fusePercent - i * segmentMaxPercent) / segmentMaxPercent);

            //Shrink / pull
            if (dis > maxDis)
                sourcePos = Vector3.MoveTowards(sourcePos, targetPos, dis - maxDis);

            //Adjust if last segment (flame)
            if (i + 1 == this.segments.Length)
            {
                sourcePos += flameOffset;
            }

            this.segments[i].position = sourcePos;
        }
    }
}
