// Characters and gacha: buy, select and win characters through the host's scene; then the rules of prices, selection, rolls and prizes.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using ShortFusedHost;
using UnityEngine;
using Xunit;

public class CharacterTests : IDisposable
{
	readonly string dir = Path.Combine(Path.GetTempPath(), "shortfused-chars-" + Guid.NewGuid().ToString("N"));

	public void Dispose()
	{
		if (Directory.Exists(dir))
			Directory.Delete(dir, true);
	}

	// A returning player (tutorials seen) with these coins and stars, on the main menu with the calendar closed.
	Game Start(int coins, int stars = 0)
	{
		if (coins >= 0)
			SavedGame.ReturningPlayer(dir, ("Currency", coins), ("TotalStars", stars));
		UM_GameServiceManager.Reset();
		var game = new Game(dir);
		game.Start();
		game.Run("wait 5", "click CloseCalendarButton", "wait 1");
		Engine.SceneObjects.First(go => go.name == "CharacterSelection").transform.position = new Vector3(6f, 0f, 0f);  // off the origin, as under a UI root
		return game;
	}

	static CharacterManager Characters => CharacterManager.Instance;
	static AssemblyCSharp.Details Player => UserDetails.playerdetails;
	static string LastSound => MusicManager.Instance.SFXSource.OneShots.LastOrDefault();

	static void Prizes(params GatchaHelper.Prize[] prizes)
	{
		typeof(GatchaHelper).GetField("prizes", BindingFlags.Instance | BindingFlags.NonPublic)
			.SetValue(Engine.SceneObjects.Select(go => go.GetComponent<GatchaHelper>()).First(h => h != null), prizes);
	}

	static GatchaHelper.Prize Prize(GatchaHelper.ePrizeType type, int amount)
	{
		return new GatchaHelper.Prize { type = type, amount = amount, weight = 1f };
	}

	[Fact]
	public void BuyAndSelectACharacterInCharacterSelection()
	{
		var game = Start(1200);
		string screen = game.Run("click CharactersButton", "wait 1", "swipe -400 0", "wait 1", "show");
		Assert.Contains("[CharacterName] Penny", screen);
		Assert.Contains("[CharacterPrice] 500", screen);
		screen = game.Run("click CharacterBuyButton", "wait 2", "show");
		Assert.Contains("coins: 700", screen);
		Assert.Contains("CharacterPlayButton", screen);
		Assert.Equal("Penny", Characters.CurrentCharacter.Name);

		// Boomer costs 1000: refused
		screen = game.Run("swipe -400 0", "wait 1", "click CharacterBuyButton", "wait 1", "show");
		Assert.Contains("[CharacterName] Boomer", screen);
		Assert.Contains("coins: 700", screen);
		Assert.Contains("CharacterBuyButton", screen);
		Assert.Equal("audioError", LastSound);
		Assert.False(Characters.ReturnCharacterById("boomer").Unlocked);
		game.Run("click CharacterHomeButton", "wait 1", "quit");
		Assert.Equal(0, Engine.ExceptionCount);

		game = Start(-1);
		screen = game.Run("click CharactersButton", "wait 1", "show");
		Assert.Contains("[CharacterName] Penny", screen);
		Assert.Contains("coins: 700", screen);
		Assert.True(Characters.ReturnCharacterById("penny").Unlocked);
		Assert.Equal(0, Engine.ExceptionCount);
	}

	[Fact]
	public void GachaRollsWinACharacterThatCharacterSelectionShowsUnlocked()
	{
		var game = Start(400);
		Prizes(Prize(GatchaHelper.ePrizeType.Character, 100));
		string screen = game.Run("click GatchaButton", "wait 1", "click RollButton", "wait 1", "show");
		Assert.Contains("state: Gatcha", screen);
		Assert.Contains("coins: 400", screen);
		Assert.Matches(@"\[GatchaResult\] You won (Snooze|Jolt)!", screen);
		Assert.Contains("[RollButtonTimer] 11:59:", screen);

		screen = game.Run("click RollButton", "wait 1", "show");
		Assert.Contains("coins: 100", screen);
		Assert.True(Characters.Characters.Where(c => c.GatchaOnly).All(c => c.Unlocked));
		screen = game.Run("click RollButton", "wait 1", "show");
		Assert.Contains("[GatchaResult] Not enough coins", screen);
		Assert.Contains("coins: 100", screen);
		Assert.Equal(MusicManager.Instance.NegativeClip.name, LastSound);

		screen = game.Run("click GatchaBackButton", "wait 1", "click CharactersButton", "wait 1", "swipe -2400 0", "wait 1", "show");
		Assert.Contains("[CharacterName] Snooze", screen);
		Assert.Contains("CharacterPlayButton", screen);
		Assert.Equal(0, Engine.ExceptionCount);
	}

