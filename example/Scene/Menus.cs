// The host's scene: MenuManager and the screens it switches, the main menu, the tutorial popup and its Resources.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.U2D;

namespace ShortFusedHost
{
	public partial class SceneBuilder
	{
		partial void BuildMenus()
		{
			var game = Get<GameManager>();
			var ui = Obj("UI").transform;
			BuildCameras(ui);

			var menuObject = Obj("MenuManager");
			var menu = Add<MenuManager>(menuObject);
			Set(menu, "PrimaryAudioSource", Add<AudioSource>(Obj("PrimaryAudio", menuObject.transform)));
			Set(menu, "SecondaryAudioSource", Add<AudioSource>(Obj("SecondaryAudio", menuObject.transform)));
			Set(menu, "TertiaryAudioSource", Add<AudioSource>(Obj("TertiaryAudio", menuObject.transform)));
			Set(menu, "CoinsPurchasedAudio", Add<AudioSource>(Obj("CoinsPurchasedAudio", menuObject.transform)));
			Set(menu, "detonatorPowerupCost", 500);
			Set(menu, "numberOfDetonatorsToBuy", 3);

			var splash = Obj("SplashScreen", ui);
			Set(menu, "SplashScreen", Add<SplashScreen>(splash));

			// Main menu and the parts every menu shares (coins, stars).
			var mainMenu = Obj("MainMenu", ui);
			Set(menu, "MainMenu", mainMenu);
			var generic = Obj("MenuGeneric", ui);
			Set(menu, "MenuGeneric", generic);
			BuildMainMenu(menu, mainMenu.transform);

			// Screens other areas flesh out: the plain object/component here.
			Set(menu, "CharacterSelection", Obj("CharacterSelection", ui));
			var inGame = Obj("InGame", ui);
			Set(menu, "InGame", inGame);
			var inGamePassive = Obj("InGamePassive", ui);
			Set(menu, "InGamePassive", inGamePassive);
			// ContinueOverlay and DeathOverlay show by being enabled: the scene holds them disabled.
			var continueOverlay = Add<ContinueOverlay>(Obj("ContinueOverlay", inGamePassive.transform));
			continueOverlay.enabled = false;
			Set(continueOverlay, "CountDownDisplay", Text("CountDownDisplay", continueOverlay.transform));
			continueOverlay.CountDownDisplay.gameObject.SetActive(false);
			Set(continueOverlay, "gameManager", game);
			Set(continueOverlay, "ContinueCosts", new[] { 100, 200, 400 });
			Set(continueOverlay, "ArcadeContinueCosts", new[] { 100, 200, 400 });
			Set(menu, "InGameContinue", continueOverlay);
			var deathOverlay = Add<DeathOverlay>(Obj("DeathOverlay", ui));
			deathOverlay.enabled = false;
			Set(menu, "InGameDeath", deathOverlay);
			Set(menu, "LevelStartPanel", Add<LevelStart>(Obj("LevelStartPanel", inGame.transform)));
			Set(menu, "Dailyreward", Add<DailyReward>(Obj("DailyReward", mainMenu.transform)));
			Set(menu, "Overworld", Obj("Overworld", ui));
			var levelComplete = Add<LevelComplete>(Obj("LevelComplete", ui));
			Set(menu, "levelComplete", levelComplete);
			Set(game, "levelComplete", levelComplete);
			var timerTextDisplay = Obj("TimerTextDisplay", inGame.transform);
			Set(menu, "TimerTextDisplay", timerTextDisplay);
			Set(menu, "calendarReward", Add<CalendarReward>(Obj("CalendarReward", ui)));
			Set(menu, "gatchaScreen", Obj("GatchaScreen", ui));
			Set(menu, "PurchasablesPopup", Popup("PurchasablesPopup", ui));
			Set(menu, "SettingsMenu", Add<OffScreenMenu>(Obj("SettingsMenu", ui)));
			Set(menu, "AchievementDisplay", Add<AchievementPopUp>(Obj("AchievementDisplay", inGamePassive.transform)));
			var coinMultiplier = Obj("CoinMultiplier", inGame.transform);
			Text("CoinMultiplierText", coinMultiplier.transform);
			Set(menu, "CoinMultiplier", coinMultiplier);
			Set(menu, "StarObject", Obj("StarObject", inGame.transform));

			// In game: the tap that starts a round (GameManager.Begin acts in PreGame_Display only), pause,
			// the fuse timer, texts the GameManager writes.
			Button("StartButton", inGame.transform, () => GameManager.Instance.Begin());
			var pauseButton = Button("PauseButton", inGame.transform, () => MenuManager.Instance.TogglePause());
			Set(menu, "PauseButton", pauseButton.gameObject);
			var pauseDisplay = Obj("PauseDisplay", ui);
			Button("ResumeButton", pauseDisplay.transform, () => MenuManager.Instance.TogglePause());
			Set(menu, "PauseDisplay", pauseDisplay);
			var timer = Add<LevelTimer>(Obj("GameTimer", inGamePassive.transform));
			Set(timer, "AudioSrc", Add<AudioSource>(timer.gameObject));
			var fuse = Obj("Fuse", timer.transform).transform;
			Set(timer, "FuseSections", Enumerable.Range(0, 48).Select(i => Sprite("FuseSection" + i, fuse, "Fuse")).ToList());
			Set(timer, "Flame", Sprite("Flame", fuse, "Flame"));
			var timerText = Text("TimerDisplayText", timerTextDisplay.transform);
			Set(timer, "TimerDisplayText", timerText);
			Set(timer, "TimerDisplayTextTransform", timerText.transform);
			Set(menu, "GameTimer", timer);
			Set(game, "levelTimer", timer);
			Set(game, "getreadyText", Text("GetReadyText", inGamePassive.transform));
			Set(game, "completeText", Text("CompleteText", inGamePassive.transform));
			Set(game, "LevelText", Text("LevelText", inGamePassive.transform));

			BuildTutorials(menu, game, ui);
			BuildBackdrop(menu, game);
		}

