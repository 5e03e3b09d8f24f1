/*
 * Handles the coin-boost panel, which offers a purchase that doubles coins and an offerwall that
 * grants coins. ShowAdvert marks a reward as expected. When the offerwall completes,
 * GiveAdvertReward plays sounds and a particle animation and then pays the coins in shrinking
 * chunks. Any amount still unpaid when the panel is disabled is credited at once. The offerwall
 * event is subscribed in Awake and unsubscribed in OnDestroy.
 */
using UnityEngine;
using System.Collections;

public class CoinBoost : MonoBehaviour
{
    public GameObject IAPButton;
    public GameObject IAPText;
    public GameObject IAPPurchased;

    public tk2dSprite AdsButton;
    public tk2dTextMesh AdsText;

    public AudioSource audiosrc;
    public AudioSource audiosrc2;

    [SerializeField]
    private ParticleSystem CoinParticle;
    [SerializeField]
    private ParticleSystem CoinParticle2;

    [SerializeField]
    private CoinParticleAttractor coinParticleAttractor;
    [SerializeField]
    private CoinParticleAttractor coinParticleAttractor2;
    

		private bool rewardAdQueued = false;
		/// <summary>
		/// Coins credited by an offerwall but not yet paid out by the reward coroutine.
		/// </summary>
		private int rewardCoinsLeft;
		
		public int RewardValue = 25;

    private void Awake()
    {
        AdsHelper.OnOfferwallComplete += OnOfferwallComplete;
	}
	
	private void OnEnable()
	{
	    // Players who already own double coins see the purchased state instead of the buy button.
	    if (UserDetails.DoubleCoins)
	    {
	        IAPButton.SetActive(false);
	        IAPText.SetActive(false);

	        IAPPurchased.SetActive(true);
	    }
	    MenuManager.Instance.EnablePurchasables();
    }

	void OnDisable()
	{
		StopAllCoroutines();
		// Stopping coroutines interrupts the payout, so the remainder is added here to keep the
		// full reward.
		if (rewardCoinsLeft > 0)
			UserDetails.Instance.AddCoins(rewardCoinsLeft, false);
		rewardCoinsLeft = 0;
	}

	void OnDestroy()
	{
		AdsHelper.OnOfferwallComplete -= OnOfferwallComplete;
	}
	
	public void ShowAdvert()
	{
        rewardAdQueued = true;
        AdsHelper.ShowOfferwall();
    }

    public void IAPPressed()
    {
        UM_InAppClient client = UM_InAppPurchaseManager.Client;

        if (client.IsConnected)
        {
            client.OnPurchaseFinished += OnPurchaseFinished;
            client.Purchase("DoubleCoins");
        }
    }

    private void OnPurchaseFinished(UM_PurchaseResult result)
    {
        // The handler unsubscribes itself on any result, so each press receives at most one
        // callback.
        UM_InAppPurchaseManager.Client.OnPurchaseFinished -= OnPurchaseFinished;

        if (result.isSuccess && result.product.id == "DoubleCoins")
        {
            IAPButton.SetActive(false);
            IAPText.SetActive(false);

            IAPPurchased.SetActive(true);

            UserDetails.Instance.PurchasedDoubleCoins();
            if (UserDetails.AudioOn)
            {
                audiosrc2.Play();
            }
        }
    }

    IEnumerator GiveAdvertReward(int coins)
    {
        if (coins > 0)
        {
            // The whole amount is recorded as pending before the waits, so disabling during the
            // animation still pays it.
            rewardCoinsLeft += coins;
            AnalyticsHelper.Instance.Event("Offer_Wall_Reward");
            yield return new WaitForSecondsRealtime(0.5f);
            if (UserDetails.AudioOn)
            {
                audiosrc.Play();
            }
            StartCoroutine(ClaimRewardAnimation());
            yield return new WaitForSecondsRealtime(1f);

            while (coins > 0)
            {
                // Chunks shrink as the balance drops: 25 pays 3, 3, 2, 2, 2, 2, 2, then nine 1s,
                // which is 16 steps of 0.05 s; a chunk never exceeds the remaining coins.
                int removeamount = 1 + (coins / 10);
                UserDetails.Instance.AddCoins(removeamount, false);
                coins -= removeamount;
                rewardCoinsLeft -= removeamount;
                yield return new WaitForSecondsRealtime(0.05f);
            }
      
            MenuManager.Instance.CoinsObtained();
            audiosrc.Stop();
        }


        yield return null;
    }

    public IEnumerator ClaimRewardAnimation()
    {
        yield return new WaitForSecondsRealtime(0.25f);
        // Subtracting the offset places the particles 3.5 units right, 3.5 down and 11 nearer the
        // camera than this object, rotated 270 degrees about x.
        ParticleSystem coinParticles = Instantiate(CoinParticle, transform.position - new Vector3(-3.5f, 3.5f, 11f), Quaternion.Euler(new Vector3(270, 0, 0)));
        ParticleSystem coinParticles2 = Instantiate(CoinParticle2, transform.position - new Vector3(-3.5f, 3.5f, 11f), Quaternion.Euler(new Vector3(270, 0, 0)));

        yield return new WaitForSecondsRealtime(0.75f);

        coinParticleAttractor.Attract(coinParticles);
        coinParticleAttractor2.Attract(coinParticles2);
    }

    void OnOfferwallComplete(bool success, int credits)
    {
        // Only an offerwall opened through ShowAdvert on this panel grants a reward, and the flag
        // is cleared whether or not it succeeded.
        if (rewardAdQueued && success)
            StartCoroutine(GiveAdvertReward(credits));

        rewardAdQueued = false;
    }
}
