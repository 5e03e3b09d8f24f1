// Rewards: the daily reward bomb, the calendar by the NTP replacement's days, arcade achievements; then their rules.
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using ShortFusedHost;
using UnityEngine;
using Xunit;

public class RewardsTests : IDisposable
{
	const long Day = 24L * 3600 * 1000;
	readonly string dir = Path.Combine(Path.GetTempPath(), "shortfused-rewards-" + Guid.NewGuid().ToString("N"));
	Game game;

	public void Dispose()
	{
		TimeServer.Offset = TimeSpan.Zero;
		TimeServer.Start();
		if (Directory.Exists(dir))
			Directory.Delete(dir, true);
	}

	// The NTP replacement's clock at noon UTC, `day` days from today (so no run straddles a midnight).
	static void ServerDay(int day)
	{
		var now = DateTime.UtcNow;
		TimeServer.Offset = now.Date.AddHours(12).AddDays(day) - now;
	}

	// Launches the game (a player who has seen the first-play tutorials) and waits past the splash.
	string Launch()
	{
		if (game != null && !game.Exited)
			game.Run("quit");
		if (!File.Exists(Path.Combine(dir, "playerprefs.json")))
		{
			new Game(dir).Start();
			PlayerPrefs.SetInt("TutorialShown", 1);
			PlayerPrefs.SetInt("FirstPlay", 0);
			PlayerPrefs.Save();
		}
		game = new Game(dir);
		game.Start();
		return game.Run("wait 3", "show");
	}

	static int Coins(string screen)
	{
		return int.Parse(Regex.Match(screen, @"coins: (\d+)").Groups[1].Value);
	}

	static int Count(string screen, string text)
	{
		return Regex.Matches(screen, Regex.Escape(text)).Count;
	}

	static string Buttons(string screen)
	{
		return screen.Split('\n').First(l => l.StartsWith("buttons:"));
	}

	[Fact]
	public void DailyRewardBombGivesCoinsThenCountsDownFourHours()
	{
		ServerDay(0);
		string screen = Launch();
		Assert.Contains("[DailyRewardTimer] CLAIM!", screen);
		int coins = Coins(screen);

		screen = game.Run("click DailyRewardButton", "wait 0.5", "show");
		Assert.Contains("ClaimDailyRewardButton", Buttons(screen));
		screen = game.Run("click ClaimDailyRewardButton", "wait 6", "show");
		int won = Coins(screen) - coins;
		Assert.Contains(won, new[] { 25, 50, 75, 100 });
		Assert.Contains("[DailyRewardText] +" + won + " Coins!", screen);
		Assert.Matches(@"\[DailyRewardTimer\] (03:59:\d\d|04:00:00)", screen);
		Assert.Matches(@"notification in (03:59:\d\d|04:00:00): Short Fused!: Your Bonus Boom is ready!", RewardNotifications.Pending());

		// Until the 4 h are up the bomb only counts down, across a restart too.
		screen = game.Run("click HideDailyRewardButton", "click DailyRewardButton", "wait 0.5", "show");
		Assert.DoesNotContain("ClaimDailyRewardButton", Buttons(screen));
		Assert.False(UserDetails.Instance.ClaimReward());
		screen = Launch();
		Assert.Matches(@"\[DailyRewardTimer\] 03:59:\d\d", screen);
		Assert.Contains("Your Bonus Boom is ready!", RewardNotifications.Pending());
		var left = UserDetails.playerdetails.energyRefillTime - DateTime.UtcNow;
		Assert.InRange(left.TotalHours, 3.99, 4.0);

		// 4 h later: CLAIM! again.
		UserDetails.playerdetails.energyRefillTime = DateTime.UtcNow.AddSeconds(-1);
		screen = game.Run("wait 0.5", "show");
		Assert.Contains("[DailyRewardTimer] CLAIM!", screen);
		Assert.Equal(0, Engine.ExceptionCount);
	}

