/*
 * Runs the end-of-level overlay with three slide-in panels: achievement reward, double-coins
 * purchase, and earn coins by advert. OnEnable waits 0.25 s, then DelayedEntry parks every panel
 * at -30 and slides in the applicable ones. The achievement panel comes in only in arcade mode,
 * the purchase panel when double coins is owned or the store is connected, and the advert panel
 * when an advert is available. Rewards are credited by coroutines in shrinking increments. A
 * completed advert pays out and re-offers another, up to NumberofAdsToShow times.
 */
using UnityEngine;
using System.Collections;

public class DeathOverlay : MonoBehaviour 
{
	/// <summary>
	/// Remote settings key for the advert reward; 50 is used when the key is missing.
	/// </summary>
	private const string k_earnCoinsAmountRemoteKey = "EarnCoinsAmount";
    private const int k_earnCoinsAmountDefault = 50;
    
	public tk2dTextMesh RewardText;
	public tk2dTextMesh RewardText2;

	public GameObject AchievementPanel;
	public GameObject IAPPanel;
	public GameObject EarnCoins;
	/// <summary>
	/// The number of extra advert offers left; OnDisable resets it to 3.
	/// </summary>
	private int NumberofAdsToShow = 3;
	public tk2dTextMesh EarnCoinsText;
	private bool AdvertAvailable = false;

	public GameObject ClaimButton;
	public tk2dTextMesh AchievementText;
	public GameObject IAPButton;
	public tk2dTextMesh IAPText;

	public AudioSource audiosrc;

	void Awake()
	{
		AdsHelper.OnRewardVideoComplete += OnRewardVideoComplete;
	}

	void OnDestroy()
	{
		AdsHelper.OnRewardVideoComplete -= OnRewardVideoComplete;
	}


	void OnEnable ()
	{
		IAPButton.SetActive(!UserDetails.DoubleCoins);
		IAPText.gameObject.SetActive(UserDetails.DoubleCoins);
		AchievementText.text = AchievementsManager.Instance.GetDisplayText();
		Timer.In (0.25f, DelayedEntry);
	}

	public void DelayedEntry()
	{
	    IAPButton.SetActive(!UserDetails.DoubleCoins);
		IAPText.gameObject.SetActive(UserDetails.DoubleCoins);
		
		ClaimButton.SetActive(false);
		AchievementProcessing();

		AdvertAvailable = AdsHelper.IsAvailable(AdsHelper.ePlacement.Default);

		EarnCoins.SetActive(true);
		var position = EarnCoins.transform.position;
		position.x = -30f;
		EarnCoins.transform.position = position;

		EarnCoinsText.text = string.Format("EARN {0}", UnityEngine.RemoteSettings.GetInt(k_earnCoinsAmountRemoteKey, k_earnCoinsAmountDefault));

		IAPPanel.SetActive(true);
		position = IAPPanel.transform.position;
		position.x = -30f;
		IAPPanel.transform.position = position;

		position = AchievementPanel.transform.position;
		position.x = -30f;
		AchievementPanel.transform.position = position;
		

		if (UserDetails.ARCADEMODE)
		{
			position = AchievementPanel.transform.position;
			position.x = 0f;
			Go.to(AchievementPanel.transform, 0.5f, new GoTweenConfig().position(position).setEaseType(GoEaseType.QuadInOut));
		}
		// Shown both when double coins is already owned (which displays the text instead of the
		// button) and when a purchase is possible.
		if (UserDetails.DoubleCoins||UM_InAppPurchaseManager.Client.IsConnected)
		{
		position = IAPPanel.transform.position;
		position.x = 0f;
		Go.to(IAPPanel.transform, 0.7f, new GoTweenConfig().position(position).setEaseType(GoEaseType.QuadInOut));
		}

		if (AdvertAvailable)
		{
			position = EarnCoins.transform.position;
			position.x = 0f;
			Go.to(EarnCoins.transform, 0.6f, new GoTweenConfig().position(position).setEaseType(GoEaseType.QuadInOut));
		}
	}

	void OnDisable()
	{
		NumberofAdsToShow = 3;
		ClaimButton.SetActive(false);
		var position = AchievementPanel.transform.position;
		position.x = 30f;
		Go.to(AchievementPanel.transform, 0.4f, new GoTweenConfig().position(position).setEaseType(GoEaseType.QuadInOut));
		// The -25 threshold slides out only panels that were actually slid in.
		if(IAPPanel.transform.position.x > -25f)
		{
			position = IAPPanel.transform.position;
			position.x = 30f;
			Go.to(IAPPanel.transform, 0.5f, new GoTweenConfig().position(position).setEaseType(GoEaseType.QuadInOut));
		}
		if(EarnCoins.transform.position.x > -25f)
		{
			position = EarnCoins.transform.position;
			position.x = 30f;
			Go.to(EarnCoins.transform, 0.6f, new GoTweenConfig().position(position).setEaseType(GoEaseType.QuadInOut));
		}
	}

	public void ShowAdvert() 
	{
	    var position = EarnCoins.transform.position;
		position.x = 30f;
		Go.to(EarnCoins.transform, 0.6f, new GoTweenConfig().position(position).setEaseType(GoEaseType.QuadInOut));
	    AdsHelper.ShowVideo(AdsHelper.ePlacement.Default);
	}

