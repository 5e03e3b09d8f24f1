// Stores and services: shop and billing, ads, Facebook, game services, sharing and cross promotion through the
// host's scene; then the rules: consumables, Boom Bank limits, ad offers when no ad is there, forced-ad counters per mode.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using Facebook.Unity;
using ShortFusedHost;
using SOLVEDEX;
using UnityEngine;
using Xunit;

public class ShopTests : IDisposable
{
	readonly string dir = Path.Combine(Path.GetTempPath(), "shortfused-shop-" + Guid.NewGuid().ToString("N"));
	Game game;

	// Level 1 round the edge (every bit, three coins): the results screen.
	static readonly string[] Round = { "click StartButton", "wait 0.5", "swipe 100 100", "wait 1.5", "swipe 100 -100", "wait 2", "swipe -100 -100", "wait 2", "swipe -100 100", "wait 9" };

	public ShopTests()
	{
		ResetStandIns();  // Game.Start resets the game's statics, not the stand-ins'
	}

	public void Dispose()
	{
		ResetStandIns();
		if (Directory.Exists(dir))
			Directory.Delete(dir, true);
	}

	static void ResetStandIns()
	{
		IronSource.Reset();
		UM_InAppPurchaseManager.Reset();
		UM_GameServiceManager.Reset();
		UM_ShareUtility.Reset();
		PermissionsManager.Reset();
		FB.Reset();
		CPConfig.Reset();
	}

	// A player past the first play (every tutorial seen) with these saved ints and remote settings, on the main menu.
	void Menu(object remote = null, params (string key, int value)[] ints)
	{
		SavedGame.ReturningPlayer(dir, ints);
		if (remote != null)
			File.WriteAllText(Path.Combine(dir, "remote_settings.json"), JsonSerializer.Serialize(remote));
		game = new Game(dir);
		game.Start();
		game.Run("wait 5", "click CloseCalendarButton", "wait 1");
		Assert.Equal("Menu_Main", State);
	}

	// Level 1 from the overworld, to its results.
	string PlayLevelOne()
	{
		game.Run("click QuestButton", "wait 2", "click Level 1", "wait 1");
		return game.Run(Round.Concat(new[] { "show" }).ToArray());
	}

	// Quest level `level` (0-based) started as the overworld starts it, until its seeker catches the player: the continue offer.
	void Die(int level)
	{
		MenuManager.Instance.MenuState = MenuManager.State.PreGame_Display;
		GameManager.Instance.SpawnLevel(level, true);
		game.Run("wait 1");
		GameManager.Instance.Begin();
		game.Run("wait 1", "swipe 100 -100", "wait 8");
		Assert.Equal("InGame_Continue", State);
	}

	static string State { get { return MenuManager.Instance.MenuState.ToString(); } }
	static int Coins { get { return UserDetails.playerdetails.Currency; } }
	static string[] Buttons(string screen) { return screen.Split('\n').First(l => l.StartsWith("buttons: ")).Substring(9).Split(", "); }

	[Fact]
	public void ShopPurchasesAnswerUnpaidUnlessATestPays()
	{
		Menu(null, ("Currency", 300), ("PiggyBank", 400));
		Assert.True(UM_InAppPurchaseManager.Client.IsConnected);
		string screen = game.Run("click ShopButton", "wait 1", "show");
		Assert.Contains("[TwoThousandCoinsPrice] $2.99", screen);
		Assert.Contains("[BoomBankPrice] $4.99", screen);
		Assert.Contains("[DoubleCoinsPrice] $1.99", screen);
		Assert.Contains("[BoomBankCoins] BOOM BANK 400 COINS", screen);

		Assert.Contains("Billing: purchase TwoThousandCoins not paid", game.Run("click BuyCoinsButton"));
		Assert.Contains("Billing: purchase BoomBank not paid", game.Run("click BoomBankButton", "wait 3"));
		Assert.Contains("nothing to restore", game.Run("click RestorePurchasesButton"));
		Assert.Equal(300, Coins);
		Assert.Equal(400, UserDetails.playerdetails.PiggyBankCoins);
		Assert.False(UserDetails.DoubleCoins);

		// Paid: 2000 coins (into the piggy bank too), then the Boom Bank pays the piggy bank out and empties it.
		UM_InAppPurchaseManager.TestPayNextPurchase = true;
		game.Run("click BuyCoinsButton");
		Assert.Equal(2300, Coins);
		Assert.False(UM_InAppPurchaseManager.Client.IsProductPurchased(IAPManager.k_purchaseCoins));
		UM_InAppPurchaseManager.TestPayNextPurchase = true;
		screen = game.Run("click BoomBankButton", "wait 4", "show");
		Assert.Equal(4700, Coins);
		Assert.Contains("[BoomBankCoins] BOOM BANK 0 COINS", screen);
		Assert.Equal(0, PlayerPrefs.GetInt("PiggyBank"));
		Assert.False(UM_InAppPurchaseManager.Client.IsProductPurchased(IAPManager.k_boomBank));
		Assert.Equal(0, Engine.ExceptionCount);
	}

