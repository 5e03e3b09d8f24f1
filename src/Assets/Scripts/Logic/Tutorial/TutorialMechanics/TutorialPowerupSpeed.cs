/*
 * Loops the speed powerup. The character accelerates to the pickup, then covers the next 3 units
 * in 0.5 s instead of the 1.5 s it took before, turns and walks back. ResetTutorial restores its
 * position, front animation and facing each loop.
 */
using System.Collections;
using UnityEngine;

public class TutorialPowerupSpeed : ITutorial
{
    [SerializeField] Transform character;
    [SerializeField] GameObject characterPowerup;
    [SerializeField] GameObject powerup;

    protected override IEnumerator ShowTutorial()
    {
        AtlasAnimator animator = character.GetComponentInChildren<AtlasAnimator>();
        SpriteRenderer renderer = animator.GetComponent<SpriteRenderer>();

        while (true)
        {
            ResetTutorial();

            Go.to(character, 1.5f, new GoTweenConfig().localPosition(Vector3.zero).setEaseType(GoEaseType.ExpoIn));
            yield return new WaitForSeconds(1.5f);

            characterPowerup.SetActive(true);
            powerup.SetActive(false);

            // That is 6 units per second after the pickup, against an average of 2 before it.
            Go.to(character, 0.5f, new GoTweenConfig().localPosition(new Vector3(0.0f, 0.0f, -3.0f)).setEaseType(GoEaseType.Linear));
            yield return new WaitForSeconds(0.5f);

            animator.Animation = AtlasAnimation.GetAnimation("BackMove");
            // BackMove is shown mirrored on X; ResetTutorial clears flipX again.
            renderer.flipX = true;
            Go.to(character, 1.0f, new GoTweenConfig().localPosition(new Vector3(0.0f, 0.0f, 3.0f)).setEaseType(GoEaseType.Linear));

            // Waits 0.5 s past the 1 s return walk, so a loop lasts 1.5 + 0.5 + 1.5 = 3.5 s.
            yield return new WaitForSeconds(1.5f);
        }
    }

    protected override void ResetTutorial()
    {
        AtlasAnimator animator = character.GetComponentInChildren<AtlasAnimator>();
        SpriteRenderer renderer = animator.GetComponent<SpriteRenderer>();

        Go.killAllTweensWithTarget(character);

        character.localPosition = new Vector3(0.0f, 0.0f, 3.0f);
        animator.Animation = AtlasAnimation.GetAnimation("FrontMove");
        renderer.flipX = false;

        characterPowerup.SetActive(false);
        powerup.SetActive(true);
    }
}
