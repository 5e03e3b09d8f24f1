/*
 * Loops a demonstration in which the player figure walks its route, a seeker then walks its own
 * route up to the player, and the player is destroyed with a particle burst and a scale tween.
 * Start positions are captured in Awake. Before each pass, ResetTutorial restores both positions,
 * the player's scale and animation, and the seeker's sprite flips. Route points use
 * TutorialWanderer.RouteItem, and movement uses its MoveTransformToPosition helper.
 */
using System.Collections;
using UnityEngine;

public class TutorialSeeker : ITutorial
{
    [SerializeField]
    Transform seeker;
    [SerializeField]
    Transform player;
    [SerializeField]
    ParticleSystem killParticles;
    [SerializeField]
    tk2dBaseSprite seekerSprite;
    [SerializeField]
    tk2dBaseSprite seekerEyesSprite;
    [SerializeField]
    TutorialWanderer.RouteItem[] playerRoute;
    [SerializeField]
    TutorialWanderer.RouteItem[] seekerRoute;

    Vector3 seekerStart;
    Vector3 playerStart;
    AtlasAnimator playerAnimator;

    protected override void Awake()
    {
        // These values are stored before base.Awake is called, so they exist by the time base code
        // runs.
        seekerStart = seeker.position;
        playerStart = player.position;
        playerAnimator = player.GetComponentInChildren<AtlasAnimator>();

        base.Awake();
    }

    protected override void ResetTutorial()
    {
        seeker.position = seekerStart;
        player.position = playerStart;
        player.localScale = Vector3.one;

        playerAnimator.Animation = AtlasAnimation.GetAnimation("BackMove");

        seekerSprite.FlipX = seekerEyesSprite.FlipX = false;
    }


    protected override IEnumerator ShowTutorial()
    {
        while (true)
        {
            ResetTutorial();

            for (int i = 0; i < playerRoute.Length; i++)
            {
                var item = playerRoute[i];
                Vector3 targ = item.transform.position;
                // Height is forced to 0 so the figures stay on the ground plane whatever height
                // the marker sits at.
                targ.y = 0f;
                playerAnimator.Animation = AtlasAnimation.GetAnimation(item.faceForward ? "FrontMove" : "BackMove");
                // Yielding the helper waits until the figure is within 0.1 units of the point, so
                // legs run strictly one after another.
                yield return TutorialWanderer.MoveTransformToPosition(player, targ, 3f);
            }

            for (int i = 0; i < seekerRoute.Length; i++)
            {
                var item = seekerRoute[i];
                Vector3 targ = item.transform.position;
                targ.y = 0f;
                // The body and eye sprites flip together and are mirrored when the point is marked
                // faceForward.
                seekerSprite.FlipX = seekerEyesSprite.FlipX = item.faceForward ? true : false;
                yield return TutorialWanderer.MoveTransformToPosition(seeker, targ, 3f);
            }

            yield return KillPlayer();
            yield return new WaitForSeconds(1f);
        }
    }

    private IEnumerator KillPlayer()
    {
        // A new particle instance is created at the player's position on every pass.
        var deathFx = Instantiate(killParticles);
        deathFx.transform.position = player.position;
        // The player grows to 1.5 scale in 0.4 s, then shrinks to 0 in 0.2 s from the completion
        // callback. The 0.6 s wait covers both tweens, and ResetTutorial sets the scale back to
        // one.
        Go.to(player, 0.4f, new GoTweenConfig().scale(1.5f).setEaseType(GoEaseType.BounceOut).onComplete(delegate (AbstractGoTween t)
        {
            Go.to(player, 0.2f, new GoTweenConfig().scale(0f).setEaseType(GoEaseType.BounceOut));
        }));
        yield return new WaitForSeconds(0.6f);
    }


    /// <summary>
    /// Moves the seeker one frame's step toward the player and returns true once it is within 0.5
    /// units.
    /// </summary>
    bool MoveSeekerToPlayer(Transform seeker, float speed)
    {
        seeker.position = Vector3.MoveTowards(seeker.position, player.position, speed * Time.deltaTime);
        float dist = Vector3.Distance(seeker.position, player.position);
        return dist <= 0.5f;
    }

}