	[Fact]
	public void DoubleCoinsDoublesLaterCoinsAndIsRestored()
	{
		Menu();
		// The offerwall's 100 coins count in on the shop panel; closing the shop part way still gives them all.
		game.Run("click ShopButton", "wait 1", "click OfferwallButton", "wait 2", "click CloseShopButton", "wait 2");
		Assert.Equal(100, Coins);
		UserDetails.playerdetails.Currency = 0;
		game.Run("click ShopButton", "wait 1");
		UM_InAppPurchaseManager.TestPayNextPurchase = true;
		string screen = game.Run("click ShopDoubleCoinsButton", "show");
		Assert.Contains("[DoubleCoinsOwned] DOUBLE COINS OWNED", screen);
		Assert.DoesNotContain("ShopDoubleCoinsButton", Buttons(screen));
		Assert.True(UM_InAppPurchaseManager.Client.IsProductPurchased(IAPManager.k_doubleCoins));
		game.Run("click CloseShopButton", "click FacebookButton");
		Assert.Equal(1000, Coins);

		// On a new install the saved flag is gone; the store still has the purchase and restoring brings it back.
		Directory.Delete(dir, true);
		Menu();
		Assert.False(UserDetails.DoubleCoins);
		game.Run("click ShopButton", "wait 1", "click RestorePurchasesButton");
		Assert.True(UserDetails.DoubleCoins);
		Assert.Equal(1, PlayerPrefs.GetInt("DOUBLECOINS"));
		Assert.Equal(0, Engine.ExceptionCount);
	}

	[Fact]
	public void VideoContinuesWithTooFewCoinsWhileTimeAndAudioPause()
	{
		Menu(null, ("Currency", 50));
		Die(7);
		string screen = game.Run("show");
		Assert.Contains("WatchAdButton", Buttons(screen));
		Assert.DoesNotContain("PayCoinsButton", Buttons(screen));

		IronSource.AdLength = 1f;
		MusicManager.Instance.MusicSource.Play();
		screen = game.Run("click WatchAdButton", "wait 0.5", "show");
		Assert.Contains("[Advert] (an ad is playing)", screen);
		Assert.Equal(0f, Time.timeScale);
		Assert.False(MusicManager.Instance.MusicSource.isPlaying);
		game.Run("wait 1.5");
		Assert.Equal("InGame_Active", State);
		Assert.Equal(1f, Time.timeScale);
		Assert.True(MusicManager.Instance.MusicSource.isPlaying);
		Assert.Equal(new[] { "DefaultRewardedVideo" }, IronSource.VideosShown);
		Assert.Equal(50, Coins);
		Assert.Equal(0, Engine.ExceptionCount);
	}

	[Fact]
	public void EarnCoinsByVideoThenAForcedVideoBeforeEverySecondResults()
	{
		Menu(new { QuestForcedAdEvery = 2, EarnCoinsAmount = 40 });
		string screen = PlayLevelOne();
		Assert.Contains("[LevelCompleteResult] PASSED", screen);
		Assert.Empty(IronSource.VideosShown);
		Assert.Equal(1, UserDetails.ForcedAdQuestCount);

		// Earn coins: one video, then up to three more.
		Assert.Contains("[EarnCoinsText] EARN 40", screen);
		int coins = Coins;
		for (int i = 1; i <= 4; i++)
		{
			Assert.Contains("EarnCoinsButton", Buttons(game.Run("show")));
			game.Run("click EarnCoinsButton", "wait 2");
			Assert.Equal(coins + 40 * i, Coins);
		}
		Assert.DoesNotContain("EarnCoinsButton", Buttons(game.Run("show")));

		screen = game.Run(new[] { "click ReplayButton", "wait 1" }.Concat(Round).Concat(new[] { "show" }).ToArray());
		Assert.Contains("[LevelCompleteResult] PASSED", screen);
		Assert.Equal(5, IronSource.VideosShown.Count);
		Assert.Equal("Game_Over", IronSource.VideosShown.Last());
		Assert.Equal(0, UserDetails.ForcedAdQuestCount);
		Assert.Equal(0, Engine.ExceptionCount);
	}

