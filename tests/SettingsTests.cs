// Settings: music and sound toggles, pause and quit a level, the back button, rate-me; then MusicManager's,
// RateMe's and BackButtonController's rules.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ShortFusedHost;
using UnityEngine;
using Xunit;

public class SettingsTests : IDisposable
{
	readonly string dir = Path.Combine(Path.GetTempPath(), "shortfused-settings-" + Guid.NewGuid().ToString("N"));

	public void Dispose()
	{
		if (Directory.Exists(dir))
			Directory.Delete(dir, true);
	}

	// A started game on the main menu (tutorials seen), or with the given saved ints on top.
	Game Started(string prefs = "\"TutorialShown\":1,\"FirstPlay\":0")
	{
		Directory.CreateDirectory(dir);
		File.WriteAllText(Path.Combine(dir, "playerprefs.json"), "{\"ints\":{" + prefs + "}}");
		return Restarted();
	}

	Game Restarted()
	{
		var game = new Game(dir);
		game.Start();
		game.Run("wait 5");
		return game;
	}

	static AudioSource Music => GameObject.Find("MusicManager").GetComponent<AudioSource>();

	static IEnumerable<AudioSource> Effects => UnityEngine.Object.FindObjectsOfType<AudioSource>().Where(s => s != Music);

	// Arcade round 1 in play.
	static void PlayLevel(Game game)
	{
		game.Run("click PlayButton", "wait 6", "click StartButton", "wait 1");
		Assert.Equal(MenuManager.State.InGame_Active, MenuManager.Instance.MenuState);
	}

	[Fact]
	public void MuteTogglesSilenceEverySourceAndStayAfterARestart()
	{
		var game = Started();
		Assert.True(Music.isPlaying);
		game.Run("click SettingsButton", "wait 1", "click MusicButton", "click SoundButton", "wait 0.5");
		Assert.False(Music.isPlaying);
		Assert.All(Effects, s => Assert.True(s.mute, s.name));
		game.Run("click DailyRewardButton");
		Assert.Empty(MusicManager.Instance.SFXSource.OneShots);
		game.Run("quit");

		game = Restarted();
		Assert.False(UserDetails.MusicOn || UserDetails.AudioOn);
		Assert.False(Music.isPlaying);
		Assert.All(Effects, s => Assert.True(s.mute, s.name));
		game.Run("click SettingsButton", "wait 1", "click MusicButton", "click SoundButton", "wait 0.5", "click DailyRewardButton");
		Assert.True(Music.isPlaying);
		Assert.All(Effects, s => Assert.False(s.mute, s.name));
		Assert.Equal(new[] { "Positive" }, MusicManager.Instance.SFXSource.OneShots);
		Assert.Equal(0, Engine.ExceptionCount);
	}

	[Fact]
	public void SettingsMenuCreditsAndDataUsage()
	{
		var game = Started();
		game.Run("click SettingsButton", "wait 1", "click CreditsButton");
		Assert.Contains("[CreditsPage1]", game.Run("show"));
		string screen = game.Run("click CreditsNextButton", "show");
		Assert.Contains("[CreditsPage2]", screen);
		Assert.DoesNotContain("[CreditsPage1]", screen);
		Assert.Contains("[DataUsageLabel] Data Usage (Off)", game.Run("click CreditsCloseButton", "click DataUsageButton", "show"));
		Assert.Contains("OpenURL: http://www.rentalia.com/privacy-policy/", game.Run("click PrivacyButton"));
		screen = game.Run("click AllowTrackingButton", "show");
		Assert.Contains("[DataUsageLabel] Data Usage (On)", screen);
		Assert.DoesNotContain("AllowTrackingButton", screen);
		Assert.Contains("[DataUsageLabel] Data Usage (Off)", game.Run("click DataUsageButton", "click DisableTrackingButton", "show"));
		Assert.Contains("OpenURL: http://www.rentalia.com/support/post-a-ticket/", game.Run("click FeedbackButton"));
		Assert.Equal(0, Engine.ExceptionCount);
	}