	[Fact]
	public void CalendarClaimsOnceADayByTheServersClock()
	{
		ServerDay(0);
		string screen = Launch();
		Assert.Contains("[CalendarTitle] DAILY REWARDS", screen);
		Assert.Contains("[Value] 50 COINS", screen);
		Assert.Contains("Day1, ClaimCalendarButton", Buttons(screen));
		int coins = Coins(screen);

		screen = game.Run("click ClaimCalendarButton", "wait 1", "show");
		Assert.Contains("[CalendarPrizeText] 50", screen);
		screen = game.Run("wait 3", "show");
		Assert.Equal(coins + 50, Coins(screen));
		Assert.Equal(1, Count(screen, "[Tick] CLAIMED"));
		Assert.DoesNotContain("ClaimCalendarButton", Buttons(screen));

		// Same server day: no calendar on the main menu, and the next day can't be claimed.
		screen = Launch();
		Assert.DoesNotContain("[CalendarTitle]", screen);
		screen = game.Run("click ShopButton", "click DailyRewardsButton", "wait 0.5", "click Day2", "show");
		Assert.Contains("no button Day2", screen);
		Assert.Contains("[CalendarTimerText] NEXT REWARD IN", screen);

		// The server's next day: day 2.
		ServerDay(1);
		screen = Launch();
		Assert.Contains("Day2, ClaimCalendarButton", Buttons(screen));
		screen = game.Run("click Day2", "wait 4", "show");
		Assert.Equal(coins + 150, Coins(screen));
		Assert.Equal(2, Count(screen, "[Tick] CLAIMED"));

		// Server stopped, on another device: nothing can be claimed.
		TimeServer.Stop();
		game.Run("quit");
		Directory.Delete(dir, true);
		screen = Launch();
		Assert.DoesNotContain("[CalendarTitle]", screen);
		screen = game.Run("click ShopButton", "click DailyRewardsButton", "wait 0.5", "show");
		Assert.Contains("[CalendarTimerText] CANNOT REACH SERVER", screen);
		Assert.DoesNotContain("ClaimCalendarButton", Buttons(screen));
		Assert.Contains("CloseShopButton", Buttons(game.Run("click CloseCalendarButton", "show")));
		Assert.Equal(0, Engine.ExceptionCount);
	}

	[Fact]
	public void CalendarDaysCountByServerMidnightsAndResetAfterAMissedDay()
	{
		Assert.Equal(Day, NTPChecker.NextDay(0));
		Assert.Equal(Day, NTPChecker.NextDay(Day - 1));
		Assert.Equal(2 * Day, NTPChecker.NextDay(Day));
		Assert.Equal(0, NTPChecker.NextDay(-1));

		// Claimed late on a server day: the next server day (after midnight) is the next claim.
		var now = DateTime.UtcNow;
		TimeServer.Offset = now.Date.AddHours(23.9) - now;
		Launch();
		game.Run("click ClaimCalendarButton", "wait 4");
		Assert.Equal(NTPChecker.NextDay(NTPChecker.Instance.ServerTime), long.Parse(PlayerPrefs.GetString("CalendarRewardPreviousTime")) + Day);
		TimeServer.Offset = now.Date.AddHours(24.1) - now;
		Assert.Contains("Day2, ClaimCalendarButton", Buttons(Launch()));

		// A server day missed: the calendar starts again at day 1.
		TimeServer.Offset = now.Date.AddHours(48.1) - now;
		string screen = Launch();
		Assert.Contains("Day1, ClaimCalendarButton", Buttons(screen));
		Assert.Equal(0, Count(screen, "[Tick] CLAIMED"));
		int coins = Coins(screen);
		screen = game.Run("click Day1", "wait 4", "show");
		Assert.Equal(coins + 50, Coins(screen));
		Assert.Equal(0, Engine.ExceptionCount);
	}

