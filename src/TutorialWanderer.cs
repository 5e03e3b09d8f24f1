/*
 * Loops a demonstration in which the player walks a route and a wanderer then walks its own route.
 * It also provides the RouteItem point type and the MoveTransformToPosition helper that
 * TutorialSeeker uses. Start positions are taken in Awake, and ResetTutorial restores them, along
 * with the player's scale and animation, at the top of each pass.
 */
using System.Collections;
using UnityEngine;

public class TutorialWanderer : ITutorial {
    [SerializeField]
    Transform wanderer;
    [SerializeField]
    Transform player;
    [SerializeField]
    RouteItem[] playerRoute;
    [SerializeField]
    RouteItem[] wandererRoute;
    Vector3 playerStart;
    Vector3 wandererStart;
    AtlasAnimator playerAnimator;
    
    

    protected override void Awake()
    {
        playerStart = player.position;
        wandererStart = wanderer.position;
        playerAnimator = player.GetComponentInChildren<AtlasAnimator>();

        base.Awake();
    }

    protected override void ResetTutorial()
    {
        player.position = playerStart;
        player.localScale = Vector3.one;
        wanderer.position = wandererStart;

        playerAnimator.Animation = AtlasAnimation.GetAnimation("BackMove");
    }


	protected override IEnumerator ShowTutorial()
	{
        var animator = wanderer.GetComponentInChildren<tk2dSpriteAnimator>();
        while (true)
		{
            ResetTutorial();
            


            for (int i = 0; i < playerRoute.Length; i++)
            {
                var item = playerRoute[i];
                Vector3 targ = item.transform.position;
                targ.y = 0f;
                // The animation is chosen per leg: FrontMove when the point is marked faceForward,
                // BackMove otherwise.
                playerAnimator.Animation = AtlasAnimation.GetAnimation(item.faceForward ? "FrontMove" : "BackMove");
                yield return MoveTransformToPosition(player, targ, 3f);
            }

            for (int i = 0; i < wandererRoute.Length; i++)
            {
                var item = wandererRoute[i];
                Vector3 targ = item.transform.position;
                targ.y = 0f;
                // The wanderer starts only after the player has reached the last point of its
                // route.
                yield return MoveTransformToPosition(wanderer, targ, 3f);
            }

            yield return new WaitForSeconds(1f);
        }
	}

    /// <summary>
    /// Moves at most speed times the frame time on each frame, so speed is in units per second, and
    /// stops once within 0.1 units. For example, a 3-unit leg at speed 3 takes about one second.
    /// The distance check comes before the yield, so arriving ends the coroutine without an extra
    /// frame.
    /// </summary>
    public static IEnumerator MoveTransformToPosition(Transform mover, Vector3 targ, float speed)
    {
        while (true)
        {
            mover.position = Vector3.MoveTowards(mover.position, targ, speed * Time.deltaTime);
            float dst = Vector3.Distance(mover.position, targ);
            if (dst < 0.1f)
            {
                break;
            }
            yield return null;
        }
    }

    /// <summary>
    /// Serializable so routes can be set in the inspector. The transform only supplies a target
    /// position, and the callers set its y to 0.
    /// </summary>
    [System.Serializable]
    public struct RouteItem
    {
        public Transform transform;
        public bool faceForward;
    }
}