		// A popup: PopUpPanel on the object, its DisplayPanel a child "<name>Display" (hidden in Awake).
		public PopUpPanel Popup(string name, Transform parent)
		{
			var popup = Add<PopUpPanel>(Obj(name, parent));
			Set(popup, "DisplayPanel", Obj(name + "Display", popup.transform));
			return popup;
		}

		// A character sprite: SpriteRenderer and AtlasAnimator on one object.
		public AtlasAnimator AtlasSprite(string name, Transform parent)
		{
			var go = Obj(name, parent);
			var renderer = Add<SpriteRenderer>(go);
			var animator = Add<AtlasAnimator>(go);
			Set(animator, "_spriteRenderer", renderer);
			return animator;
		}

		void BuildCameras(Transform ui)
		{
			// The world camera: aspect fit, isometric view, zoom for arcade and in levels.
			var camera = Obj("MainCamera");
			var view = Add<CameraView>(camera);
			Set(view, "lookAt", Vector3.zero);
			Set(view, "distance", 50f);
			Set(view, "angle", new Vector3(30f, 45f, 0f));
			Add<Camera>(camera).orthographicSize = 9.7f;
			Add<CameraAspectScaler>(camera);
			Set(Add<CameraArcadeScaler>(camera), "_arcadeOffset", 1.5f);
			Set(Add<LevelCameraTransition>(camera), "_backgroundCamera", camera.GetComponent<Camera>());
			Add<CameraScaler>(ui.gameObject);
			Set(Get<CameraScaler>(), "min", 1f);
			Set(Get<CameraScaler>(), "max", 0.8f);
			Set(Get<CameraScaler>(), "distance", 0.25f);
			var uiCamera = Obj("UICamera");
			Add<Camera>(uiCamera);
			Add<tk2dCamera>(uiCamera);
			Add<CameraSafeAreaAdjustment>(uiCamera);
		}

