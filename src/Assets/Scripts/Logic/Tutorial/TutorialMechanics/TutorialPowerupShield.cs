/*
 * Loops the shield powerup. The character walks to the pickup, the pickup is swapped for an icon,
 * and the character walks on while its sprite pulses between opaque and half transparent.
 */
using System.Collections;
using UnityEngine;

public class TutorialPowerupShield : ITutorial
{
    [SerializeField] Transform character;
    [SerializeField] Transform pickup;
    [SerializeField] Transform pickupIcon;

    protected override IEnumerator ShowTutorial()
    {
        SpriteRenderer renderer = character.GetComponentInChildren<SpriteRenderer>();
        Vector3 pickupPoint = pickup.localPosition;
        // Flattened to y = 0, so the character stays at ground height while walking to the pickup.
        pickupPoint.y = 0f;

        while (true)
        {
            ResetTutorial();

            Go.to(character, 1.0f, new GoTweenConfig().localPosition(pickupPoint));
            yield return new WaitForSeconds(1.0f);

            pickup.gameObject.SetActive(false);
            pickupIcon.gameObject.SetActive(true);

            Go.to(character, 3f, new GoTweenConfig().localPosition(new Vector3(0f, 0f, -4f)).setEaseType(GoEaseType.CircOut));
            Go.to(renderer, 0.4f, new GoTweenConfig().colorProp("color", new Color(1f, 1f, 1f, 0.5f)).setEaseType(GoEaseType.CircOut).setIterations(-1, GoLoopType.PingPong));

            // The loop restarts after 3 s, before the 3 s walk ends; ResetTutorial then kills that
            // walk and the endless alpha pulse.
            yield return new WaitForSeconds(2.0f);
        }
    }

    protected override void ResetTutorial()
    {
        SpriteRenderer renderer = character.GetComponentInChildren<SpriteRenderer>();

        Go.killAllTweensWithTarget(character);
        Go.killAllTweensWithTarget(renderer);

        character.localPosition = new Vector3(0.0f, 0.0f, 3.0f);
        renderer.color = Color.white;

        pickup.gameObject.SetActive(true);
        pickupIcon.gameObject.SetActive(false);
    }
}