	[Fact]
	public void BonusResultsDoubleTheirCoinsByVideo()
	{
		Menu(null, ("HighestLevel", Overworld.levelsPerWorld));
		string screen = game.Run("click QuestButton", "wait 2", "click Bonus 1", "wait 1", "click StartButton", "wait 0.5",
			"swipe 100 -100", "wait 1.5", "swipe 100 100", "wait 1.5", "swipe -100 100", "wait 19", "show");
		int collected = GameManager.Instance.SessionStats.coinsCollected, coins = Coins;
		Assert.True(collected > 0);
		Assert.Contains("DoubleCoinsButton", Buttons(screen));

		screen = game.Run("click DoubleCoinsButton", "wait 4", "show");
		Assert.Equal(new[] { "Double_Coins" }, IronSource.VideosShown);
		Assert.Equal(coins + collected, Coins);
		Assert.Contains("[BonusCoins] " + 2 * collected, screen);
		Assert.Contains("[Claimed] Claimed", screen);
		Assert.DoesNotContain("DoubleCoinsButton", Buttons(screen));
		Assert.Equal(0, Engine.ExceptionCount);
	}

	[Fact]
	public void FacebookGivesFiveHundredCoinsOnce()
	{
		Menu(null, ("Currency", 100));
		Assert.True(FB.IsInitialized);
		Assert.Contains("[FacebookEarnCoinsText] +500", game.Run("show"));
		string screen = game.Run("click FacebookButton", "wait 1.5", "show");
		Assert.Equal(600, Coins);
		Assert.Contains("[FacebookLoggedInText] Logged in", screen);
		Assert.DoesNotContain("+500", screen);

		Assert.Contains("[FacebookLoggedoutText] Connect", game.Run("click FacebookButton", "wait 1.5", "show"));
		Assert.False(FB.IsLoggedIn);
		game.Run("click FacebookButton", "wait 1.5");
		Assert.True(FB.IsLoggedIn);
		Assert.Equal(600, Coins);
		Assert.Equal(1, PlayerPrefs.GetInt("FacebookConnected"));
		Assert.Equal(0, Engine.ExceptionCount);
	}

	[Fact]
	public void LeaderboardsAndAchievementsConnectThenShow()
	{
		Menu(null, ("levelScores-0", 1200), ("ArcadeHighscore", 800));
		var services = UM_GameServiceManager.Instance;
		game.Run("click LeaderboardsButton");
		Assert.True(services.IsConnected);
		Assert.Equal(0, services.LeaderboardsShown);
		Assert.Equal((int)UM_ConnectionState.CONNECTED, PlayerPrefs.GetInt("GameService.ConnectionState"));

		Assert.Contains("leaderboards shown", game.Run("click LeaderboardsButton"));
		Assert.Equal(new[] { "Highscores_Leaderboard 1200", "Arcade_Leaderboard 800" }, services.SubmittedScores.Select(s => s.LeaderboardId + " " + s.Score));
		Assert.Contains("achievements shown", game.Run("click AchievementsButton"));
		Assert.Equal(1, services.AchievementsShown);

		// Remembered: the next start connects.
		game.Run("quit");
		UM_GameServiceManager.Reset();
		game = new Game(dir);
		game.Start();
		Assert.True(UM_GameServiceManager.Instance.IsConnected);
		Assert.Equal(0, Engine.ExceptionCount);
	}

	[Fact]
	public void ShareAsksForStorageOnceThenSharesTheScore()
	{
		Menu();
		PlayLevelOne();
		Assert.False(PermissionsManager.IsPermissionGranted(AN_Permission.STORAGE));
		game.Run("click ShareButton");
		Assert.True(PermissionsManager.IsPermissionGranted(AN_Permission.STORAGE));
		var stats = GameManager.Instance.SessionStats;
		Assert.Equal("Short Fused!", UM_ShareUtility.LastCaption);
		Assert.StartsWith("I just finished level 1 and scored " + stats.score + " with " + CharacterManager.Instance.CurrentCharacter.Name, UM_ShareUtility.LastMessage);
		game.Run("click ShareButton");
		Assert.Equal(2, UM_ShareUtility.ShareCount);
		Assert.Equal(0, Engine.ExceptionCount);
	}

