// The host's scene: music and sound (MusicManager's sources and clips), the settings menu (toggles, credits,
// data usage, links), the consent, rate-me and confirm-quit popups, the pause menu's quit, back-button handlers.
using System.Linq;
using UnityEngine;

namespace ShortFusedHost
{
	public partial class SceneBuilder
	{
		partial void BuildSettings()
		{
			var menu = Get<MenuManager>();
			var ui = Find("MainMenu").transform.parent;  // "UI" (tutorial prefabs have objects of that name too)
			BuildSound();
			BuildSettingsMenu(menu, ui);
			BuildPauseMenu(menu);
			BuildRateMe(ui);

			// The confirm-quit popup the back button opens on the main menu; Quit ends the game.
			var quit = Popup<ConfirmQuitPopup>("ConfirmQuitPopup", ui, "Quit Short Fused?");
			var display = quit.transform.GetChild(0);
			Button("QuitGameButton", display, () => quit.QuitApplication());
			CloseButton("CancelQuitButton", display, () => quit.ClosePanelPressed());
			Set(menu, "ConfirmQuitPopup", quit);
		}

		// The back button presses the close button of each popup (run once every area has made its popups).
		void BuildBackButtons()
		{
			foreach (var popup in SceneInstances(typeof(PopUpPanel)).Cast<PopUpPanel>())
			{
				var panel = FindField(popup.GetType(), "DisplayPanel").GetValue(popup) as GameObject;
				foreach (var item in panel != null ? panel.GetComponentsInChildren<tk2dUIItem>(true) : new tk2dUIItem[0])
					if (item.name.Contains("Close") && item.GetComponent<BackButtonHandler>() == null)
						Add<BackButtonHandler>(item.gameObject);
			}
		}

		static AudioClip Clip(string name, float length = 1f)
		{
			return new AudioClip(name) { length = length };
		}

		// MusicManager: the music loops on its own AudioSource; effects and the power-up sound on two child sources.
		void BuildSound()
		{
			var music = Get<MusicManager>();
			var musicSource = music.GetComponent<AudioSource>();
			musicSource.clip = Clip("Music", 120f);
			musicSource.loop = true;
			var sfx = Add<AudioSource>(Obj("SFXSource", music.transform));
			sfx.playOnAwake = false;
			var powerUp = Add<AudioSource>(Obj("PowerUpSource", music.transform));
			powerUp.playOnAwake = false;
			powerUp.loop = true;
			Set(music, "MusicSource", musicSource);
			Set(music, "SFXSource", sfx);
			Set(music, "PowerUpSource", powerUp);
			foreach (var clip in new[] { "Positive", "Negative", "Detonate", "Victory", "Failure", "HighscoresJingle",
				"MatchLit", "Scream", "Yay", "EnemyExplosion", "Teleport" })
				Set(music, clip + "Clip", Clip(clip, clip == "Victory" || clip == "Failure" || clip == "HighscoresJingle" ? 2f : 0.5f));
		}

		// The cog on the main menu slides out five items: music, sound, credits, data usage, feedback.
		void BuildSettingsMenu(MenuManager menu, Transform ui)
		{
			var main = Find("MainMenu").transform;
			var settings = Find("SettingsMenu").GetComponent<OffScreenMenu>();
			settings.transform.SetParent(main, false);
			var cog = Button("SettingsButton", main, () => settings.ToggleMenu());
			Set(settings, "SpinningCog", Sprite("SettingsCog", cog.transform, "Settings_Cog").gameObject);

			var credits = CreditsPopup(ui);
			var consent = ConsentPopup(ui);
			var items = new[]
			{
				MuteToggle("MusicButton", settings.transform, menu, true).transform,
				MuteToggle("SoundButton", settings.transform, menu, false).transform,
				SettingsItem("CreditsButton", settings.transform, () => credits.OpenPanelPressed()),
				SettingsItem("DataUsageButton", settings.transform, () => consent.OpenPanelPressed()),
				SettingsItem("FeedbackButton", settings.transform, () => MenuManager.Instance.FeedbackButton()),
			};
			var label = Add<DataUsageLabel>(items[3].gameObject);
			Set(label, "_label", Text("DataUsageLabel", items[3]));
			for (int i = 0; i < items.Length; i++)
				items[i].localPosition = new Vector3(0f, -1.5f * (i + 1), 0f);
			Set(settings, "menuElements", items.ToList());
		}

		Transform SettingsItem(string name, Transform parent, System.Action onClick)
		{
			var item = Button(name, parent, onClick);
			Add<tk2dSprite>(item.gameObject).SetSprite(name);
			return item.transform;
		}

		// A music or sound toggle: its sprite shows on or off; inside a pause menu it shows only while paused.
		ToggleMuteButton MuteToggle(string name, Transform parent, MenuManager menu, bool music, bool hideUnlessPaused = false)
		{
			var item = Button(name, parent, null);
			var toggle = Add<ToggleMuteButton>(item.gameObject);
			item.OnClick += () => toggle.ToggleMute();
			toggle.isMusicControl = music;
			toggle.unMutedSprite = music ? "Music_On" : "Sound_On";
			toggle.mutedSprite = music ? "Music_Off" : "Sound_Off";
			toggle.buttonSprite = Add<tk2dSprite>(item.gameObject);
			toggle.Manager = menu;
			toggle.HideRenderers = hideUnlessPaused;
			toggle.Renderers = new Renderer[] { Add<MeshRenderer>(item.gameObject) };
			toggle.Colliders = new[] { item.GetComponent<Collider>() };
			return toggle;
		}