	[Fact]
	public void PauseStopsTimeAndQuittingFailsTheLevel()
	{
		var game = Started();
		PlayLevel(game);
		string screen = game.Run("click PauseButton", "show");
		Assert.Equal(0f, Time.timeScale);
		Assert.Contains("[PausedText] PAUSED", screen);
		Assert.False(GameObject.Find("DetonatorButton").GetComponent<Collider>().enabled);
		var timer = UnityEngine.Object.FindObjectOfType<LevelTimer>();
		float left = timer.GameTimer;
		game.Run("wait 2");
		Assert.Equal(left, timer.GameTimer);
		// Sent to the background and back while paused: still paused.
		Assert.Contains("[PausedText] PAUSED", game.Run("pause", "resume", "wait 1", "show"));
		Assert.Equal(0f, Time.timeScale);
		game.Run("key Escape");
		Assert.Equal(1f, Time.timeScale);
		Assert.True(GameObject.Find("DetonatorButton").GetComponent<Collider>().enabled);

		screen = game.Run("click PauseButton", "click QuitButton", "show");
		Assert.Contains("Quit this level?", screen);
		Assert.DoesNotContain("ResumeButton", screen);
		Assert.Contains("[PausedText]", game.Run("click QuitNoButton", "show"));
		game.Run("click QuitButton", "click QuitYesButton", "wait 3");
		Assert.Equal(MenuManager.State.LevelComplete, MenuManager.Instance.MenuState);
		Assert.Equal(1f, Time.timeScale);
		Assert.Equal(0, Engine.ExceptionCount);
	}

	[Fact]
	public void BackButtonClosesTheTopmostThenAsksToQuit()
	{
		var game = new Game(dir);
		game.Start();
		game.Run("wait 5", "key Escape", "wait 1");
		Assert.NotEqual(MenuManager.State.Tutorial, MenuManager.Instance.MenuState);
		game.Run("quit");

		game = Started();
		Assert.True(MenuManager.Instance.PopUpActivated);  // the calendar reward shows on the main menu
		game.Run("key Escape");
		Assert.False(MenuManager.Instance.PopUpActivated);
		game.Run("click DailyRewardButton", "click SettingsButton", "wait 1", "click CreditsButton");
		game.Run("key Escape");
		Assert.False(MenuManager.Instance.PopUpActivated);
		Assert.NotNull(GameObject.Find("DailyReward"));
		game.Run("key Escape");
		Assert.Null(GameObject.Find("DailyReward"));
		Assert.Contains("CloseShopButton", game.Run("click ShopButton", "show"));
		Assert.DoesNotContain("CloseShopButton", game.Run("key Escape", "show"));
		Assert.Contains("[ConfirmQuitPopupText] Quit Short Fused?", game.Run("key Escape", "show"));
		Assert.DoesNotContain("QuitGameButton", game.Run("key Escape", "show"));
		game.Run("click MusicButton", "key Escape", "click QuitGameButton");
		Assert.True(game.Exited);
		Assert.Contains("\"Music\": 0", File.ReadAllText(Path.Combine(dir, "playerprefs.json")));
		Assert.Equal(0, Engine.ExceptionCount);
	}

