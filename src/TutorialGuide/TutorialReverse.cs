/*
 * Loops an animation of the character reversing. It walks forward while a hand sweeps past, then
 * switches to its back animation, mirrors its sprite and walks back the way it came. ResetTutorial
 * restores the starting pose, animation and flip before each pass.
 */
using System.Collections;
using UnityEngine;

public class TutorialReverse : ITutorial
{
    [SerializeField]
    Transform character;
    [SerializeField]
    Transform hand;

    protected override IEnumerator ShowTutorial()
    {
        var animator = character.GetComponentInChildren<AtlasAnimator>();
        var renderer = animator.GetComponent<SpriteRenderer>();
        // The forward walk lasts 1.5 s and the hand starts at 0.25 s. The reversal starts at 1.55
        // s, after the first walk tween has ended, so each pass lasts 3.55 s.
        while (true)
        {
            ResetTutorial();
            Go.to(character, 1.5f, new GoTweenConfig().localPosition(new Vector3(0f, 0f, -1.5f)));
            yield return new WaitForSeconds(0.25f);
            Go.to(hand, 1.5f, new GoTweenConfig().localPosition(new Vector3(-1.5f, 0f, 1f)).setEaseType(GoEaseType.CircInOut));
            yield return new WaitForSeconds(1.3f);
            animator.Animation = AtlasAnimation.GetAnimation("BackMove");
            renderer.flipX = true;
            Go.to(character, 1.5f, new GoTweenConfig().localPosition(new Vector3(0f, 0f, 1.5f)));

            yield return new WaitForSeconds(2f);
        }
    }

    protected override void ResetTutorial()
    {
        var animator = character.GetComponentInChildren<AtlasAnimator>();
        var renderer = animator.GetComponent<SpriteRenderer>();
        animator.Animation = AtlasAnimation.GetAnimation("FrontMove");
        renderer.flipX = false;
        hand.localPosition = new Vector3(-1.5f, 0f, -2.5f);
        character.localPosition = new Vector3(0f, 0f, 1.5f);
    }
}
