/*
 * Loops the rage powerup. The character walks over a pickup and starts flashing red with its crazy
 * animation, then the enemy turns vulnerable and is destroyed. ShowTutorial drives the 3 s
 * sequence, and ResetTutorial restores the character, the pickup and the enemy at the top of each
 * loop.
 */
using System.Collections;
using UnityEngine;

public class TutorialPowerupRage : ITutorial
{
    [SerializeField] Transform character;
    [SerializeField] GameObject characterPowerup;
    [SerializeField] GameObject powerup;

    [SerializeField] Transform enemy;
    [SerializeField] tk2dSpriteAnimator enemyAnimator;

    protected override IEnumerator ShowTutorial()
    {
        // Looked up once per run of the coroutine; ResetTutorial does its own lookup.
        AtlasAnimator         animator = character.GetComponentInChildren<AtlasAnimator>();
        SpriteRenderer   renderer = animator.GetComponent<SpriteRenderer>();

        while (true)
        {
            ResetTutorial();

            Go.to(character, 3f, new GoTweenConfig().localPosition(new Vector3(0f, 0f, -3f)).setEaseType(GoEaseType.CircOut));
            yield return new WaitForSeconds(1.0f);

            // Ping-pongs between the current colour and red with no end; only
            // killAllTweensWithTarget in ResetTutorial stops it.
            Go.to(renderer, 0.4f, new GoTweenConfig().colorProp("color", Color.red).setEaseType(GoEaseType.CircOut).setIterations(-1, GoLoopType.PingPong));
            animator.Animation = AtlasAnimation.GetAnimation("CrazyFront");

            characterPowerup.SetActive(true);
            powerup.gameObject.SetActive(false);

            enemyAnimator.Sprite.color = Color.white;
            enemyAnimator.Play("FrontVulnerable");

            yield return new WaitForSeconds(0.5f);

            Go.to(enemy, 0.4f, new GoTweenConfig().scale(1.5f).setEaseType(GoEaseType.Punch).onComplete((tween) =>
            {
                Go.to(enemy, 0.2f, new GoTweenConfig().scale(0.0f).setEaseType(GoEaseType.Punch).onComplete((_) =>
                {
                    enemy.gameObject.SetActive(false);
                }));
            }));

            // The 1 s walk plus 0.5 s plus 1.5 s gives a 3 s loop, equal to the length of the walk
            // tween.
            yield return new WaitForSeconds(1.5f);
        }
    }

    protected override void ResetTutorial()
    {
        AtlasAnimator animator = character.GetComponentInChildren<AtlasAnimator>();
        SpriteRenderer renderer = animator.GetComponent<SpriteRenderer>();

        Go.killAllTweensWithTarget(character);
        // Killing the renderer's tweens stops the endless red flash before its colour is reset to
        // white.
        Go.killAllTweensWithTarget(renderer);

        character.localPosition = new Vector3(0.0f, 0.0f, 3.0f);
        animator.Animation = AtlasAnimation.GetAnimation("FrontMove");
        renderer.color = Color.white;

        characterPowerup.SetActive(false);
        powerup.SetActive(true);

        Go.killAllTweensWithTarget(enemy);
        enemy.gameObject.SetActive(true);
        enemy.localScale = Vector3.one;

        // Restores the tint the enemy had before it was set to white for the vulnerable state.
        enemyAnimator.Sprite.color = new Color32(255, 210, 6, 255);
        enemyAnimator.Play("FrontMove");
    }
}