		void BuildMainMenu(MenuManager menu, Transform main)
		{
			var play = Button("PlayButton", main, () => MenuManager.Instance.PlayButtonPressed());
			Add<ColourCycle>(play.gameObject);
			Set(menu, "PlayButton", play.gameObject);
			Set(menu, "PlayParticles", Obj("PlayParticles", main));
			Button("QuestButton", main, () => MenuManager.Instance.PlayGame());
			Button("CharactersButton", main, () => MenuManager.Instance.CharacterSelectButtonPressedInMenu());
			Button("AchievementsButton", main, () => MenuManager.Instance.AchievementsPressed());
			Button("LeaderboardsButton", main, () => MenuManager.Instance.HighscoresPressed());
			var facebook = Button("FacebookButton", main, () => MenuManager.Instance.BeginFacebookConnection());
			Set(menu, "FacebookButton", facebook.gameObject);
			Set(menu, "FacebookEarnCoinsText", Text("FacebookEarnCoinsText", facebook.transform, "+500").gameObject);
			Set(menu, "FacebookLoggedInText", Text("FacebookLoggedInText", facebook.transform, "Logged in").gameObject);
			Set(menu, "FacebookLoggedoutText", Text("FacebookLoggedoutText", facebook.transform, "Connect").gameObject);

			// The bomb on the main menu, the lighter hand that lights its fuse.
			var character = Obj("MenuCharacter", main);
			Add<AudioSource>(character);
			var menuCharacter = Add<MenuCharacter>(character);
			Set(menuCharacter, "_animator", AtlasSprite("Sprite", character.transform));
			Set(menu, "menuCharacter", menuCharacter);
			Set(menu, "FuseFlame", Obj("FuseFlame", character.transform));
			var hand = Obj("LighterHand", main);
			hand.transform.position = new Vector3(-30f, 0f, 0f);
			Set(menu, "LighterHand", hand.transform);

			var scream = Add<ScreamAnimation>(character);
			scream.Characters.Add(character);
			var zObject = Prefab("Z");
			Add<tk2dTextMesh>(zObject).text = "Z";
			Add<ZFloating>(zObject);
			Add<ZZZSpawner>(Obj("ZZZSpawner", character.transform)).ZObject = zObject;
			var leaderboardsIcon = Add<SpriteForPlatform>(Sprite("LeaderboardsIcon", Find("LeaderboardsButton").transform, "Leaderboards_Generic").gameObject);
			Set(leaderboardsIcon, "android", "Leaderboards_GooglePlay");
			Set(leaderboardsIcon, "iOS", "Leaderboards_GameCenter");
			Set(leaderboardsIcon, "generic", "Leaderboards_Generic");
			var playFlash = Obj("PlayButtonFlash", play.transform);
			Set(Add<tk2dAnimatorPlayer>(playFlash), "animator", Add<tk2dSpriteAnimator>(playFlash));
			Add<CrossPromoListener>(Obj("CrossPromo", main));

			var indicator = Add<CharacterSelectIndicator>(Obj("CharacterSelectIndicator", main));
			Set(indicator, "SelectionIndicator", Obj("SelectionIndicator", indicator.transform));
			Set(indicator, "StarCharacterIndicator", Obj("StarCharacterIndicator", indicator.transform));
		}

		// The world behind the menus: themed backgrounds, clouds (LevelController spawns the level backdrop).
		void BuildBackdrop(MenuManager menu, GameManager game)
		{
			var world = Obj("World");
			var backgrounds = Obj("Backgrounds", world.transform);
			var background = Add<BackgroundController>(backgrounds);
			Set(background, "_worldCamera", Find("MainCamera").GetComponent<Camera>());
			Set(background, "_backgroundGradient", Add<MeshRenderer>(Obj("BackgroundGradient", world.transform)));
			Set(background, "_spacing", new Vector3(0f, 0f, -60f));
			// Until the Level area gives LevelController the shipped themes: one plain theme, so the backdrop runs.
			var levelController = Get<LevelController>();
			if (levelController.Themes == null)
			{
				var plain = Asset<ThemeCollection>("PlainThemes");
				var theme = PlainTheme("Plain");
				Set(theme, "backgroundPrefab", Prefab("PlainBackground"));
				Set(plain, "themes", new[] { theme });
				Set(levelController, "themes", plain);
			}
			var comingSoon = Asset<ThemeCollection>("ComingSoonThemes");
			Set(comingSoon, "themes", new Theme[0]);
			Set(background, "_comingSoonThemes", comingSoon);

			var clouds = Obj("Clouds", world.transform);
			for (int i = 0; i < 4; i++)
				Sprite("Cloud" + i, clouds.transform, "cloud1");
			Set(game, "cloudController", Add<CloudSpriteController>(clouds));
			Add<CloudThemeCycler>(clouds);
			Set(Get<CloudThemeCycler>(), "_colors", new[] { Color.white, Color.yellow, Color.cyan, Color.magenta });

			var cloudFx = Obj("CloudEffects", world.transform);
			var cloudController = Add<CloudController>(cloudFx);
			Set(cloudController, "CloudScale", new PulseScale[] { Add<PulseScale>(Obj("CloudPulse", cloudFx.transform)) });
			Set(cloudController, "CloudColour", Add<MaterialColourCycle>(cloudFx));
			Set(menu, "cloudController", cloudController);
		}

