// Enemies and powerups: the continue offer, the detonator, upgrades, a chase; then the rules under them.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ShortFusedHost;
using UnityEngine;
using Xunit;

public class EnemyTests : IDisposable
{
	readonly string dir = Path.Combine(Path.GetTempPath(), "shortfused-enemies-" + Guid.NewGuid().ToString("N"));
	Game game;

	public void Dispose()
	{
		IronSource.Reset();
		if (Directory.Exists(dir))
			Directory.Delete(dir, true);
	}

	// The main menu of a player past the first play, with every tutorial seen.
	void Menu(int coins, int detonators = 0)
	{
		SavedGame.ReturningPlayer(dir, ("Currency", coins), ("Detonators", detonators), ("HighestLevel", 11));
		game = new Game(dir);
		game.Start();
		Assert.Contains("state: Menu_Main", game.Run("wait 4", "show"));
	}

	// Quest level `level` (0-based) picked on the overworld, the round begun with a swipe east.
	void Play(int level, int coins = 0, int detonators = 0)
	{
		Menu(coins, detonators);
		game.Run("click QuestButton", "wait 2", "click Level " + (level + 1), "wait 2", "click StartButton", "wait 1", "swipe 100 -100", "wait 0.2");
		Assert.Equal(MenuManager.State.InGame_Active, MenuManager.Instance.MenuState);
	}

	static Player Player { get { return LevelController.Instance.Player; } }
	static T[] All<T>() where T : Component { return UnityEngine.Object.FindObjectsOfType<T>(); }
	static string State { get { return MenuManager.Instance.MenuState.ToString(); } }

	// Puts a thing where the player is: they touch on the next frame.
	void Touch(Component thing)
	{
		thing.transform.position = Player.transform.position;
		game.Run("wait 0.05");
	}

	static LevelTimer Fuse { get { return GameManager.Instance.levelTimer; } }

	[Fact]
	public void SeekerChasesAndCatchesThePlayer()
	{
		Play(7);
		var seeker = All<Enemy>().Single();
		game.Run("wait 2");
		float start = Vector3.Distance(seeker.transform.position, Player.transform.position);
		game.Run("wait 2");
		Assert.True(Vector3.Distance(seeker.transform.position, Player.transform.position) < start - 2f);
		game.Run("wait 4");
		Assert.Equal("InGame_Continue", State);
		Assert.Equal(0, Engine.ExceptionCount);
	}

	[Fact]
	public void ContinueForCoinsThenTheCountdownRunsOut()
	{
		Play(7, coins: 1000);
		string screen = game.Run("wait 8", "show");
		Assert.Equal("InGame_Continue", State);
		Assert.Contains("[ButtonText] 100", screen);
		Assert.Contains("PayCoinsButton", screen);

		float fuse = Fuse.GameTimer;
		game.Run("click PayCoinsButton", "wait 1.5");
		Assert.Equal("InGame_Active", State);
		Assert.Equal(900, UserDetails.playerdetails.Currency);
		Assert.Equal(Mathf.Min(fuse + 10f, Fuse.MaxTimer), Fuse.GameTimer);
		Assert.Equal(42, All<Enemy>().Single().LevelPosition);

		screen = game.Run("swipe 100 -100", "wait 8", "show");
		Assert.Equal("InGame_Continue", State);
		Assert.Contains("[ButtonText] 200", screen);
		game.Run("wait 12");
		Assert.Equal("LevelComplete", State);
		Assert.Equal(0, Engine.ExceptionCount);
	}

	[Fact]
	public void DetonatorsBlowUpTheEnemiesUntilNoneAreLeft()
	{
		Play(7, detonators: 2);
		var seeker = All<Enemy>().Single();
		game.Run("click DetonatorButton");
		Assert.True(seeker.IsRespawning);
		Assert.Equal(1, UserDetails.playerdetails.amountOfDetonators);
		Assert.Equal(1, GameManager.Instance.sessionStats.enemiesKilled);
		game.Run("click DetonatorButton");  // the only enemy is dead until it respawns: nothing spent
		Assert.Equal(1, UserDetails.playerdetails.amountOfDetonators);

		game.Run("wait 3.5", "click DetonatorButton", "wait 3.5");
		Assert.Equal(0, UserDetails.playerdetails.amountOfDetonators);
		Assert.False(seeker.IsRespawning);
		game.Run("click DetonatorButton");
		Assert.False(seeker.IsRespawning);
		Assert.Equal(2, GameManager.Instance.sessionStats.enemiesKilled);
		Assert.Contains("audioError", AudioSource.PlayedAtPoint);
		Assert.Equal(0, Engine.ExceptionCount);
	}

	[Fact]
	public void DetonatorPacksAndUpgradesAreBoughtWithCoins()
	{
		Menu(coins: 850);
		string screen = game.Run("click UpgradesButton", "show");
		Assert.Contains("[RageUpgradePrice] 100", screen);
		Assert.Equal(5f, Powerup.GetPowerupDuration(Powerup.ePowerupType.Rage));

		game.Run("click BuyDetonatorsButton");
		Assert.Equal(3, UserDetails.playerdetails.amountOfDetonators);
		screen = game.Run("click UpgradeRageButton", "show");
		Assert.Contains("[RageUpgradePrice] 250", screen);
		Assert.Equal(6f, Powerup.GetPowerupDuration(Powerup.ePowerupType.Rage));
		game.Run("click UpgradeRageButton");
		Assert.Equal(0, UserDetails.playerdetails.Currency);

		screen = game.Run("click UpgradeRageButton", "click BuyDetonatorsButton", "show");
		Assert.Contains("[RageUpgradePrice] 500", screen);
		Assert.Equal(2, UserDetails.playerdetails.PowerupRageLevel);
		Assert.Equal(3, UserDetails.playerdetails.amountOfDetonators);
		Assert.Equal(-1, Powerup.GetPowerupLevel(Powerup.ePowerupType.Detonate));
		Assert.Equal(0, Engine.ExceptionCount);
	}

