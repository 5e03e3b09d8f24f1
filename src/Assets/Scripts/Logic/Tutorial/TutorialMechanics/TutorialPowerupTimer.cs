/*
 * Loops the timer powerup. A timer widget runs while a hand points at it, and picking up the
 * powerup pauses the widget. ResetTutorial sets the widget back to 3, unpauses it and restores the
 * pickup each loop.
 */
using System.Collections;
using UnityEngine;

public class TutorialPowerupTimer : ITutorial
{
    [SerializeField] Transform character;
    [SerializeField] GameObject characterPowerup;
    [SerializeField] GameObject powerup;

    [Header("Timer")]
    [SerializeField] TutorialTimerWidget timerWidget;
    [SerializeField] Transform timerHand;

    protected override IEnumerator ShowTutorial()
    {
        while (true)
        {
            ResetTutorial();

            Go.to(character, 3f, new GoTweenConfig().localPosition(new Vector3(0f, 0f, -3f)).setEaseType(GoEaseType.CircOut));
            // The hand bobs between y = -1.5 and y = -2.0 with no end until ResetTutorial kills
            // its tweens.
            Go.to(timerHand, 0.5f, new GoTweenConfig().localPosition(new Vector3(0f, -2.0f, -1.0f)).setEaseType(GoEaseType.CircOut).setIterations(-1, GoLoopType.PingPong));
            yield return new WaitForSeconds(1.0f);

            characterPowerup.SetActive(true);
            powerup.SetActive(false);

            timerWidget.Paused = true;

            yield return new WaitForSeconds(2.5f);
        }
    }

    protected override void ResetTutorial()
    {
        Go.killAllTweensWithTarget(character);
        character.localPosition = new Vector3(0.0f, 0.0f, 3.0f);

        characterPowerup.SetActive(false);

        // Both the total and the current time are set to 3, so every loop starts from the same
        // timer state.
        timerWidget.TotalTime = timerWidget.CurrentTime = 3f;
        timerWidget.Paused = false;

        Go.killAllTweensWithTarget(timerHand);
        timerHand.localPosition = new Vector3(0f, -1.5f, -1f);

        powerup.SetActive(true);
    }
}