		public T Asset<T>(string name) where T : UnityEngine.Object
		{
			var asset = (T)Activator.CreateInstance(typeof(T), true);
			asset.name = name;
			return asset;
		}

		// The tutorial popup (TutorialController on its display, so it is inactive while closed) and the game-start popup.
		void BuildTutorials(MenuManager menu, GameManager game, Transform ui)
		{
			var popup = Popup("TutorialPopup", ui);
			var display = popup.transform.GetChild(0).gameObject;
			display.SetActive(false);
			var controller = Add<TutorialController>(display);
			Set(controller, "TutorialPopup", popup);
			var start = Popup("GameStartPopup", ui);
			Text("GameStartText", start.transform.GetChild(0), "Tap to start");
			var tapHint = Add<FadePulse>(Sprite("TapHint", start.transform.GetChild(0), "Tap_Icon").gameObject);
			Set(tapHint, "_pulseTime", 0.75f);
			Set(tapHint, "_minAlpha", 0.3f);
			Set(tapHint, "_maxAlpha", 1f);
			Set(controller, "GameStartPopUp", start);
			Set(game, "GameStartPopUp", start);
			Set(menu, "TutorialController", controller);
			Set(game, "TutorialController", controller);

			// Resources "Tutorials/TutorialPanel": the panel each tutorial shows, its button steps on.
			var panelObject = Prefab("TutorialPanel");
			var panel = Add<TutorialPanel>(panelObject);
			Set(panel, "message", Text("Message", panelObject.transform));
			Set(panel, "renderPlane", Add<MeshRenderer>(Obj("RenderPlane", panelObject.transform)));
			Set(panel, "buttonIcon", Sprite("ButtonIcon", panelObject.transform, "NextMap_Icon"));
			Button("TutorialButton", panelObject.transform, panel, "Click");
			Resource("Tutorials/TutorialPanel", panelObject);

			foreach (var path in TutorialController.AllTutorials)
				Resource(path, TutorialPrefab(path.Substring("Tutorials/".Length)));
		}

		static readonly Dictionary<string, string> TutorialMessages = new Dictionary<string, string>
		{
			{ "TutorialMove", "Swipe to move your bomb" },
			{ "TutorialTurn", "Swipe again to turn" },
			{ "TutorialReverse", "Swipe back to reverse" },
			{ "TutorialBits", "Collect all the bits before your fuse burns out" },
			{ "TutorialTeleporter", "Teleporters take you across the level" },
			{ "TutorialTrigger", "Triggers raise and lower tiles" },
			{ "TutorialPowerupShield", "Shields protect you from one enemy" },
			{ "TutorialPowerupScore", "Score powerups double your points" },
			{ "TutorialPowerupTimer", "Timer powerups stop the fuse" },
			{ "TutorialPowerupRage", "Rage lets you blow up enemies" },
			{ "TutorialPowerupSpeed", "Speed makes you faster" },
			{ "TutorialPowerupDetonate", "Detonators blow up every enemy" },
			{ "TutorialPainting", "Touch every tile to paint the level" },
			{ "TutorialWanderer", "Wanderers roam the level" },
			{ "TutorialSeeker", "Seekers chase you" },
			{ "TutorialCoinThief", "Coin thieves steal your coins" },
			{ "TutorialFlyingEnemy", "Flying enemies swoop across" },
		};

