// Quest: the overworld, a quest level to its stars, a bonus level, level tutorials; the objective, unlock and 24 h rules.
using System;
using System.IO;
using System.Linq;
using ShortFusedHost;
using UnityEngine;
using Xunit;

public class QuestTests : IDisposable
{
	readonly string dir = Path.Combine(Path.GetTempPath(), "shortfused-quest-" + Guid.NewGuid().ToString("N"));

	// Level 1 (P on the west side, a bit in each corner): round the edge north first (no fruit) or south first (the fruit).
	static readonly string[] Round = { "click StartButton", "wait 0.5", "swipe 100 100", "wait 1.5", "swipe 100 -100", "wait 2", "swipe -100 -100", "wait 2", "swipe -100 100", "wait 9" };
	static readonly string[] RoundWithFruit = { "click StartButton", "wait 0.5", "swipe -100 -100", "wait 1.5", "swipe 100 -100", "wait 2", "swipe 100 100", "wait 2", "swipe -100 100", "wait 9" };

	public void Dispose()
	{
		if (Directory.Exists(dir))
			Directory.Delete(dir, true);
	}

	// A player past the first-play tutorials with highestLevel levels done (written on the first open), on the overworld (the main menu's quest button).
	Game OnOverworld(int highestLevel)
	{
		Directory.CreateDirectory(dir);
		if (!File.Exists(Path.Combine(dir, "playerprefs.json")))
		{
			var seen = string.Concat(TutorialController.StartingTutorials.Select(t => "\"" + t + "\": 1, "));
			File.WriteAllText(Path.Combine(dir, "playerprefs.json"), "{\"ints\": {" + seen + "\"TutorialShown\": 1, \"FirstPlay\": 0, \"HighestLevel\": " + highestLevel + "}, \"floats\": {}, \"strings\": {}}");
		}
		var game = new Game(dir);
		game.Start();
		Assert.Contains("state: Menu_Main", game.Run("wait 5", "show"));
		Assert.Contains("state: Overworld", game.Run("click QuestButton", "wait 2", "show"));
		return game;
	}

	static string Play(Game game, string tile, string[] round)
	{
		return game.Run(new[] { "click " + tile, "wait 1" }.Concat(round).Concat(new[] { "show" }).ToArray());
	}

	[Fact]
	public void QuestLevelGivesStarsForItsObjectivesAndUnlocksTheNext()
	{
		var game = OnOverworld(0);
		// The home button's lock, once destroyed, is no longer told of menu changes.
		var homeLock = UnityEngine.Object.FindObjectOfType<LockBackButton>();
		UnityEngine.Object.Destroy(homeLock);
		game.Run("wait 0.1");
		Assert.DoesNotContain(homeLock, Listeners.Of(typeof(MenuManager), "OnMenuStateChanged"));
		string screen = game.Run("show");
		Assert.Contains("Level 1: current", screen);
		Assert.Contains("Level 2: locked", screen);

		screen = Play(game, "Level 1", Round);
		Assert.Contains("state: LevelComplete", screen);
		Assert.Contains("[LevelCompleteResult] PASSED", screen);
		Assert.Contains("[Objective2] Collect 3 Coins", screen);
		Assert.Contains("[Objective3] Collect A Fruit", screen);
		Assert.Contains("[Star2]", screen);
		Assert.DoesNotContain("[Star3]", screen);
		Assert.Equal(2, UserDetails.playerdetails.totalStars);

		screen = game.Run("click BackButton", "wait 2", "show");
		Assert.Contains("Level 1: open, stars **-", screen);
		Assert.Contains("Level 2: current", screen);

		// Played again with the fruit: the third star only; replayed: no star twice.
		screen = Play(game, "Level 1", RoundWithFruit);
		Assert.Contains("[Star3]", screen);
		Assert.Equal(3, UserDetails.playerdetails.totalStars);
		Assert.Equal(7, UserDetails.playerdetails.levelStars[0]);
		Assert.Contains("state: LevelComplete", game.Run(new[] { "click ReplayButton", "wait 1" }.Concat(RoundWithFruit).Concat(new[] { "show" }).ToArray()));
		Assert.Equal(3, UserDetails.playerdetails.totalStars);

		screen = game.Run("click NextButton", "wait 2", "show");
		Assert.Contains("state: PreGame_Display", screen);
		Assert.Contains("[LevelText] LEVEL 2", screen);
		Assert.Equal(0, Engine.ExceptionCount);
	}