	[Fact]
	public void CalendarWeekGivesDetonatorsARollAndOnDaySevenACharacter()
	{
		int detonators = 0, rolls = 0;
		CharacterManager.Character prize = null;
		for (int day = 0; day < 8; day++)
		{
			ServerDay(day);
			string screen = Launch();
			Assert.Contains("Day" + (day % 7 + 1) + ", ClaimCalendarButton", Buttons(screen));
			if (day == 6)
			{
				prize = CharacterManager.Instance.Characters.FirstOrDefault(c => c.DailyRewardOnly && !c.Unlocked);
				Assert.NotNull(prize);
				Assert.Contains("[Name] " + prize.Name, screen);
			}
			detonators = UserDetails.playerdetails.amountOfDetonators;
			rolls = UserDetails.playerdetails.FreeGatchaRolls;
			game.Run("click ClaimCalendarButton", "wait 4");
			if (day == 2)
				Assert.Equal(detonators + 2, UserDetails.playerdetails.amountOfDetonators);
			if (day == 4)
				Assert.Equal(rolls + 1, UserDetails.playerdetails.FreeGatchaRolls);
			if (day == 6)
				Assert.True(CharacterManager.Instance.ReturnCharacterById(prize.CharacterID).Unlocked);
		}
		// Day 8 was day 1 again.
		Assert.Equal(1, PlayerPrefs.GetInt("CalendarRewardDay"));
		Assert.Equal(0, Engine.ExceptionCount);
	}

	[Fact]
	public void ArcadeAchievementIsReachedInPlayAndClaimedOnLevelComplete()
	{
		ServerDay(0);
		Launch();
		game.Run("click CloseCalendarButton");

		// Outside arcade nothing counts.
		AchievementsManager.Instance.AddProgress("COLLECT", "COINS");
		Assert.Equal(0, AchievementsManager.AchievementsList[0].Progress);

		string screen = game.Run("click PlayButton", "wait 6", "show");
		Assert.Contains("[AchievementText] COLLECT / 0/1 COINS", screen);
		Assert.Contains("[AchievementReward] 5", screen);

		// Arcade level 1: up, right along the top, down onto the coin; then the fuse runs out.
		screen = game.Run("click StartButton", "wait 1", "swipe 100 100", "wait 0.5", "swipe 100 -100", "wait 1.5", "swipe -100 -100", "wait 1", "show");
		Assert.True(1 == AchievementsManager.AchievementsList[0].Progress, screen);
		screen = game.Run("wait 60", "show");
		Assert.Contains("state: LevelComplete", screen);
		Assert.Contains("[AchievementText] COLLECTED / 1/1 COINS", screen);
		int coins = Coins(screen);

		screen = game.Run("click ClaimAchievementRewardButton", "wait 3", "show");
		Assert.Equal(coins + 5, Coins(screen));
		Assert.Contains("[AchievementText] COLLECT / 0/1 FRUIT", screen);
		Assert.DoesNotContain("ClaimAchievementRewardButton", Buttons(screen));
		Assert.True(AchievementsManager.AchievementsList[0].Claimed);
	}

	[Fact]
	public void TheLastAchievementIsClaimedOnceAndItsPopUpLeavesTheLevelEventsWhenDestroyed()
	{
		// Every achievement done and claimed but the last.
		ServerDay(0);
		new Game(dir).Start();
		PlayerPrefs.SetInt("TutorialShown", 1);
		PlayerPrefs.SetInt("FirstPlay", 0);
		var last = AchievementsManager.AchievementsList.Last().Name;
		foreach (var a in AchievementsManager.AchievementsList)
		{
			PlayerPrefs.SetInt(a.Name, a.Target);
			PlayerPrefs.SetString(a.Name + "Achieved", "True");
			PlayerPrefs.SetString(a.Name + "Claimed", a.Name == last ? "False" : "True");
		}
		PlayerPrefs.Save();
		Launch();
		string screen = game.Run("click CloseCalendarButton", "click PlayButton", "wait 6", "show");
		Assert.Contains("[AchievementText] DEFEATED / 128/128 ENEMIES", screen);
		int coins = Coins(screen);
		screen = game.Run("click ClaimAchievementButton", "wait 3", "show");
		Assert.Equal(coins + 150, Coins(screen));
		Assert.Contains("[AchievementText] DEFEAT / 128/128 ENEMIES", screen);
		Assert.DoesNotContain("ClaimAchievementButton", Buttons(screen));

		var popUp = UnityEngine.Object.FindObjectOfType<AchievementPopUp>();
		UnityEngine.Object.Destroy(popUp.gameObject);
		game.Run("wait 0.1");
		Assert.DoesNotContain(popUp, Listeners.Of(typeof(LevelController), "OnLevelSpawned"));
		Assert.Equal(0, Engine.ExceptionCount);
	}
}