		// A popup (PopUpPanel or a subclass) with a text on its display, like Popup in Menus.cs.
		T Popup<T>(string name, Transform parent, string message) where T : PopUpPanel
		{
			var popup = Add<T>(Obj(name, parent));
			var display = Obj(name + "Display", popup.transform);
			Set(popup, "DisplayPanel", display);
			Text(name + "Text", display.transform, message);
			return popup;
		}

		// A popup's close button: the back button presses it while it shows.
		tk2dUIItem CloseButton(string name, Transform parent, System.Action onClick)
		{
			var item = Button(name, parent, onClick);
			Add<BackButtonHandler>(item.gameObject);
			return item;
		}

		PopUpPanel CreditsPopup(Transform ui)
		{
			var popup = Popup<PopUpPanel>("CreditsPopup", ui, "Credits");
			var display = popup.transform.GetChild(0);
			var credits = Add<CreditsDisplay>(display.gameObject);
			credits.display1 = Text("CreditsPage1", display, "Short Fused! / Credits").gameObject;
			credits.display2 = Text("CreditsPage2", display, "Thanks for playing!").gameObject;
			Button("CreditsNextButton", display, () => credits.ToggleDisplay());
			Button("TutorialsButton", display, () => { popup.ClosePanelPressed(); MenuManager.Instance.DisplayTutorial(); });
			CloseButton("CreditsCloseButton", display, () => popup.ClosePanelPressed());
			return popup;
		}

		// Data usage: allow or disable tracking (TrackingConsentPopup), with the privacy policy and terms links.
		PopUpPanel ConsentPopup(Transform ui)
		{
			var popup = Popup<PopUpPanel>("TrackingConsentPopup", ui, "Allow Short Fused to use your data to improve the game and its ads?");
			var display = popup.transform.GetChild(0);
			var consent = Add<TrackingConsentPopup>(popup.gameObject);
			Set(consent, "_popup", popup);
			Button("AllowTrackingButton", display, () => consent.AllowTracking());
			Button("DisableTrackingButton", display, () => consent.DisableTracking());
			Button("PrivacyButton", display, () => MenuManager.Instance.PrivacyPolicyButton());
			Button("TermsButton", display, () => MenuManager.Instance.TermsofServiceButton());
			CloseButton("ConsentCloseButton", display, () => popup.ClosePanelPressed());
			return popup;
		}

		// The pause menu (MenuManager's PauseDisplay): resume, music and sound, quit the level with yes and no;
		// the in-level buttons other than pause grey out and stop taking taps while paused.
		void BuildPauseMenu(MenuManager menu)
		{
			var pauseDisplay = Find("PauseDisplay").transform;
			var pauseMenu = Obj("PauseMenu", pauseDisplay).transform;
			foreach (var child in Enumerable.Range(0, pauseDisplay.childCount).Select(pauseDisplay.GetChild).Where(c => c != pauseMenu).ToList())
				child.SetParent(pauseMenu, false);  // resume and what other areas put there hide while "quit?" asks
			Text("PausedText", pauseMenu, "PAUSED");
			Add<BackButtonHandler>(Find("ResumeButton"));
			MuteToggle("PauseMusicButton", pauseMenu, menu, true, true);
			MuteToggle("PauseSoundButton", pauseMenu, menu, false, true);

			var areYouSure = Obj("AreYouSureMenu", pauseDisplay);
			Text("AreYouSureText", areYouSure.transform, "Quit this level?");
			areYouSure.SetActive(false);
			var quit = Add<QuitButton>(pauseDisplay.gameObject);
			Set(quit, "menuManager", menu);
			Set(quit, "gameManager", Get<GameManager>());
			Set(quit, "PauseMenu", pauseMenu.gameObject);
			Set(quit, "AreYouSureMenu", areYouSure);
			Button("QuitButton", pauseMenu, () => quit.QuitButtonPressed());
			Button("QuitYesButton", areYouSure.transform, () => quit.YesPressed());
			CloseButton("QuitNoButton", areYouSure.transform, () => quit.NoPressed());

			var inGame = Find("InGame").transform;
			foreach (var item in inGame.GetComponentsInChildren<tk2dUIItem>(true))
			{
				if (item.gameObject.name == "PauseButton" || item.GetComponent<DisableButton>() != null)
					continue;
				var disable = Add<DisableButton>(item.gameObject);
				disable.ButtonCollider = item.GetComponent<Collider>();
				disable.ButtonSprite = item.GetComponent<tk2dSprite>();
				disable.ButtonSlicedSprite = item.GetComponent<tk2dSlicedSprite>();
				disable.EnabledColour = disable.ButtonSprite != null ? disable.ButtonSprite.color : Color.white;
				disable.DisabledColour = Color.grey;
			}
		}

		// RateMe's popups: "rate us?" (Yes, Maybe, No) and, after No, "tell us what to improve?" (Feedback, No thanks).
		void BuildRateMe(Transform ui)
		{
			var rateMe = Get<RateMe>();
			var rate = Popup<PopUpPanel>("RateMePopup", ui, "Enjoying Short Fused? Rate it!");
			var display = rate.transform.GetChild(0);
			Button("RateYesButton", display, rateMe, "Yes");
			Add<BackButtonHandler>(Button("RateMaybeButton", display, rateMe, "Maybe").gameObject);
			Button("RateNoButton", display, rateMe, "No");

			var feedback = Popup<PopUpPanel>("FeedbackPopup", ui, "Tell us how to make it better?");
			display = feedback.transform.GetChild(0);
			Button("FeedbackYesButton", display, rateMe, "OpenFeedback");
			Add<BackButtonHandler>(Button("FeedbackNoButton", display, rateMe, "Close").gameObject);
			rateMe.RateMePopUp = rate;
			rateMe.FeedbackPopup = feedback;
		}
	}
}