	// Rules

	[Fact]
	public void RageKillsVulnerableEnemiesThatComeBackInvulnerable()
	{
		Play(7);
		var seeker = All<Enemy>().Single();
		Touch(All<Powerup>().Single(p => p.PowerupType == Powerup.ePowerupType.Rage));
		Assert.True(Player.IsCrazy);
		Assert.True(seeker.IsVulnerable);

		Touch(seeker);
		Assert.True(seeker.IsRespawning);
		Assert.Equal(1, GameManager.Instance.sessionStats.enemiesKilled);
		Assert.Equal(100, GameManager.Instance.sessionStats.score);
		game.Run("wait 3.2");
		Assert.False(seeker.IsRespawning);
		Assert.Equal(42, seeker.LevelPosition);
		Assert.False(seeker.IsVulnerable);
		Assert.True(Player.IsCrazy);

		Touch(seeker);
		Assert.Equal("InGame_Continue", State);
		Assert.Equal(0, Engine.ExceptionCount);
	}

	[Fact]
	public void ShieldSavesThePlayerWhileItLasts()
	{
		Play(6);
		var wanderer = All<Enemy>().Single();
		Touch(All<Powerup>().Single());
		Assert.True(Player.IsShielded);
		Touch(wanderer);
		game.Run("wait 0.1");
		Assert.NotNull(Player);
		Assert.False(wanderer.IsRespawning);

		game.Run("wait 5");
		Assert.False(Player.IsShielded);
		wanderer.transform.position = Player.transform.position + Vector3.right * 3f;
		game.Run("wait 0.05");
		Touch(wanderer);
		Assert.Equal("InGame_Continue", State);
		Assert.Equal(0, Engine.ExceptionCount);
	}

	[Fact]
	public void TimerPowerupStopsTheFuse()
	{
		Play(10);
		Touch(All<Powerup>().Single());
		float fuse = Fuse.GameTimer;
		game.Run("wait 4");
		Assert.True(Fuse.GameTimer >= fuse);

		// Another Timer powerup a second before the first runs out: the fuse stays stopped for the whole of the second.
		Fuse.PauseTimer(Powerup.GetPowerupDuration(Powerup.ePowerupType.Timer));
		game.Run("wait 4");
		Assert.True(Fuse.GameTimer >= fuse);
		fuse = Fuse.GameTimer;
		game.Run("wait 3");
		Assert.True(Fuse.GameTimer < fuse - 1f);
	}

	[Fact]
	public void CoinThiefTakesCoinsItCanReachAndDropsThemWhenCaught()
	{
		Play(8);
		var thief = All<CoinThief>().Single();
		game.Run("wait 4");
		int taken = LevelController.Instance.CurrentLevel.CoinPositions.Length - LevelController.Instance.GetActiveCoins().Length - UserDetails.playerdetails.Currency;
		Assert.True(taken > 0);

		int coins = UserDetails.playerdetails.Currency;
		Touch(thief);
		Assert.True(thief.IsRespawning);
		Assert.Equal(coins + taken, UserDetails.playerdetails.Currency);
		Assert.Equal(1, GameManager.Instance.sessionStats.coinsThiefsKilled);
		Assert.Equal("InGame_Active", State);
		Assert.Equal(0, Engine.ExceptionCount);

		// Quest level 29: the thief blown up, the player on (4, 3) walls off the coins west of it;
		// respawned, the thief goes for the coin at (6, 7) that it can reach.
		Menu(0, detonators: 1);
		MenuManager.Instance.MenuState = MenuManager.State.PreGame_Display;
		GameManager.Instance.SpawnLevel(28, true);
		game.Run("wait 1.5", "click StartButton", "swipe 100 -100", "click DetonatorButton", "wait 0.2", "swipe -100 -100", "wait 6");
		Assert.Equal(4 * 9 + 3, Player.LevelPosition);
		Assert.DoesNotContain(LevelController.Instance.GetActiveCoins(), coin => coin.LevelPosition == 6 * 9 + 7);
		Assert.Equal(0, Engine.ExceptionCount);
	}

	[Fact]
	public void ContinuesCostMoreEachTimeUntilTheyRunOut()
	{
		Play(7, coins: 1000);
		foreach (var cost in new[] { 100, 200, 400 })
		{
			Touch(All<Enemy>().Single());
			Assert.Contains("[ButtonText] " + cost, game.Run("wait 1", "show"));
			game.Run("click PayCoinsButton", "wait 1.5", "swipe 100 -100", "wait 0.2");
		}
		Assert.Equal(300, UserDetails.playerdetails.Currency);
		Touch(All<Enemy>().Single());
		game.Run("wait 1.5");
		Assert.Equal("LevelComplete", State);
		Assert.Equal(0, Engine.ExceptionCount);
	}

	[Fact]
	public void WithoutCoinsOrAnAdDyingEndsTheLevel()
	{
		IronSource.VideoAvailable = false;
		Play(7, coins: 50);
		Touch(All<Enemy>().Single());
		game.Run("wait 1.5");
		Assert.Equal("LevelComplete", State);
		Assert.Equal(0, Engine.ExceptionCount);
	}
}
