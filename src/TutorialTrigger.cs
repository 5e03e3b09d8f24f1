/*
 * Loops a demonstration of a floor trigger. The character walks onto it, and 1.25 s in the trigger
 * is toggled and every listed movable tile is told the switch changed. ResetTutorial moves only
 * the character, so the trigger and tile states are not restored between passes.
 */
using System.Collections;
using UnityEngine;

public class TutorialTrigger : ITutorial
{
    [SerializeField]
    Transform character;
    [SerializeField]
    LevelTrigger trigger;
    [SerializeField]
    LevelMovableTile[] movableTiles;


    protected override IEnumerator ShowTutorial()
    {
        while (true)
        {
            ResetTutorial();
            Go.to(character, 1.5f, new GoTweenConfig().localPosition(new Vector3(-1.5f, 0f, -1.5f)).setEaseType(GoEaseType.CircInOut));
            yield return new WaitForSeconds(1.25f);
            trigger.Toggle();
            foreach (var m in movableTiles)
            {
                m.OnSwitchToggle();
            }
            yield return new WaitForSeconds(1.5f);
        }
    }

    protected override void ResetTutorial()
    {
        character.localPosition = new Vector3(-1.5f, 0f, 0.5f);
    }
}
