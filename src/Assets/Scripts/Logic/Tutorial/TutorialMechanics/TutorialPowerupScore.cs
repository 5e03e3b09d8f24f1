/*
 * Loops a demonstration of the score powerup. The character collects one coin worth +1, picks up
 * the powerup, then collects a second coin worth +2, shown with a larger popup. ResetTutorial
 * restores both coins, the pickup and the character each loop.
 */
using System.Collections;
using UnityEngine;

public class TutorialPowerupScore : ITutorial
{
    [SerializeField] Transform character;
    [SerializeField] GameObject characterPowerup;
    [SerializeField] GameObject powerup;

    [Header("Score")]
    [SerializeField] GameObject coin1;
    [SerializeField] GameObject coin2;
    [SerializeField] PopUpText popupTextPerfab;

    protected override IEnumerator ShowTutorial()
    {
        while (true)
        {
            ResetTutorial();

            Go.to(character, 3f, new GoTweenConfig().localPosition(new Vector3(0f, 0f, -3f)).setEaseType(GoEaseType.CircOut));
            yield return new WaitForSeconds(0.5f);

            // Coin one is taken at 0.5 s, the powerup at 1.5 s and coin two at 1.9 s. The loop
            // lasts 3.5 s, so the 3 s walk has finished before the reset.
            coin1.SetActive(false);
            PopUpText score1 = Instantiate(popupTextPerfab);
            score1.gameObject.layer = LayerMask.NameToLayer("Tutorial1");
            score1.transform.position = coin1.transform.position + new Vector3(0f, 1f, 0f);
            score1.transform.localScale = new Vector3(1.2f, 1.2f, 1.2f);
            score1.SetText("+1");

            yield return new WaitForSeconds(1.0f);

            characterPowerup.SetActive(true);
            powerup.SetActive(false);
            yield return new WaitForSeconds(0.4f);

            coin2.SetActive(false);
            PopUpText score2 = Instantiate(popupTextPerfab);
            score2.gameObject.layer = LayerMask.NameToLayer("Tutorial1");
            score2.transform.position = coin2.transform.position + new Vector3(0f, 1f, 0f);
            // The second popup is drawn 1.5 times as large as the first (1.8 against 1.2).
            score2.transform.localScale = new Vector3(1.8f, 1.8f, 1.8f);
            score2.SetText("+2");

            yield return new WaitForSeconds(1.6f);
        }
    }

    protected override void ResetTutorial()
    {
        Go.killAllTweensWithTarget(character);
        character.localPosition = new Vector3(0.0f, 0.0f, 3.0f);

        characterPowerup.SetActive(false);
        powerup.SetActive(true);

        coin1.SetActive(true);
        coin2.SetActive(true);
    }
}