	[Fact]
	public void CrossPromotionShowsOnTheMainMenuWithoutPopupsOnceDataUseIsAllowed()
	{
		Menu();
		Assert.False(CPConfig.Instance.IsReady);
		game.Run("click SettingsButton", "wait 1", "click DataUsageButton", "wait 0.5", "click AllowTrackingButton", "wait 1");
		Assert.True(CPConfig.Instance.IsReady);
		Assert.True(CPConfig.Instance.IsShowing);
		Assert.Contains("[CrossPromo]", game.Run("show"));
		game.Run("click ShopButton", "wait 0.5");
		Assert.False(CPConfig.Instance.IsShowing);
		game.Run("click CloseShopButton", "wait 0.5");
		Assert.True(CPConfig.Instance.IsShowing);
		game.Run("click QuestButton", "wait 1");
		Assert.False(CPConfig.Instance.IsShowing);
		Assert.Equal(0, Engine.ExceptionCount);
	}

	// Rules

	[Fact]
	public void CoinPackAndBoomBankOfferOnlyWhatFitsUnderTheCoinLimit()
	{
		Menu(null, ("Currency", 95000));
		game.Run("click ShopButton", "wait 1");
		Assert.DoesNotContain("Billing", game.Run("click BuyCoinsButton", "click BoomBankButton"));  // too many coins; empty piggy bank

		UserDetails.playerdetails.Currency = 99000;
		UserDetails.playerdetails.PiggyBankCoins = 999;
		Assert.DoesNotContain("Billing", game.Run("click BoomBankButton"));
		UserDetails.playerdetails.PiggyBankCoins = 998;
		UM_InAppPurchaseManager.TestPayNextPurchase = true;
		Assert.Contains("BoomBank paid", game.Run("click BoomBankButton", "wait 4"));
		Assert.Equal(99998, Coins);
		Assert.Equal(0, UserDetails.playerdetails.PiggyBankCoins);
		Assert.Equal(0, Engine.ExceptionCount);
	}

	[Fact]
	public void WithoutAdsNoVideoIsOfferedOrForced()
	{
		IronSource.VideoAvailable = false;
		Menu(new { QuestForcedAdEvery = 1 }, ("Currency", 1000));
		Die(7);
		string screen = game.Run("show");
		Assert.Contains("PayCoinsButton", Buttons(screen));
		Assert.DoesNotContain("WatchAdButton", Buttons(screen));

		screen = game.Run("wait 12", "show");
		Assert.Equal("LevelComplete", State);
		Assert.DoesNotContain("EarnCoinsButton", Buttons(screen));
		Assert.Equal(1, UserDetails.ForcedAdQuestCount);
		Assert.Empty(IronSource.VideosShown);
		Assert.Equal(0, Engine.ExceptionCount);
	}

	[Fact]
	public void ForcedAdsCountArcadeAndQuestRoundsApartAndAreSaved()
	{
		Menu(new { ArcadeForcedAdEvery = 2, QuestForcedAdEvery = 3 }, ("ForcedAdQuestCount", 2));
		UserDetails.ARCADEMODE = true;
		MenuManager.Instance.MenuState = MenuManager.State.LevelComplete;
		game.Run("wait 0.5");
		Assert.Equal(1, UserDetails.ForcedAdArcadeCount);
		Assert.Equal(2, UserDetails.ForcedAdQuestCount);
		Assert.Empty(IronSource.VideosShown);

		MenuManager.Instance.MenuState = MenuManager.State.Menu_Main;
		UserDetails.ARCADEMODE = false;
		MenuManager.Instance.MenuState = MenuManager.State.LevelComplete;
		game.Run("wait 0.5");
		Assert.Equal(new[] { "Game_Over" }, IronSource.VideosShown);
		Assert.Equal(0, UserDetails.ForcedAdQuestCount);
		Assert.Equal(1, UserDetails.ForcedAdArcadeCount);

		game.Run("quit");
		Assert.Equal(1, PlayerPrefs.GetInt("ForcedAdArcadeCount"));
		Assert.Equal(0, PlayerPrefs.GetInt("ForcedAdQuestCount"));
		Assert.Equal(0, Engine.ExceptionCount);
	}
}