	void OnRewardVideoComplete(bool success)
	{
        // Pays out only on the level-complete screen, only when DoubleCoinsAdvert is unset, and
        // only after a successful video.
        if (MenuManager.Instance.MenuState == MenuManager.State.LevelComplete && !UserDetails.DoubleCoinsAdvert && success)
        {
            var coins = UnityEngine.RemoteSettings.GetInt(k_earnCoinsAmountRemoteKey, k_earnCoinsAmountDefault);
    	    StartCoroutine(GiveAdvertReward(coins * UserDetails.Instance.CoinMultiplier()));
    	    Timer.In(0.5f, NewAdvert);
    		AnalyticsHelper.Instance.Event ("Earn_Coins_Advert");
        }
    }

	public void NewAdvert()
	{
		// Each re-offer uses up one of the remaining count, so there are at most 3 extra adverts
		// per showing.
		if (NumberofAdsToShow > 0 && AdsHelper.IsAvailable(AdsHelper.ePlacement.Default))
		{
			NumberofAdsToShow--;
			var position = EarnCoins.transform.position;
			position.x = -30f;
			EarnCoins.transform.position = position;
			position = EarnCoins.transform.position;
			position.x = 0f;
			Go.to(EarnCoins.transform, 0.6f, new GoTweenConfig().position(position).setEaseType(GoEaseType.QuadInOut));
		}
	}

	public void IAPPressed()
	{
		var service = UM_InAppPurchaseManager.Client;
		if (service.IsConnected)
		{
			// The handler is added on each press and removed in OnPurchaseFinished.
			service.OnPurchaseFinished += OnPurchaseFinished;
			service.Purchase("DoubleCoins");
		}
	}

	void OnPurchaseFinished(UM_PurchaseResult result)
	{
		UM_InAppPurchaseManager.Client.OnPurchaseFinished -= OnPurchaseFinished;
		if (result.isSuccess)
		{
			IAPButton.SetActive(false);
			IAPText.gameObject.SetActive(true);
			UserDetails.Instance.PurchasedDoubleCoins();
		}
	}

	public void ClaimReward()
	{
		var coins = AchievementsManager.Instance.GetReward();
		RewardText.text = coins.ToString ();
		RewardText2.text = coins.ToString ();
		ClaimButton.SetActive(false);
		// The label shows the base reward, but the amount credited is multiplied by
		// CoinMultiplier.
		StartCoroutine(GiveReward(coins * UserDetails.Instance.CoinMultiplier() ));
	}

	public IEnumerator GiveReward(int coins)
	{
		if (UserDetails.AudioOn)
		{
			audiosrc.Play();
		}

		while (coins > 0) {
									// Each step pays 1 + coins/5, which is at least 1 and never
									// more than what remains, so the loop ends at exactly 0. For
									// example: 100 → 79 → 63 → 50 and so on.
									int removeamount = 1 + (coins/5);
				
									UserDetails.Instance.AddCoins (removeamount, false);
									coins-=removeamount;

									string coinsText=coins.ToString();
									RewardText.text = coinsText;
									RewardText2.text = coinsText;

									// Any remainder of four or more digits is displayed as 9999.
									if (coinsText.Length >= 4)
									{
										RewardText.text = "9999";
										RewardText2.text = "9999";
									}
									
									yield return new WaitForSecondsRealtime(0.05f);
								}

		audiosrc.Stop();

		// Outside arcade mode this only waits one frame; the lines after it run in both modes.
		if (!UserDetails.ARCADEMODE)
			yield return null;

			// Marks the achievement claimed and advances to the next one, slides the panel out,
			// then slides the new one in 0.3 s later.
			AchievementsManager.Instance.SetClaimed ();

			AchievementsManager.Instance.NextAchievement ();

			var position = AchievementPanel.transform.position;
			position.x = 30f;
			Go.to(AchievementPanel.transform, 0.4f, new GoTweenConfig().position(position).setEaseType(GoEaseType.QuadInOut));

			Timer.In(0.3f, NewAchievement);
		yield return null;
	}

	public IEnumerator GiveAdvertReward(int coins)
	{
		if (UserDetails.AudioOn)
		{
			audiosrc.Play();
		}

		while (coins > 0) {
									// Same scheme in larger steps, 1 + coins/10; for example, 50 →
									// 44 → 39 and so on.
									int removeamount = 1 + (coins/10);
				
									UserDetails.Instance.AddCoins (removeamount, false);
									coins-=removeamount;


									yield return new WaitForSecondsRealtime(0.05f);
								}

		audiosrc.Stop();
		

		yield return null;
	}


	public void NewAchievement()
	{
		AchievementProcessing ();

		var position = AchievementPanel.transform.position;
		position.x = -30f;
		AchievementPanel.transform.position = position;
		position = AchievementPanel.transform.position;
		position.x = 0f;
		Go.to(AchievementPanel.transform, 0.4f, new GoTweenConfig().position(position).setEaseType(GoEaseType.QuadInOut));
	}

	private void AchievementProcessing()
	{
		// A completed achievement shows the claim button; otherwise the panel shows progress text
		// and the reward, capped at 9999.
		if (AchievementsManager.Instance.GetAchieved ()) {
			ClaimButton.SetActive (true);
			AchievementText.text = AchievementsManager.Instance.GetCompletedDisplayText ();
		} else {
			AchievementText.text = AchievementsManager.Instance.GetDisplayText ();
			var coins = AchievementsManager.Instance.GetReward ().ToString ();
			RewardText.text = coins;
			RewardText2.text = coins;

			if (coins.Length >= 4)
			{
				RewardText.text = "9999";
				RewardText2.text = "9999";
			}
		}
	}
}
