// Levels and the arcade: an arcade run through the host's scene; then the rules it rests on.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ShortFusedHost;
using UnityEngine;
using Xunit;

public class LevelTests : IDisposable
{
	readonly string dir = Path.Combine(Path.GetTempPath(), "shortfused-level-" + Guid.NewGuid().ToString("N"));
	Game game;

	public void Dispose()
	{
		if (Directory.Exists(dir))
			Directory.Delete(dir, true);
	}

	// The main menu of a player past the first play, with every tutorial seen.
	void Menu()
	{
		SavedGame.ReturningPlayer(dir);
		game = new Game(dir);
		game.Start();
		Assert.Contains("state: Menu_Main", game.Run("wait 4", "show"));
	}

	// Quest level `level` (0-based) spawned as the overworld spawns it, the round started from the popup.
	void Play(int level)
	{
		Menu();
		MenuManager.Instance.MenuState = MenuManager.State.PreGame_Display;
		GameManager.Instance.SpawnLevel(level, true);
		game.Run("wait 1.5", "click StartButton");
		Assert.Equal(MenuManager.State.InGame_Active, MenuManager.Instance.MenuState);
	}

	// The arcade as the bomb leaving the main menu starts it, the round started from the popup.
	void Arcade()
	{
		Menu();
		GameManager.Instance.PlayArcade();
		game.Run("wait 1.5", "click StartButton");
		Assert.Equal(MenuManager.State.InGame_Active, MenuManager.Instance.MenuState);
	}

	static Player Player { get { return LevelController.Instance.Player; } }
	static LevelTimer Timer { get { return GameManager.Instance.levelTimer; } }
	static SessionStats Stats { get { return GameManager.Instance.sessionStats; } }
	static string State { get { return MenuManager.Instance.MenuState.ToString(); } }

	// Tile index of (row, column) in the level in play.
	static int At(int row, int column)
	{
		return row * LevelController.Instance.CurrentLevel.Width + column;
	}

	// Runs frames until the player stands on the tile (at most `seconds`).
	void WaitFor(int position, float seconds = 3f)
	{
		for (float t = 0; t < seconds && Player != null && Player.LevelPosition != position; t += 1f / 60f)
			game.Run("wait 0.0167");
		Assert.Equal(position, Player.LevelPosition);
	}

	[Fact]
	public void ArcadeRunWinsLevelOneThenTheFuseEndsTheGameWithAHighScore()
	{
		Menu();
		string screen = game.Run("click PlayButton", "wait 5", "show");
		Assert.Contains("state: PreGame_Display", screen);
		Assert.Contains("[GetReadyText] GET READY!", screen);
		Assert.Contains("level: arcade 1 \"Ring\"", screen);
		Assert.Contains("0...1\n.###.\nP###c\n.###.\n2...3\n", screen.Replace("\r", ""));

		// North, turning east at the corner; then south, then west: every bit.
		screen = game.Run("click StartButton", "wait 0.5", "swipe 100 100", "swipe 100 -100", "wait 2", "show");
		Assert.Contains(",,,,P\n,###.\n,###c\n.###.\n2...3\n", screen.Replace("\r", ""));  // ',' painted
		screen = game.Run("swipe -100 -100", "wait 1.5", "swipe -100 100", "wait 1.2", "show");
		Assert.Contains("[CompleteText] PUZZLE COMPLETE!", screen);
		int won = UserDetails.ArcadeScore;
		int secondsLeft = (int)Timer.GameTimer;

		// The time bonus counts into the score, then arcade level 2.
		screen = game.Run("wait 5", "show");
		Assert.Equal("InGame_Active", State);
		Assert.Contains("level: arcade 2 \"Grid\"", screen);
		Assert.Equal(won + GameManager.scorePerTime * secondsLeft, UserDetails.ArcadeScore);

		// Standing still, the fuse burns down: the continue offer counts down to the game over screen.
		game.Run("wait 32");
		Assert.True(Player == null);  // destroyed
		Assert.Equal("InGame_Continue", State);
		screen = game.Run("wait 13", "show");
		Assert.Equal("LevelComplete", State);
		Assert.Contains("Game / Over", screen);
		int score = UserDetails.ArcadeScore;
		Assert.Contains("score: " + score + "  arcade high score: " + score, screen);
		game.Run("quit");
		Assert.Equal(0, Engine.ExceptionCount);

		var again = new Game(dir);
		again.Start();
		Assert.Contains("arcade high score: " + score, again.Run("wait 4", "show"));
		Assert.Equal(score, UserDetails.playerdetails.ArcadeHighscore);
		Assert.Equal(0, Engine.ExceptionCount);
	}

	[Fact]
	public void BitsScoreByComboAndAddASecondEachAndTheTimeLeftIsABonus()
	{
		Arcade();
		game.Run("swipe 100 100", "wait 1");
		Assert.Equal(1, Stats.bitsCollected);
		Assert.Equal(50, Stats.score);

		// The next bit within the combo time scores double, and gives the fuse a second back.
		game.Run("swipe 100 -100");
		float before = Timer.GameTimer;
		game.Run("wait 1.5");
		Assert.Equal(2, Stats.bitCombo);
		Assert.Equal(50 + 100, Stats.score);
		Assert.InRange(Timer.GameTimer, before - 1.5f + 1f - 0.02f, before - 1.5f + 1f + 0.02f);

		// After a pause the combo starts again (the coin on the way scores 1).
		game.Run("wait 3.5", "swipe -100 -100", "wait 1.5");
		Assert.Equal(1, Stats.bitCombo);
		Assert.Equal(150 + 1 + 50, Stats.score);

		game.Run("swipe -100 100", "wait 1.2");
		Assert.Equal(201 + 100, UserDetails.ArcadeScore);
		int secondsLeft = (int)Timer.GameTimer;
		game.Run("wait 5");
		Assert.Equal(301 + 25 * secondsLeft, UserDetails.ArcadeScore);
		Assert.Equal(0, Engine.ExceptionCount);
	}

