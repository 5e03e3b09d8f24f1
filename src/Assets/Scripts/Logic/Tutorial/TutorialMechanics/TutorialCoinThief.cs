/*
 * Loops an animation in which a thief walks over every coin and collects it. The character then
 * drops in and kills the thief, which releases the coins as particles. ResetTutorial restores the
 * starting layout at the top of each loop.
 */
using System.Collections;
using UnityEngine;

public class TutorialCoinThief : ITutorial
{
    [SerializeField] Transform character;
    [SerializeField] Transform thief;
    [SerializeField] GameObject[] coins;

    [SerializeField] ParticleSystem coinParticles;
    [SerializeField] ParticleSystem killParticles;

    [SerializeField] Vector3 spawnPoint;

    protected override void ResetTutorial()
    {
        character.gameObject.SetActive(false);
        character.localPosition = spawnPoint;

        thief.gameObject.SetActive(true);
        thief.localPosition = spawnPoint;
        // The thief ends each loop scaled to 0, so its scale must be restored here.
        thief.localScale = Vector3.one;

        foreach (GameObject coin in coins)
        {
            coin.gameObject.SetActive(true);
        }
    }

    protected override IEnumerator ShowTutorial()
    {
        while (true)
        {
            ResetTutorial();

            for (int i = 0; i < coins.Length; i++)
            {
                GameObject coin = coins[i];
                Go.to(thief, 0.4f, new GoTweenConfig().localPosition(coin.transform.localPosition));
                // Waiting exactly as long as the tween makes each coin disappear when the thief
                // arrives on it.
                yield return new WaitForSeconds(0.4f);

                ParticleSystem collectFx = Instantiate(coinParticles);
                collectFx.transform.position = coin.transform.localPosition;
                coin.SetActive(false);
            }

            yield return new WaitForSeconds(0.1f);

            // The character drops in from 30 units above spawnPoint over 0.5 s.
            character.localPosition = spawnPoint + Vector3.up * 30f;
            character.gameObject.SetActive(true);
            Go.to(character, 0.5f, new GoTweenConfig().localPosition(spawnPoint).setEaseType(GoEaseType.Linear));
            yield return new WaitForSeconds(0.5f);

            // The target is taken from the thief's position at this moment, which is the last coin
            // it reached.
            Go.to(character, 1.0f, new GoTweenConfig().localPosition(thief.localPosition).setEaseType(GoEaseType.Linear));
            yield return new WaitForSeconds(1.0f);

            ParticleSystem deathFx = Instantiate(killParticles);
            deathFx.transform.position = thief.transform.localPosition;
            Go.to(thief, 0.4f, new GoTweenConfig().scale(1.5f).setEaseType(GoEaseType.Punch).onComplete((t) =>
            {
                Go.to(thief, 0.2f, new GoTweenConfig().scale(0f).setEaseType(GoEaseType.Punch));
            }));
            // Covers the 0.4 s grow and the 0.2 s shrink, plus 0.25 s. With three coins, a full
            // loop lasts 3 × 0.4 + 0.1 + 0.5 + 1.0 + 0.85 + 1.0 = 4.65 s.
            yield return new WaitForSeconds(0.85f);

            ParticleSystem collectFx2 = Instantiate(coinParticles);
            collectFx2.transform.position = thief.transform.position;
            yield return new WaitForSeconds(1f);
        }
    }

}