		// A tutorial prefab: the ITutorial on the root, its UI and render camera, a character sprite, and what each kind animates.
		GameObject TutorialPrefab(string name)
		{
			var type = name == "TutorialPainting" ? typeof(TutorialPaintMechanic) : typeof(TutorialController).Assembly.GetType(name);
			var root = Prefab(name);
			var tutorial = (ITutorial)root.AddComponent(type);
			Set(tutorial, "message", TutorialMessages[name]);
			Set(tutorial, "ui", Obj("UI", root.transform).transform);
			Set(tutorial, "camera", Add<Camera>(Obj("Camera", root.transform)));
			foreach (var field in new[] { "character", "player" })
				if (FindField(type, field) != null)
				{
					var character = Obj(field, root.transform);
					AtlasSprite("Sprite", character.transform);
					Set(tutorial, field, character.transform);
				}
			var t = root.transform;
			switch (tutorial)
			{
				case TutorialBits _:
					Set(tutorial, "bits", Enumerable.Range(0, 8).Select(i => Obj("Bit" + i, t)).ToArray());
					Set(tutorial, "uiBits", Enumerable.Range(0, 8).Select(i => Sprite("UIBit" + i, t, "Bit" + (i % 4 + 1) + "_Grey")).ToArray());
					break;
				case TutorialTrigger _:
					Set(tutorial, "trigger", Tile<LevelTrigger>("Trigger", t));
					Set(tutorial, "movableTiles", Enumerable.Range(0, 2).Select(i => Tile<LevelMovableTile>("MovableTile" + i, t)).ToArray());
					break;
				case TutorialTeleporter _:
					var teleporter1 = Tile<LevelTeleporter>("Teleporter1", t);
					var teleporter2 = Tile<LevelTeleporter>("Teleporter2", t);
					Set(teleporter1, "_connected", teleporter2);
					Set(teleporter2, "_connected", teleporter1);
					Set(tutorial, "teleporter1", teleporter1);
					Set(tutorial, "teleporter2", teleporter2);
					break;
				case TutorialPowerupTimer _:
					var widget = Add<TutorialTimerWidget>(Obj("TimerWidget", t));
					var element = Obj("FuseElement", widget.transform);
					Add<tk2dSprite>(element).SetSprite("Fuse");
					element.SetActive(false);
					Set(widget, "fuseCount", 12);
					Set(widget, "fuseElement", element);
					Set(widget, "character", Obj("FuseStart", widget.transform).transform);
					Set(widget, "fire", Sprite("Fire", widget.transform, "Flame").transform);
					Set(tutorial, "timerWidget", widget);
					break;
				case TutorialCoinThief _:
					Set(tutorial, "coins", Enumerable.Range(0, 3).Select(i => Obj("Coin" + i, t)).ToArray());
					break;
				case TutorialWanderer _:
					Set(tutorial, "playerRoute", Route("PlayerStop", t, 2));
					Set(tutorial, "wandererRoute", Route("WandererStop", t, 2));
					break;
				case TutorialSeeker _:
					Set(tutorial, "playerRoute", Route("PlayerStop", t, 2));
					Set(tutorial, "seekerRoute", Route("SeekerStop", t, 2));
					Set(tutorial, "seekerSprite", Sprite("SeekerSprite", t, "Seeker"));
					Set(tutorial, "seekerEyesSprite", Sprite("SeekerEyes", t, "SeekerEyes"));
					break;
				case TutorialPaintMechanic _:
					Set(tutorial, "tiles", Enumerable.Range(0, 4).Select(i => Add<MeshRenderer>(Obj("Tile" + i, t))).ToArray());
					Set(tutorial, "greyscaleTheme", PlainTheme("Grey"));
					var themes = Asset<ThemeCollection>("TutorialThemes");
					Set(themes, "themes", new[] { PlainTheme("Paint") });
					Set(tutorial, "themes", themes);
					break;
			}
			return root;
		}

		T Tile<T>(string name, Transform parent) where T : Component
		{
			var go = Obj(name, parent);
			Add<MeshRenderer>(go);
			return Add<T>(go);
		}

		TutorialWanderer.RouteItem[] Route(string name, Transform parent, int count)
		{
			return Enumerable.Range(0, count).Select(i => new TutorialWanderer.RouteItem
			{
				transform = Obj(name + i, parent).transform,
				faceForward = i % 2 == 0,
			}).ToArray();
		}

		Theme PlainTheme(string name)
		{
			var theme = new Theme();
			Set(theme, "colours", new[] { Asset<Material>(name) });
			return theme;
		}
	}
}