	[Fact]
	public void WalkedTilesArePaintedAndAllPaintedCountsWhenTheLevelIsWon()
	{
		Play(4);  // "Fresh Paint": one winding path, the last bit at its end
		var controller = LevelController.Instance;
		var theme = controller.CurrentTheme;
		game.Run("swipe 100 -100", "swipe -100 -100");
		WaitFor(At(1, 4));
		Assert.Same(theme[LevelController.paintColour], controller.GetTile(At(0, 1)).GetMeshRenderer().material);
		Assert.Same(theme[LevelController.tileColour], controller.GetTile(At(4, 0)).GetMeshRenderer().material);
		Assert.False(controller.CheckAllTilesTouched());

		game.Run("swipe -100 100");
		WaitFor(At(2, 3));
		game.Run("swipe -100 -100");
		WaitFor(At(3, 0));
		game.Run("swipe 100 -100", "wait 1.5");
		Assert.True(controller.CheckAllTilesTouched());
		game.Run("wait 3");
		Assert.True(Stats.allTilesPainted);
		Assert.Equal(0, Engine.ExceptionCount);
	}

	[Fact]
	public void TeleportersTakeThePlayerToTheirPartnerAndBack()
	{
		Play(2);  // "Jump Across": A at (0, 3), its partner a at (0, 5)
		game.Run("swipe 100 -100");
		for (int frame = 0; frame < 30; frame++)
		{
			game.Run("wait 0.0167");
			Assert.Equal(eDirection.East, Player.FacingDirection);  // walking east, on every tile
		}
		string screen = game.Run("wait 1", "show");
		Assert.Equal(At(0, 5), Player.LevelPosition);
		Assert.Contains("...T#P..\n", screen.Replace("\r", "").Replace(',', '.'));

		game.Run("swipe 100 -100", "wait 1", "swipe -100 100", "wait 1.5");
		Assert.Equal(At(0, 3), Player.LevelPosition);
		Assert.Equal(0, Engine.ExceptionCount);
	}

	[Fact]
	public void TriggersToggleMovableTilesAndOneMovingOutUnderThePlayerKillsIt()
	{
		Play(3);  // "Flip The Switch": trigger at (1, 5), M at (4, 4) starts in, m at (2, 7) drops after the spawn
		var controller = LevelController.Instance;
		var m = (LevelMovableTile)controller.GetTile(At(2, 7));
		var M = (LevelMovableTile)controller.GetTile(At(4, 4));
		game.Run("wait 1");
		Assert.True(m.IsOut);
		Assert.Equal(Pathfinding.emptyPosition, Pathfinding.Instance.PositionInDirection(At(1, 7), eDirection.South));

		// Across the trigger: m comes in, M goes out; south through m, then west stops before M's gap.
		string screen = game.Run("swipe 100 -100", "wait 2", "show");
		Assert.False(m.IsOut);
		Assert.True(M.IsOut);
		Assert.Contains("M\n#.#####.\n", screen.Replace("\r", ""));
		game.Run("swipe -100 -100", "wait 1.5");
		Assert.Equal(At(4, 7), Player.LevelPosition);
		game.Run("swipe -100 100", "wait 1.5");
		Assert.Equal(At(4, 5), Player.LevelPosition);

		// The trigger again: M comes back and the player walks on west onto it; again: it drops away under the player.
		var trigger = (LevelTrigger)controller.GetTile(At(1, 5));
		trigger.Toggle();
		WaitFor(At(4, 4));
		trigger.Toggle();
		game.Run("wait 0.1");
		Assert.True(Player == null);  // destroyed
		Assert.Equal("InGame_Continue", State);
		Assert.Equal(0, Engine.ExceptionCount);
	}

	[Fact]
	public void TheFuseRunningOutKillsThePlayerAndTheDestroyedHudLeavesTheStaticEvents()
	{
		Play(0);
		string screen = game.Run("swipe 100 100", "wait 20", "show");
		Assert.Contains("fuse: 2", screen);
		game.Run("wait 22");
		Assert.True(Player == null);  // destroyed
		Assert.Equal("InGame_Continue", State);
		Assert.Contains("fuse: 0 s", game.Run("show"));
		Assert.Equal(0, Engine.ExceptionCount);

		// The fuse, the level number and the swipe hint destroyed (as a scene reload does): no static event holds them.
		var gone = new Component[] { Timer, Find<LevelCountDisplay>(), Find<SwipingHand>() };
		foreach (var component in gone)
			UnityEngine.Object.Destroy(component.gameObject);
		game.Run("wait 0.1");
		foreach (var (type, name) in new[] { (typeof(Player), "OnShieldApplied"), (typeof(Player), "OnPlayerDespawn"), (typeof(Player), "OnPlayerSpawned"),
			(typeof(Player), "OnPlayerReceivedInput"), (typeof(LevelController), "OnLevelSpawning"), (typeof(LevelController), "OnLevelSpawned"),
			(typeof(LevelController), "OnLevelDespawning"), (typeof(GameManager), "OnRoundBegin") })
			Assert.DoesNotContain(Listeners.Of(type, name), target => gone.Any(c => ReferenceEquals(c, target)));
	}

	// The scene's component of type T, on an active object or not.
	static T Find<T>() where T : Component
	{
		return Engine.SceneObjects.Select(go => go.GetComponent<T>()).First(c => c != null);
	}
}
