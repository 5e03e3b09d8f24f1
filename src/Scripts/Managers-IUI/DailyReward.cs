/*
 * Runs the daily reward claim screen. DisplayClaimScreen resets the bomb, button and text.
 * ClaimReward starts an animation coroutine that explodes the bomb and bursts coin particles. It
 * then rolls a random coin amount and credits it in steps of 5, after which it re-enables the play
 * button. While the coroutine runs, the back button cannot close the screen.
 */
using System.Collections;
using UnityEngine;

public class DailyReward : MonoBehaviour, IBackButtonHandler 
{
	[SerializeField] private ParticleSystem ExplosionParticle;
	[SerializeField] private ParticleSystem CoinParticle;
	[SerializeField] private ParticleSystem CoinParticle2;
	[SerializeField] private GameObject BombObject;
	[SerializeField] private tk2dTextMesh RewardText;
	[SerializeField] private AudioSource audiosource;
	[SerializeField] private AudioSource SecondaryAudioSource;
	[SerializeField] private GameObject PlayButton; 
	[SerializeField] private BonusScorePulse ScorePulse;
	[SerializeField] private CoinParticleAttractor coinParticleAttractor, coinParticleAttractor2;
	/// <summary>
	/// Non-null only while ClaimRewardAnimation runs; OnBackButton checks it.
	/// </summary>
	private Coroutine claimCoroutine;

	public void DisplayClaimScreen()
	{
		gameObject.SetActive(true);
		BombObject.SetActive(true);
		PlayButton.SetActive(false);
		Go.killAllTweensWithTarget(RewardText.transform);
		RewardText.text = string.Empty;
		// The claim animation moves the text up to y = 1, so its position and scale are restored
		// here before each new claim.
		Vector3 textPosition = RewardText.transform.localPosition;
		textPosition.x = 0f;
		textPosition.y = -4f;
		RewardText.transform.localPosition = textPosition;
		RewardText.transform.localScale = Vector3.one;
	}

	public void HideClaimScreen()
	{
		gameObject.SetActive(false);
	}

	public void ClaimReward()
	{
		claimCoroutine = StartCoroutine(ClaimRewardAnimation());
	}

	public IEnumerator ClaimRewardAnimation()
	{
		ScreenShake.Shake(1f, 0.75f);
		Instantiate (ExplosionParticle, transform.position - new Vector3(0,4f,0), Quaternion.Euler(new Vector3(210f,0f,0f)));
		BombObject.SetActive(false);
		// The realtime waits let the animation run even when the time scale is 0.
		yield return new WaitForSecondsRealtime (0.4f);
		if (UserDetails.AudioOn)
		{
			SecondaryAudioSource.Play();
		}

		var coinParticles = Instantiate(CoinParticle, transform.position - new Vector3(0, 4f, 0), Quaternion.Euler(new Vector3(270f,0f,0f)));
        var coinParticles2 = Instantiate(CoinParticle2, transform.position - new Vector3(0, 4f, 0), Quaternion.Euler(new Vector3(270f, 0f, 0f)));
		yield return new WaitForSecondsRealtime (0.75f);
		// The integer Range excludes its upper bound, so roll is 0 to 10. That gives 25 coins for
		// 0–4 (5 in 11), 50 for 5–7 (3 in 11), 75 for 8–9 (2 in 11), and 100 for 10 (1 in 11).
		int roll = UnityEngine.Random.Range(0, 11);
		int count = 0;
		if (roll <= 4)
		{
			count = 25 ;
		}
		else if (roll <= 7)
		{
			count = 50 ;
		}
		else if (roll <= 9)
		{
			count = 75 ;
		}
		else
		{
			count = 100 ;
		}
		RewardText.text = string.Format("+{0} Coins!", count );
		Vector3 targetPosition = RewardText.transform.localPosition;
		targetPosition.y = 1f;
		Go.to(RewardText.transform, 3f, new GoTweenConfig().localPosition(targetPosition).setEaseType(GoEaseType.QuadInOut));
		yield return new WaitForSecondsRealtime (0.375f);
		ScorePulse.DoPulseEffect();
        coinParticleAttractor.Attract(coinParticles);
        coinParticleAttractor2.Attract(coinParticles2);
		UserDetails.Instance.ClaimReward();

		int audiocounter = 0;

		// Every amount is a multiple of 5, so the loop ends at exactly 0. For example, 100 coins
		// takes 20 steps of 0.125 s, or 2.5 s, with a sound on every fifth step.
		while (count > 0) {
			count -= 5;
			UserDetails.Instance.AddCoins (5, false);
			audiocounter++;

			if(audiocounter>=5)
			{
				audiocounter = 0;
				if (UserDetails.AudioOn)
				{
					audiosource.Play();
				}
			}

			yield return new WaitForSecondsRealtime (0.125f);
		}
		claimCoroutine = null;
		PlayButton.SetActive(true);
	}

	public bool OnBackButton()
	{
		// The back press is consumed even during the animation; the screen only closes once the
		// coroutine has finished.
		if (claimCoroutine == null)
		{
			HideClaimScreen();
		}
		return true;
	}

	void OnDisable()
	{
		BackButtonController.RemoveHandler(this);
	}

	void OnEnable()
	{
		// Registers as a back-button handler only while the screen is active; OnDisable removes it
		// again.
		BackButtonController.AddHandler(this);
	}
}
