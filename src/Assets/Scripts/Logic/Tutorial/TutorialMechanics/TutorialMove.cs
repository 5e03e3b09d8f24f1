/*
 * Loops a hand swipe followed by the character's move. The hand slides from z = 1 to z = -2, and
 * 1.25 s later the character moves from z = 1.5 to z = -1.5. ResetTutorial snaps both back at the
 * start of each 3.5 s loop.
 */
using System.Collections;
using UnityEngine;

public class TutorialMove : ITutorial
{
    [SerializeField] Transform character;
    [SerializeField] Transform hand;

    protected override IEnumerator ShowTutorial()
    {
        while (true)
        {
            ResetTutorial();

            Go.to(hand, 1.5f, new GoTweenConfig().localPosition(new Vector3(-1.5f, 0.0f, -2.0f)).setEaseType(GoEaseType.CircOut));
            yield return new WaitForSeconds(1.25f);

            Go.to(character, 1.5f, new GoTweenConfig().localPosition(new Vector3(0f, 0.0f, -1.5f)).setEaseType(GoEaseType.CircOut));
            yield return new WaitForSeconds(2.25f);
        }
    }

    protected override void ResetTutorial()
    {
        hand.localPosition = new Vector3(-1.5f, 0.0f, 1.0f);
        character.localPosition = new Vector3(0.0f, 0.0f, 1.5f);
    }
}
