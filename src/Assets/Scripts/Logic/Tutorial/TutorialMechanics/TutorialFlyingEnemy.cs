/*
 * Loops a chase in which a flying enemy homes in on a player walking back and forth between two
 * tiles. When caught, the player is punched out of sight. Awake captures the start positions and
 * the animator, and ResetTutorial restores them at the top of each loop. Each pass of the inner
 * loop advances both characters by one frame.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TutorialFlyingEnemy : ITutorial
{
    [SerializeField] Transform player;
    [SerializeField] Transform flyingEnemy;
    [SerializeField] Vector3 topTile;
    [SerializeField] Vector3 bottomTile;
    [SerializeField] AtlasAnimation playerFrontFrames;
    [SerializeField] AtlasAnimation playerBackFrames;
    AtlasAnimator playerAnimator;
    SpriteRenderer playerRenderer;

    [SerializeField] ParticleSystem killParticles;

    Vector3 enemyStart;
    Vector3 playerStart;
    Vector3 playerTarget;

    bool movingDown = false;

    protected override void Awake()
    {
        // These values are captured before base.Awake runs, and ResetTutorial reads them.
        enemyStart = flyingEnemy.position;
        playerStart = player.position;
        playerAnimator = player.GetComponentInChildren<AtlasAnimator>();
        playerRenderer = playerAnimator.GetComponent<SpriteRenderer>();
        
        base.Awake();
    }

    protected override void ResetTutorial()
    {
        player.position = playerStart;
        // The previous loop left the player scaled to 0.
        player.localScale = Vector3.one;
        flyingEnemy.position = enemyStart;

        playerTarget = bottomTile;
        movingDown = true;
        playerAnimator.Animation = AtlasAnimation.GetAnimation(movingDown ? "FrontMove" : "BackMove");
        playerRenderer.flipX = !movingDown;
    }

    protected override IEnumerator ShowTutorial()
    {
        while (true)
        {
            ResetTutorial();
            
            while (true)
            {
                // The enemy moves at 2.5 units/s and the player at 2 units/s, so the gap closes.
                // The enemy also moves first, so the catch test uses the player's position from
                // the previous frame.
                flyingEnemy.position = Vector3.MoveTowards(flyingEnemy.position, player.position, 2.5F * Time.deltaTime);
                float deltaDst = Vector3.Distance(flyingEnemy.position, player.position);
                
                if (deltaDst < 0.25F)
                {
                    break;
                }

                player.position = Vector3.MoveTowards(player.position, playerTarget, 2F * Time.deltaTime);
                float playerDst = Vector3.Distance(player.position, playerTarget);
                
                // On reaching a tile the player turns around; moving up uses BackMove mirrored on
                // X.
                if (playerDst < 0.05f)
                {
                    movingDown = !movingDown;
                    playerTarget = movingDown ? bottomTile : topTile;
                    playerAnimator.Animation = AtlasAnimation.GetAnimation(movingDown ? "FrontMove" : "BackMove");
                    playerRenderer.flipX = !movingDown;
                }

                yield return null;
            }
            
            ParticleSystem deathFx = Instantiate(killParticles);
            deathFx.transform.position = player.position;
            
            Go.to(player, 0.4f, new GoTweenConfig().scale(1.5f).setEaseType(GoEaseType.Punch).onComplete((t) =>
            {
                Go.to(player, 0.2f, new GoTweenConfig().scale(0.0f).setEaseType(GoEaseType.Punch));
            }));

            // Matches the 0.4 s grow plus the 0.2 s shrink; the following second is a pause before
            // the chase restarts.
            yield return new WaitForSeconds(0.6f);

            yield return new WaitForSeconds(1.0f);
        }
    }
}
