/*
 * Loops a demonstration in which a hand slides in, a detonation bursts at the character, and both
 * enemies are punched away and hidden. Each loop starts with ResetTutorial, which kills any tweens
 * still running on a target before snapping it back.
 */
using System.Collections;
using UnityEngine;

public class TutorialPowerupDetonate : ITutorial
{
    [SerializeField] Transform character;
    [SerializeField] Transform enemyA;
    [SerializeField] Transform enemyB;
    [SerializeField] Transform shieldHand;

    [SerializeField] ParticleSystem detonateParticles;

    protected override IEnumerator ShowTutorial()
    {
        while (true)
        {
            ResetTutorial();

            yield return new WaitForSeconds(0.1f);

            Go.to(shieldHand, 0.5f, new GoTweenConfig().localPosition(new Vector3(-1.25f, 0f, 0f)).setEaseType(GoEaseType.CircOut));
            // The particles spawn 0.5 s into the loop, just before the hand's 0.5 s slide
            // finishes.
            yield return new WaitForSeconds(0.4f);

            ParticleSystem pfx = Instantiate(detonateParticles);
            // Copies the character's layer, so the effect sits on the same layer as the tutorial
            // scene's objects.
            pfx.gameObject.layer = character.gameObject.layer;
            pfx.transform.position = character.transform.position;

            // Each enemy grows to 1.5 over 0.4 s, shrinks to 0 over 0.2 s, then is deactivated;
            // ResetTutorial reactivates and rescales it.
            Go.to(enemyA, 0.4f, new GoTweenConfig().scale(1.5f).setEaseType(GoEaseType.Punch).onComplete((tween) =>
            {
                Go.to(enemyA, 0.2f, new GoTweenConfig().scale(0.0f).setEaseType(GoEaseType.Punch).onComplete((_) =>
                {
                    enemyA.gameObject.SetActive(false);
                }));
            }));

            Go.to(enemyB, 0.4f, new GoTweenConfig().scale(1.5f).setEaseType(GoEaseType.Punch).onComplete((tween) =>
            {
                Go.to(enemyB, 0.2f, new GoTweenConfig().scale(0.0f).setEaseType(GoEaseType.Punch).onComplete((_) =>
                {
                    enemyB.gameObject.SetActive(false);
                }));
            }));

            // A full loop lasts 0.1 + 0.4 + 2.25 = 2.75 s.
            yield return new WaitForSeconds(2.25f);
        }
    }

    protected override void ResetTutorial()
    {
        Go.killAllTweensWithTarget(character);
        character.localPosition = new Vector3(0.0f, 0.0f, 0.0f);

        Go.killAllTweensWithTarget(enemyA);
        enemyA.gameObject.SetActive(true);
        enemyA.localScale = Vector3.one;

        Go.killAllTweensWithTarget(enemyB);
        enemyB.gameObject.SetActive(true);
        enemyB.localScale = Vector3.one;

        Go.killAllTweensWithTarget(shieldHand);
        shieldHand.localPosition = new Vector3(-2.25f, 0f, 0f);
    }
}