	[Fact]
	public void BonusLevelRunsItsFifteenSecondsToTheResultsThenClosesForADay()
	{
		var game = OnOverworld(Overworld.levelsPerWorld);
		Assert.Contains("Bonus 1: available", game.Run("show"));

		string screen = game.Run("click Bonus 1", "wait 1", "show");
		Assert.Contains("[TimerDisplayText] 15", screen);
		screen = game.Run("click StartButton", "wait 0.5", "swipe 100 -100", "wait 1", "swipe -100 -100", "wait 19", "show");
		Assert.Contains("state: LevelComplete", screen);
		Assert.Contains("[LevelCompleteTitle] BONUS", screen);
		int coins = GameManager.Instance.SessionStats.coinsCollected;
		Assert.True(coins > 0);
		Assert.Contains("[BonusCoins] " + coins, screen);

		screen = game.Run("click BackButton", "wait 2", "show");
		Assert.Contains("Bonus 1: played, opens again in 23:59", screen);
		Assert.Contains("state: Overworld", game.Run("click Bonus 1", "wait 1", "show"));
		Assert.Equal(0, Engine.ExceptionCount);
	}

	[Fact]
	public void LevelTutorialsShowOnceAndCharacterLevelsOpenCharacterSelection()
	{
		// A level that needs a character the player has not selected: character selection opens at it.
		var game = OnOverworld(10);
		int index = Array.FindIndex(GameManager.Instance.Levels, l => l.RequiresCharacter);
		var level = GameManager.Instance.Levels[index];
		string screen = game.Run("click Level " + (index + 1), "wait 1", "show");
		Assert.Contains("state: Menu_CharacterSelection", screen);
		Assert.Contains("[CharacterName] " + CharacterManager.Instance.ReturnCharacterById(level.CharacterID).Name, screen);
		Assert.Contains("state: Overworld", game.Run("click CharacterBackButton", "wait 1", "show"));

		screen = game.Run("click Level 7", "wait 1", "click StartButton", "wait 1", "show");
		Assert.Contains("[Message] Shields protect you from one enemy", screen);
		Assert.Contains("state: PreGame_Display", screen);
		Assert.Contains("[Message] Wanderers roam the level", game.Run("click TutorialButton", "wait 1", "show"));
		screen = game.Run("click TutorialButton", "wait 1", "show");
		Assert.Contains("state: InGame_Active", screen);
		Assert.DoesNotContain("[Message]", screen);
		game.Run("quit");

		game = OnOverworld(10);
		screen = game.Run("click Level 7", "wait 1", "click StartButton", "wait 1", "show");
		Assert.Contains("state: InGame_Active", screen);
		Assert.DoesNotContain("[Message]", screen);

		// The settings' tutorials: every one of them, in turn.
		MenuManager.Instance.MenuButtonPressed();
		MenuManager.Instance.DisplayTutorial();
		foreach (var path in TutorialController.AllTutorials)
			Assert.Contains("[Message]", game.Run("wait 0.6", "show", "click TutorialButton"));
		Assert.DoesNotContain("[Message]", game.Run("wait 1", "show"));
		Assert.Equal(0, Engine.ExceptionCount);
	}

	// ---- rules ----

	[Theory]
	[InlineData(Level.Objective.Word, 0f, "wordComplete", true)]
	[InlineData(Level.Objective.Fruits, 2f, "fruitsCollected", 2)]
	[InlineData(Level.Objective.ColourIn, 0f, "allTilesPainted", true)]
	[InlineData(Level.Objective.Time, 0f, "timeLeft", 5)]
	[InlineData(Level.Objective.CatchCoinThief, 0f, "coinsThiefsKilled", 1)]
	[InlineData(Level.Objective.DestroyEnemies, 2f, "enemiesKilled", 2)]
	[InlineData(Level.Objective.CoinCollection, 3f, "coinsCollected", 3)]
	public void EachObjectiveIsMetByItsOwnStat(Level.Objective kind, float data, string stat, object met)
	{
		var objective = new Level.ObjectiveData(kind, data);
		var stats = new SessionStats();
		Assert.False(ObjectiveStatusChecker.ObjectiveComplete(objective, stats));
		typeof(SessionStats).GetField(stat).SetValue(stats, met);
		Assert.True(ObjectiveStatusChecker.ObjectiveComplete(objective, stats));
		if (kind == Level.Objective.Time)
		{
			stats.ContinueTaken = true;
			Assert.False(ObjectiveStatusChecker.ObjectiveComplete(objective, stats));
		}
		else if (met is int count)
		{
			typeof(SessionStats).GetField(stat).SetValue(stats, count - 1);
			Assert.False(ObjectiveStatusChecker.ObjectiveComplete(objective, stats));
		}
	}

