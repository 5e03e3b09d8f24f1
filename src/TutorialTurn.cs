/*
 * Loops a turning demonstration. The character walks forward while a hand sweeps sideways; then
 * its child named "Sprite" is mirrored and the character walks off to the left. Each pass lasts
 * 3.55 s.
 */
using System.Collections;
using UnityEngine;

public class TutorialTurn : ITutorial {
    [SerializeField]
    Transform character;
    [SerializeField]
    Transform hand;


    protected override IEnumerator ShowTutorial()
    {
        while (true)
        {
            ResetTutorial();
            Go.to(character, 1.5f, new GoTweenConfig().localPosition(new Vector3(1f, 0f, -0.5f)));
            yield return new WaitForSeconds(0.25f);
            Go.to(hand, 1.35f, new GoTweenConfig().localPosition(new Vector3(-2.5f, 0f, -2.5f)).setEaseType(GoEaseType.CircInOut));
            yield return new WaitForSeconds(1.3f);
            // Find looks for a direct child named "Sprite". The negative x scale mirrors it, and
            // ResetTutorial sets the scale back to one.
            character.Find("Sprite").localScale = new Vector3(-1f, 1f, 1f);
            Go.to(character, 1.5f, new GoTweenConfig().localPosition(new Vector3(-2f, 0f, -0.5f)));
            
            yield return new WaitForSeconds(2f);
        }
    }

    protected override void ResetTutorial()
    {
        hand.localPosition = new Vector3(0.5f, 0f, -2.5f);
        character.localPosition = new Vector3(1f, 0f, 2.5f);
        character.Find("Sprite").localScale = Vector3.one;
    }

}