	[Fact]
	public void RateMeAfterLevelFiveWaitsAfterMaybeAndNeverAsksAfterYes()
	{
		var game = Started("\"TutorialShown\":1,\"FirstPlay\":0,\"HighestLevel\":5");
		PlayLevel(game);
		game.Run("click PauseButton", "click QuitButton", "click QuitYesButton", "wait 2.2");
		Assert.Contains("[RateMePopupText]", game.Run("show"));
		var rateMe = UnityEngine.Object.FindObjectOfType<RateMe>();
		game.Run("click RateMaybeButton", "wait 2");
		Assert.DoesNotContain("[RateMePopupText]", game.Run("show"));
		Assert.InRange((rateMe.PopUpTime - DateTime.UtcNow).TotalHours, 47.9, 48);

		rateMe.PopUpTime = DateTime.UtcNow.AddSeconds(-1);  // 48 h later
		game.Run("wait 3", "click RateNoButton");  // the popup opens a second after it is due
		Assert.Contains("[FeedbackPopupText]", game.Run("show"));
		Assert.Contains("OpenURL: http://www.rentalia.com/support/post-a-ticket/", game.Run("click FeedbackYesButton"));
		Assert.Contains("OpenURL: https://play.google.com/store/apps/details?id=com.rentalia.shortfused", game.Run("wait 3", "click RateYesButton"));
		Assert.DoesNotContain("[RateMePopupText]", game.Run("wait 3", "show"));
		Assert.Equal(0, Engine.ExceptionCount);
		game.Run("quit");
		Restarted();
		Assert.True(UnityEngine.Object.FindObjectOfType<RateMe>().Disabled);
	}

	[Fact]
	public void MusicManagerRules()
	{
		Started();
		var music = MusicManager.Instance;
		var late = new GameObject("LateSource").AddComponent<AudioSource>();
		UserDetails.AudioOn = false;
		music.GetSFXSources();
		Assert.All(Effects, s => Assert.True(s.mute, s.name));
		late.gameObject.SetActive(false);
		UserDetails.AudioOn = true;
		music.UpdateAudioSettings();
		Assert.False(late.mute);  // sources seen once keep following the settings
		UserDetails.AudioOn = false;
		music.PlayVictory();
		music.PlayUISound(MusicManager.eUISound.Negative);
		music.PlayPowerUp(music.DetonateClip);
		Assert.Empty(music.SFXSource.OneShots);
		Assert.False(music.PowerUpSource.isPlaying);

		UserDetails.AudioOn = true;
		music.PlayPowerUp(music.DetonateClip);
		Assert.True(music.PowerUpSource.isPlaying);
		music.PauseAllAudio();
		Assert.False(Music.isPlaying || music.PowerUpSource.isPlaying);
		music.PlayScream();
		music.UnpauseAllAudio();
		Assert.True(Music.isPlaying && music.PowerUpSource.isPlaying);
		music.StopPowerUp();
		Assert.False(music.PowerUpSource.isPlaying);

		music.PlayHighscoresJingle();
		music.PlayHighscoresJingle();
		music.PlayUISound(MusicManager.eUISound.Negative);
		Assert.Equal(new[] { "HighscoresJingle", "Negative" }, music.SFXSource.OneShots);
		music.AlreadyReachedHighScore = false;
		music.PlayHighscoresJingle();
		Assert.Equal(2, music.SFXSource.OneShots.Count(n => n == "HighscoresJingle"));
	}

	class Handler : IBackButtonHandler
	{
		public bool Handles;
		public List<string> Log;
		public string Name;

		public bool OnBackButton()
		{
			Log.Add(Name);
			return Handles;
		}
	}

	[Fact]
	public void BackButtonControllerAsksHandlersFromTheTopUntilOneHandles()
	{
		var game = Started();
		game.Run("key Escape");  // the calendar popup
		var log = new List<string>();
		var bottom = new Handler { Name = "bottom", Handles = true, Log = log };
		var middle = new Handler { Name = "middle", Handles = true, Log = log };
		var top = new Handler { Name = "top", Handles = false, Log = log };
		foreach (var handler in new[] { bottom, middle, top, middle })
			BackButtonController.AddHandler(handler);
		game.Run("key Escape");
		Assert.Equal(new[] { "top", "middle" }, log);
		BackButtonController.RemoveHandler(middle);
		game.Run("key Escape");
		Assert.Equal(new[] { "top", "middle", "top", "bottom" }, log);
		Assert.False(MenuManager.Instance.PopUpActivated);  // the main menu's handler sits below them
	}
}