	[Fact]
	public void StarsAreBitsOfTheLevelGivenOnceAndOnlyForACompletedLevel()
	{
		var game = OnOverworld(0);
		var screen = (LevelComplete)typeof(GameManager).GetField("levelComplete", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(GameManager.Instance);
		Action<bool, Action<SessionStats>> finish = (complete, meet) =>
		{
			game.Run("click Level 1", "wait 1");
			meet(GameManager.Instance.SessionStats);
			screen.SetupLevelCompleteScreen(complete);
			MenuManager.Instance.MenuState = MenuManager.State.LevelComplete;
			game.Run("wait 1", "click BackButton", "wait 1");
		};
		finish(false, s => s.coinsCollected = 3);
		Assert.Equal(0, UserDetails.playerdetails.levelStars[0]);
		Assert.Equal(0, UserDetails.playerdetails.HighestLevel);
		finish(true, s => s.coinsCollected = 3);
		Assert.Equal(2, UserDetails.playerdetails.levelStars[0]);
		finish(true, s => { s.coinsCollected = 3; s.fruitsCollected = 1; });
		Assert.Equal(6, UserDetails.playerdetails.levelStars[0]);
		Assert.Equal(2, UserDetails.playerdetails.totalStars);
		Assert.Equal(1, UserDetails.playerdetails.HighestLevel);
		Assert.Equal(0, Engine.ExceptionCount);
	}

	[Fact]
	public void OverworldUnlocksLevelsUpToTheHighestAndBonusLevelsAtTheEndOfTheirWorld()
	{
		var game = OnOverworld(3);
		var details = UserDetails.playerdetails;
		string screen = game.Run("show");
		Assert.Contains("Level 3: open", screen);
		Assert.Contains("Level 4: current", screen);
		Assert.Contains("Level 5: locked", screen);
		Assert.Contains("state: Overworld", game.Run("click Level 5", "wait 1", "show"));

		details.HighestLevel = Overworld.levelsPerWorld - 1;
		GameManager.Instance.ReturnOverworld().Refresh();
		Assert.Contains("Bonus 1: locked", game.Run("wait 0.1", "show"));
		Assert.Contains("state: Overworld", game.Run("click Bonus 1", "wait 1", "show"));
		details.HighestLevel = Overworld.levelsPerWorld;
		GameManager.Instance.ReturnOverworld().Refresh();
		screen = game.Run("wait 0.1", "show");
		Assert.Contains("Bonus 1: available", screen);
		Assert.Contains("Bonus 2: locked", screen);
		Assert.Equal(0, Engine.ExceptionCount);
	}

	[Fact]
	public void PlayedBonusLevelStaysClosedForADayAcrossRestarts()
	{
		var game = OnOverworld(Overworld.levelsPerWorld);
		game.Run("click Bonus 1", "wait 1", "click StartButton", "wait 0.5", "swipe 100 100", "wait 1");
		var opens = UserDetails.playerdetails.bonusLevelTimes[0];
		Assert.InRange((opens - DateTime.UtcNow).TotalHours, 23.9, 24);
		Assert.Contains("state: Menu_Main", game.Run("wait 19", "click HomeButton", "wait 1", "show"));
		game.Run("quit");

		game = OnOverworld(Overworld.levelsPerWorld);
		Assert.Contains("Bonus 1: played", game.Run("show"));
		UserDetails.playerdetails.bonusLevelTimes[0] = DateTime.UtcNow.AddSeconds(0.5);  // the clock's time, not the frames'
		GameManager.Instance.ReturnOverworld().Refresh();
		Assert.Contains("Bonus 1: played, opens again in 00:00", game.Run("wait 0.1", "show"));
		System.Threading.Thread.Sleep(600);
		Assert.Contains("Bonus 1: available", game.Run("wait 0.1", "show"));
		Assert.Contains("state: PreGame_Display", game.Run("click Bonus 1", "wait 1", "show"));
		Assert.Equal(0, Engine.ExceptionCount);
	}
}