	[Fact]
	public void StarPricesRandomSelectionAndAchievements()
	{
		var game = Start(0, 10);
		Assert.True(Characters.CanUnlockStarCharacter());
		// Character selection opens at the character the stars now unlock
		string screen = game.Run("click CharactersButton", "wait 1", "show");
		Assert.Contains("[CharacterName] Rex", screen);
		Assert.Contains("[CharacterUnlock] UNLOCK!", screen);
		screen = game.Run("click CharacterBuyButton", "wait 2", "swipe -400 0", "wait 1", "click CharacterBuyButton", "wait 1", "show");
		Assert.True(Characters.ReturnCharacterById("rex").Unlocked);
		Assert.Contains("[CharacterName] Dash", screen);
		Assert.Contains("stars: 10", screen);
		Assert.False(Characters.ReturnCharacterById("dash").Unlocked);
		Assert.False(Characters.CanUnlockStarCharacter());
		Assert.Null(Characters.ReturnCharacterById("nobody"));

		var picked = Enumerable.Range(0, 60).Select(i => { Characters.SelectRandom(); return Characters.CurrentCharacter.CharacterID; }).Distinct().OrderBy(id => id);
		Assert.Equal(new[] { "fuse", "rex" }, picked);
		Characters.SelectCharacter(Characters.ReturnCharacterById("dash"));
		Assert.NotEqual("dash", Characters.CurrentCharacter.CharacterID);

		Assert.Empty(UM_GameServiceManager.Instance.UnlockedAchievements);
		game.Run("click CharacterHomeButton", "wait 1", "click AchievementsButton", "wait 1");
		Assert.Equal(new[] { "fuse", "rex" }, UM_GameServiceManager.Instance.UnlockedAchievements);
		Assert.Equal(0, Engine.ExceptionCount);
	}

	[Fact]
	public void RollsAreFreeEveryTwelveHoursOrWithFreeRollsElseCostCoins()
	{
		var game = Start(0);
		Prizes(Prize(GatchaHelper.ePrizeType.Detonator, 2));
		int detonators = Player.amountOfDetonators;
		game.Run("click GatchaButton", "wait 1", "click RollButton", "wait 1");
		Assert.Equal(detonators + 2, Player.amountOfDetonators);
		Assert.InRange(Player.freeGatchaTime, DateTime.UtcNow.AddHours(11.9), DateTime.UtcNow.AddHours(12));

		Player.FreeGatchaRolls = 1;
		game.Run("click RollButton", "wait 1", "click RollButton", "wait 1");
		Assert.Equal(detonators + 4, Player.amountOfDetonators);
		Assert.Equal(0, Player.FreeGatchaRolls);

		Player.freeGatchaTime = DateTime.UtcNow.AddMinutes(-1);
		Prizes(Prize(GatchaHelper.ePrizeType.Coin, 250));
		game.Run("click RollButton", "wait 1");
		Assert.Equal(250, Player.Currency);
		Assert.Equal(detonators + 4, Player.amountOfDetonators);

		// Coins: 300 a roll; with every gatcha character won, a character prize gives its coins
		Player.Currency = 300;
		Prizes(Prize(GatchaHelper.ePrizeType.Character, 100));
		foreach (var c in Characters.Characters.Where(c => c.GatchaOnly))
			c.Unlocked = true;
		string screen = game.Run("click RollButton", "wait 1", "show");
		Assert.Contains("[GatchaResult] You won 100 coins!", screen);
		Assert.Equal(100, Player.Currency);
		Prizes(Prize(GatchaHelper.ePrizeType.None, 0));
		Player.Currency = 300;
		screen = game.Run("click RollButton", "wait 1", "show");
		Assert.Contains("[GatchaResult] No prize this time", screen);
		Assert.Equal(0, Player.Currency);
		Assert.Equal(0, Engine.ExceptionCount);
	}
}
