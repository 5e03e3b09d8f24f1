/*
 * Drives the game's screen flow as a scene singleton. Every screen change goes through the
 * MenuState setter, which records the previous screen for back navigation, calls ChangeMenuDisplay
 * to hide every panel and enable only the set for the new state, and then raises
 * OnMenuStateChanged. Most button handlers return early while playpressed is set, which covers the
 * play-button intro animation. Startup also wires game services, analytics, purchases and the
 * Facebook SDK. Pausing, sharing and coin purchases are handled here too; purchase results arrive
 * through OnPurchaseFinished, and the bank product is paid out by a coroutine that ticks coins
 * into the balance.
 */
using System;
using System.Collections;
using Facebook.Unity;
using UnityEngine;
using UnityEngine.Analytics;

/// <summary>
/// Registered with BackButtonController in Start, so OnBackButton receives hardware back presses.
/// </summary>
public class MenuManager : MonoBehaviour, IBackButtonHandler 
{
	/// <summary>
	/// Filled lazily by Instance and reused after the first lookup.
	/// </summary>
	private static MenuManager _instance;
	////// MENU DISPLAY CONTROLLER //////
	public enum State
	{
		/// <summary>
		/// SplashScreen is member zero, so it is also the value _menuState holds before Start
		/// assigns anything.
		/// </summary>
		SplashScreen,

		Menu_Main,
		Menu_CharacterSelection,

		InGame_Active,
		InGame_Continue,
		InGame_RoundEnd,
        PreGame_Display,

		Tutorial,

		/// <summary>
		/// The explicit 9 leaves 8 unassigned, so LevelComplete and Gatcha take the values 10 and
		/// 11.
		/// </summary>
		Overworld = 9,

		LevelComplete,

        Gatcha
    }
	/// <summary>
	/// Raised after the display has been rebuilt for the new state; it is null when nobody
	/// subscribed, so callers check first.
	/// </summary>
	public static Action<State> OnMenuStateChanged;
    /// <summary>
    /// Raised after coins are credited by the coin product, the bank payout or CoinsObtained.
    /// </summary>
    public static Action OnCoinsBought;

	public Texture2D shareTexture;

	#region Menu GameObject References
	[Header("Menu Items")]
	[SerializeField] private SplashScreen SplashScreen;
	[SerializeField] private GameObject MainMenu;
    [SerializeField] private GameObject MenuGeneric;
	[SerializeField] private GameObject CharacterSelection;
	[SerializeField] private GameObject InGame;
    [SerializeField] private GameObject InGamePassive;
	[SerializeField] private ContinueOverlay InGameContinue;
	[SerializeField] private DeathOverlay InGameDeath;
	[SerializeField] private LevelStart LevelStartPanel;
	[SerializeField] private DailyReward Dailyreward;
	[SerializeField] private GameObject Overworld;
	[SerializeField] private LevelComplete levelComplete;
	[SerializeField] private GameObject TimerTextDisplay;
	[SerializeField] private TutorialController TutorialController;
	[SerializeField] private CalendarReward calendarReward;
	[SerializeField] private ParticleSystem CoinParticle;
	[SerializeField] private ParticleSystem CoinParticle2;
	[SerializeField] private CoinParticleAttractor coinParticleAttractor;
	[SerializeField] private CoinParticleAttractor coinParticleAttractor2;
	[SerializeField] private ParticleSystem ExplosionParticle;
	[SerializeField] private GameObject BombObject;
	[SerializeField] private GameObject StarObject;
	[SerializeField] private AudioSource PrimaryAudioSource;
	[SerializeField] private AudioSource SecondaryAudioSource;
	[SerializeField] private AudioSource TertiaryAudioSource;
	[SerializeField] private AudioClip BuyFailed;
	[SerializeField] private AudioClip ShieldBuySuccessful;
	[SerializeField] private GameObject CoinMultiplier;
	[SerializeField] private CloudController cloudController;
	/// <summary>
	/// Coin price of one detonator purchase; BuyDetonators compares it to Currency.
	/// </summary>
	[SerializeField] private int detonatorPowerupCost;
	/// <summary>
	/// Number of detonators added by each successful BuyDetonators call.
	/// </summary>
	[SerializeField] private int numberOfDetonatorsToBuy;
    [SerializeField] private GameObject gatchaScreen;
    [SerializeField] private PopUpPanel ConfirmQuitPopup;
    [SerializeField] private PopUpPanel PurchasablesPopup;
    [SerializeField] private OffScreenMenu SettingsMenu;
    [Header("Pause Menu")]
	[SerializeField] private GameObject PauseButton;
	[SerializeField] private GameObject PauseDisplay;
	[Header("UI Items")]
	[SerializeField] private LevelTimer GameTimer;
	[SerializeField] private GameObject PlayButton;
	[SerializeField] private AchievementPopUp AchievementDisplay;
	[SerializeField] private GameObject PlayParticles;
	[SerializeField] private Transform LighterHand;
	[SerializeField] private MenuCharacter menuCharacter;
	[SerializeField] private GameObject FuseFlame;
	[SerializeField] private AudioSource CoinsPurchasedAudio;
    [SerializeField] private GameObject FacebookButton;
    [SerializeField] private GameObject FacebookEarnCoinsText;
    [SerializeField] private GameObject FacebookLoggedInText;
    [SerializeField] private GameObject FacebookLoggedoutText;
	#endregion

    /// <summary>
    /// True from the moment Play is pressed until the bomb tween finishes; most buttons return
    /// early while it is set.
    /// </summary>
    private bool playpressed;
    /// <summary>
    /// Not persisted, so the long hand intro runs once per app launch and later presses start at
    /// the fuse.
    /// </summary>
    private bool DoneIntroSequenceThisboot;
    /// <summary>
    /// Blocks a second purchase request, and with it a second OnPurchaseFinished subscription,
    /// until a result arrives or EnablePurchasables clears it.
    /// </summary>
    private bool purchaseInProgress;
    /// <summary>
    /// Decides where the gatcha back button leads, and stops the MenuState setter from recording a
    /// return target while set.
    /// </summary>
    private bool GatchaFromCharacterSelect;

	/// <summary>
	/// At most one popup is tracked; OpenPopup closes the previous one first.
	/// </summary>
	private PopUpPanel _activePopup;

    //Accessor to be able to call this singleton from other classes
    public static MenuManager Instance
    {
        get
        {
            // Searches the scene only while nothing is cached, then stores the result for later
            // calls.
            return _instance != null ? _instance : (_instance = FindObjectOfType<MenuManager>());
        }
    }

	public bool PopUpActivated
	{
		get { return _activePopup != null; }
	}

	public bool GamePaused 
	{
		get;
		private set;
	}
    
	/// <summary>
	/// Set true in Start; PlayGameWithControlDelay clears it for the length of its delay.
	/// </summary>
	public bool AllowInput
	{
		get;
		private set;
	}

	private State _menuState;
	/// <summary>
	/// Screen that BackButtonPressed returns to.
	/// </summary>
	private State _lastMenuState;

	public State MenuState 
	{
		get
		{
			return _menuState;
		}
		set
		{
			// Assigning the current state does nothing, so there is no redraw and no event.
			if (_menuState == value)
				return;

            // Together these checks record the old state only when it is neither character
            // selection nor gatcha and the gatcha flag is clear. For example, going Overworld,
            // then character selection, then gatcha and back keeps Overworld as the return target
            // throughout.
            if (_menuState != State.Menu_CharacterSelection || (!GatchaFromCharacterSelect && _menuState != State.Menu_CharacterSelection))
            {
                if (!GatchaFromCharacterSelect && _menuState != State.Gatcha)
                {
                    _lastMenuState = MenuState;
                }
            }
                
			_menuState = value;
			// The display is rebuilt before listeners are notified, so they see the new panels
			// already active.
			ChangeMenuDisplay();

			if(OnMenuStateChanged != null)
				OnMenuStateChanged(_menuState);
		}
	}

	public bool CompareState(State state)
	{
		return MenuState == state;
	}

	private void Start()
	{
        Debug.LogFormat("Version = {0}, Build = {1}", Application.version, Application.buildGUID);

		Application.targetFrameRate = 60;
		AllowInput = true;
		Time.timeScale = 1;
		PauseButton.SetActive (true);
		PauseDisplay.SetActive (false);

        // This handler is never removed. On each connection change it stores the state so the next
        // launch can reconnect, and it rechecks achievements when connected.
        UM_GameServiceManager.OnConnectionStateChnaged += delegate(UM_ConnectionState state) {
            if(state == UM_ConnectionState.CONNECTED)
                CharacterManager.Instance.CheckAchievements();

            PlayerPrefs.SetInt("GameService.ConnectionState", (int) state);
        };

        // Reconnects at launch only if the last stored state was connected; the default of 0
        // applies when nothing was saved.
        if(PlayerPrefs.GetInt("GameService.ConnectionState", 0) == (int) UM_ConnectionState.CONNECTED)
            UM_GameServiceManager.Instance.Connect();

        AnalyticsHelper.Instance.Initialize();
        IAPManager.Instance.Connect();

        // The SDK starts two seconds after launch, and its init callback sets the login texts.
        Timer.In(2f, () => FB.Init(DeactivateFacebookComponents));

        // _menuState already holds its default SplashScreen here, so the setter returns early
        // without drawing. The explicit ChangeMenuDisplay call is what actually shows the splash
        // and hides everything else.
        _lastMenuState = MenuManager.State.SplashScreen;
        MenuState = State.SplashScreen;
        ChangeMenuDisplay();

        MusicManager.Instance.GetSFXSources();

		// Add callback for android back button
		BackButtonController.AddHandler(this);

	}

    /// <summary>
    /// Consumes the back press, by asking to quit, only on the main menu with no popup open and no
    /// intro running; returning false leaves the press unhandled here.
    /// </summary>
    public bool OnBackButton()
    {
        if(MenuState == State.Menu_Main && !PopUpActivated && !playpressed)
        {
            ConfirmQuitPopup.OpenPanelPressed();
            return true;
        }

        return false;
    }

    /// <summary>
    /// Chooses which one of three texts is shown: logged in with the stored connected key, logged
    /// out with the key, or the earn-coins prompt when the key was never stored.
    /// </summary>
    private void DeactivateFacebookComponents()
    {
        if(FB.IsInitialized)
        {
            if (FB.IsLoggedIn && PlayerPrefs.HasKey("FacebookConnected"))
            {
                FacebookLoggedInText.SetActive(true);
                FacebookEarnCoinsText.SetActive(false);
                FacebookLoggedoutText.SetActive(false);
            }
            else if (!FB.IsLoggedIn && PlayerPrefs.HasKey("FacebookConnected"))
            {
                FacebookEarnCoinsText.SetActive(false);
                FacebookLoggedInText.SetActive(false);
                FacebookLoggedoutText.SetActive(true);
            }
            else
            {
                FacebookEarnCoinsText.SetActive(true);
                FacebookLoggedInText.SetActive(false);
                FacebookLoggedoutText.SetActive(false);
            }
        }
        else
        {
            Debug.Log("Failed to Initialize the Facebook SDK");
        }
    }

	/// <summary>
	/// Hides every screen, the settings menu, any popup and the tutorial, then enables only what
	/// the current MenuState needs, so each state starts from the same blank layout whatever came
	/// before.
	/// </summary>
	private void ChangeMenuDisplay()
	{
		SettingsMenu.CloseMenu();
        ScreenShake.KillShake();

		////// Turn off all the Main Menu Components //////
		SplashScreen.Hide();
		MainMenu.SetActive (false);
		MenuGeneric.SetActive (false);
		CharacterSelection.SetActive (false);
		InGame.SetActive (false);
        InGamePassive.SetActive (false);
		InGameContinue.Hide ();
		InGameDeath.enabled = false;
		GameTimer.gameObject.SetActive (false);
		Overworld.SetActive (false);
		levelComplete.Hide ();
		TimerTextDisplay.SetActive (false);
		gatchaScreen.SetActive(false);
		LevelStartPanel.gameObject.SetActive (false);
		calendarReward.Hide ();
		TutorialController.CloseTutorial ();

        ClosePopup();

		switch (MenuState)
		{
			case State.SplashScreen:
                SplashScreen.Show();
				break;

			case State.Menu_Main:
			    // The character is placed off screen at x = -40 and tweened to x = 0 over one
			    // second.
			    var newPosition = menuCharacter.transform.position;
			    newPosition.x = -40;
			    menuCharacter.transform.position = newPosition;
                newPosition.x = 0;
                Go.to(menuCharacter.transform, 1f, new GoTweenConfig().position(newPosition).setEaseType(GoEaseType.QuadInOut));
				MainMenu.SetActive (true);
                MenuGeneric.SetActive(true);
                FuseFlame.SetActive(false);

				GameManager.Instance.SetMainMenu();

				// The play button stays disabled if the intro is still running.
				PlayButton.GetComponent<Collider> ().enabled = !playpressed;
				PlayButton.GetComponent<ColourCycle> ().enabled = !playpressed;

                UserDetails.Instance.SaveGameProgress();
                // Reaching the main menu ends arcade mode, as reaching Overworld also does.
                UserDetails.ARCADEMODE = false;

                // The calendar popup opens automatically whenever a reward can be claimed.
                if(calendarReward.CanClaim())
                {
                    calendarReward.Show();
                }
				break;

			case State.Menu_CharacterSelection:
				CharacterSelection.SetActive (true);
                MenuGeneric.SetActive(true);
				break;

            case State.Overworld:
                Overworld.SetActive(true);
                GameManager.Instance.SpawnOverworld();
                UserDetails.Instance.SaveGameProgress();
                UserDetails.ARCADEMODE = false;
                break;

			case State.InGame_Active:
				InGame.SetActive (true);
                InGamePassive.SetActive (true);
				GameTimer.gameObject.SetActive (true);
				TimerTextDisplay.SetActive (true);
				break;

			case State.InGame_Continue:
                InGamePassive.SetActive (true);
				InGameContinue.Show ();
				TimerTextDisplay.SetActive (false);
				break;

            case State.InGame_RoundEnd:
                InGamePassive.SetActive (true);
				InGame.SetActive (true);
                if(!GameManager.Instance.sessionStats.isBonusLevel)
                    TimerTextDisplay.SetActive (true);
				break;

			case State.PreGame_Display:
			    // A multiplier of 3 shows the label x3; at 1 or less the label is hidden.
			    var coinMultiplier = UserDetails.Instance.CoinMultiplier();
                if (coinMultiplier > 1)
                {
                    CoinMultiplier.SetActive(true);
                    CoinMultiplier.GetComponentInChildren<tk2dTextMesh>().text = "x" + coinMultiplier;
                }
                else
                {
                    CoinMultiplier.SetActive(false);
                }

                InGame.SetActive(true);
                InGamePassive.SetActive (true);
                
                // Stars are hidden for arcade runs and bonus levels.
                bool isBonus = UserDetails.ARCADEMODE || GameManager.Instance.IsBonusLevel;
                StarObject.SetActive(!isBonus);

                // The start panel is enabled a tenth of a second later, after this pass has
                // already turned it off.
                if (UserDetails.isFirstPlayThrough)
                {
                    Timer.In(0.1f, () =>
                    {
                        LevelStartPanel.gameObject.SetActive(true);
                    });
                }
                GameTimer.gameObject.SetActive (true);
                TimerTextDisplay.SetActive (true);
                break;

			case State.Tutorial:
				TutorialController.ShowTutorials(global::TutorialController.StartingTutorials);
				break;

			case State.LevelComplete:
				InGamePassive.SetActive (true);
                UserDetails.Instance.SaveGameProgress();
                // Both high scores are resubmitted only while connected to the game service.
                if (UM_GameServiceManager.Instance.IsConnected)
                {
                    UM_GameServiceManager.Instance.SubmitScore("Highscores_Leaderboard", UserDetails.playerdetails.Highscore);
                    UM_GameServiceManager.Instance.SubmitScore("Arcade_Leaderboard", UserDetails.playerdetails.ArcadeHighscore);
                }

				levelComplete.Show ();
				// This is the only state that enables the death overlay component; every other
				// state leaves it disabled from the reset above.
				InGameDeath.enabled = true;
				break;

            case State.Gatcha:
                gatchaScreen.SetActive(true);
                break;
        }
		
        MusicManager.Instance.GetSFXSources();

	}

	public void OpenPopup(PopUpPanel popUp)
	{
		// Reopening the active popup is ignored, and a different popup replaces the current one.
		if (_activePopup == popUp)
			return;

		ClosePopup();
		_activePopup = popUp;
		_activePopup.OpenPanelPressed();
	}

	public void ClosePopup()
	{
		if(_activePopup != null)
		{
			// The field is cleared before the close call, so a nested ClosePopup call made by the
			// panel finds nothing open.
			var popup = _activePopup;
			_activePopup = null;
			popup.ClosePanelPressed();
		}
	}

    /// <summary>
    /// The first press of each launch runs MoveHandIn, HandHitBomb and LightFuse, then MoveHandOut
    /// with MoveBombOut, whose completion in BombOffScreen clears playpressed and starts arcade
    /// play. Later presses jump straight to HandHitBomb.
    /// </summary>
    public void PlayButtonPressed()
    {
        if(playpressed)
            return;
        
        playpressed = true;
		PlayButton.GetComponent<Collider> ().enabled = !playpressed;
        PlayButton.GetComponent<ColourCycle>().SetColourManually(new Color(1f, 0.34f, 0.12f));
		PlayButton.GetComponent<ColourCycle> ().enabled = !playpressed;
        
        if(!DoneIntroSequenceThisboot)
        {
            DoneIntroSequenceThisboot = true;
            MoveHandIn();
        }
        else
        {
            HandHitBomb();
        }
    }

    private void MoveHandIn()
    {
        MusicManager.Instance.PlayMatchLit();
        if(UserDetails.AudioOn)
            menuCharacter.GetComponent<AudioSource>().Play();
        
        // The hand snaps to x = -30 and slides to x = -7.5 over 2.85 s; the tween's completion
        // calls HandHitBomb.
        var position = LighterHand.position;
        position.x = -30f;
        LighterHand.position = position;
        position.x = -7.5f;
        Go.to(LighterHand, 2.85f, new GoTweenConfig().position(position).setEaseType(GoEaseType.QuadInOut).onComplete(HandHitBomb));
    }

    /// <summary>
    /// The null default lets PlayButtonPressed call this directly, while MoveHandIn passes it as a
    /// tween completion callback.
    /// </summary>
    private void HandHitBomb(AbstractGoTween tween = null)
    {
        FuseFlame.SetActive(true);
        // The fuse flame shows for 0.15 s before the scream and the exit tweens start.
        Timer.In(0.15f, LightFuse);
    }

    private void LightFuse()
    {
        MusicManager.Instance.PlayScream();
        menuCharacter.GetComponent<AudioSource>().Stop();
        MoveHandOut();
        MoveBombOut();
    }

    private void MoveHandOut()
    {
        var position = LighterHand.position;
        position.x = -30f;
        Go.to(LighterHand, 0.5f, new GoTweenConfig().position(position).setEaseType(GoEaseType.QuadInOut));
    }

    private void MoveBombOut()
    {
        menuCharacter.ChangeToScreamAnim();
        var position = menuCharacter.transform.position;
        position.x = 30;
        // The character leaves to x = 30 over one second, and only this tween's completion ends
        // the intro.
        Go.to(menuCharacter.transform, 1f, new GoTweenConfig().position(position).setEaseType(GoEaseType.QuadInOut).onComplete(BombOffScreen));
    }

    private void BombOffScreen(AbstractGoTween tween)
    {
        // Clearing playpressed here re-enables all the guarded buttons.
        playpressed = false;
        GameManager.Instance.PlayArcade();
    }

    public void PlayGame()
	{
        if(playpressed)
            return;

		// Undoes any pause display before entering the overworld.
		Time.timeScale = 1;
		PauseButton.SetActive (true);
		PauseDisplay.SetActive (false);
        MenuState = State.Overworld;
	}

    public void OpenGatcha()
    {
        if(playpressed)
            return;
        
        GatchaFromCharacterSelect = false;
        MenuState = State.Gatcha;
    }

    public void OpenGatchaInCharacterSelect()
    {
        if(playpressed)
            return;
        
        GatchaFromCharacterSelect = true;
        MenuState = State.Gatcha;
    }

    /// <summary>
    /// Reads the panel's own active flag rather than MenuState.
    /// </summary>
    public bool GatchaOpen()
    {
        return gatchaScreen.activeSelf;
    }

	/// <summary>
	/// Unlike PlayGame, this also runs during the intro because it clears playpressed itself. Input
	/// stays blocked until the timer fires after delay seconds.
	/// </summary>
	public void PlayGameWithControlDelay(float delay)
    {
        playpressed = false;
        AllowInput = false;
        Time.timeScale = 1;
		PauseButton.SetActive (true);
		PauseDisplay.SetActive (false);
        MenuState = State.Overworld;
        Timer.In(delay, () =>
        {
            AllowInput = true;
        });
    }

	public void ClaimDailyReward()
    {
        if(playpressed)
            return;
		Dailyreward.DisplayClaimScreen ();
		AnalyticsHelper.Instance.Event ("Claimed_Daily_Reward");
	}
	public void HideDailyReward()
	{
		Dailyreward.HideClaimScreen ();
	}

	public void CharacterSelectButtonPressed()
	{
        if(playpressed)
            return;
		CharacterSelection.GetComponentInChildren<CharacterSelectionUI> (true).OpenAtSpecificCharacter (true);
		MenuState = State.Menu_CharacterSelection;
	}

	public void CharacterSelectButtonPressedInMenu()
	{
        if(playpressed)
            return;

		CharacterSelection.GetComponentInChildren<CharacterSelectionUI> (true).OpenAtSpecificCharacter (false);
		MenuState = State.Menu_CharacterSelection;
	}

	public void CharacterSelectButtonPressedForSpecificCharacter(CharacterManager.Character specificCharacter)
	{
        if(playpressed)
            return;

		CharacterSelection.GetComponentInChildren<CharacterSelectionUI> (true).OpenAtSpecificCharacter (true, specificCharacter);
		MenuState = State.Menu_CharacterSelection;
	}

    /// <summary>
    /// If logged in, this logs out; otherwise it asks for public profile and email. Either way the
    /// texts are refreshed a second later.
    /// </summary>
    public void BeginFacebookConnection()
    {
        if (FB.IsLoggedIn)
        {
            FB.LogOut();
            Timer.In(1f, () =>
            {
                DeactivateFacebookComponents();
            });
        }
        else
        {
            FB.LogInWithReadPermissions(new[] {"public_profile", "email"}, result =>
            {
                Debug.LogFormat("Facebook.IsLoggedIn = {0}, ILoginResult = {1}", FB.IsLoggedIn, result);

                Timer.In(1f, () =>
                {
                    DeactivateFacebookComponents();
                });


                // The 500 coins are granted only on the first successful login, because the key is
                // stored right after and nothing here removes it.
                if (FB.IsLoggedIn && !PlayerPrefs.HasKey("FacebookConnected"))
                {
                    UserDetails.Instance.AddCoins(500);
                    PlayerPrefs.SetInt("FacebookConnected", 1);

                    if(UserDetails.AudioOn)
                        PrimaryAudioSource.Play();
                }
            });
        }
    }

    public void NotEnoughMoney()
    {
        if (UserDetails.AudioOn)
            TertiaryAudioSource.PlayOneShot(BuyFailed);
    }

	/// <summary>
	/// A refused purchase costs nothing; otherwise the price is removed and numberOfDetonatorsToBuy
	/// added. For example, Currency 90 with a cost of 100 only plays the failure sound.
	/// </summary>
	public void BuyDetonators()
	{
		if (UserDetails.playerdetails.Currency < detonatorPowerupCost)
		{
			NotEnoughMoney();
			return;
		}
       
        if (UserDetails.AudioOn)
            TertiaryAudioSource.PlayOneShot(ShieldBuySuccessful);
		UserDetails.Instance.RemoveCoins(detonatorPowerupCost);
		UserDetails.playerdetails.amountOfDetonators += numberOfDetonatorsToBuy;
	}

	#region Calls from Buttons and Other Scripts

	/// <summary>
	/// Passes through Menu_Main first, which saves progress and runs its character tween, then
	/// opens character selection 0.01 s later.
	/// </summary>
	public void InGameCharacterSelectButtonPressed()
	{
        if(playpressed)
            return;
		MenuState = State.Menu_Main;
        Timer.In(0.01f, DelayCharacterSelect);
	}

    public void DelayCharacterSelect()
    {
            MenuState = State.Menu_CharacterSelection;
            // Set after the assignment because the setter itself records Menu_Main as the return
            // target; LevelComplete makes BackButtonPressed go to Overworld instead.
            _lastMenuState = State.LevelComplete;
    }
    public void MenuButtonPressed()
    {
        MenuState = State.Menu_Main;
    }

	public void DailyRewardsPressed()
	{
        PurchasablesPopup.ClosePanelPressed();
		calendarReward.ShowViaShop ();
	}

	public void DailyRewardsOpen()
	{
        calendarReward.Show();
	}

	public void BackButtonPressed()
	{
        if(playpressed)
            return;
        
        // Character selection reached through the in-game button returns to Overworld; everything
        // else returns to the recorded state.
        if(MenuState == State.Menu_CharacterSelection && _lastMenuState == State.LevelComplete)
        {
            MenuState = State.Overworld;
        }
        else
        {
        	MenuState = _lastMenuState;
    	}
	}

    //special back for gatcha screen to figure out character select vs overworld
    public void BackButtonFromGatcha()
    {
        if(playpressed)
            return;

        // Because returning to character selection does not overwrite _lastMenuState, its own back
        // button still leads to the screen before it.
        if(GatchaFromCharacterSelect)
            MenuState = State.Menu_CharacterSelection;
        else
            BackButtonPressed();
    }

	public void DeathPopUp()
	{
	}

	/// <summary>
	/// Backgrounding mid-game pauses through TogglePause, which acts only in InGame_Active. On
	/// return, time stays frozen while GamePaused is set, so play resumes only from the pause menu.
	/// Outside active play, time is frozen while backgrounded and set back to 1 on return.
	/// </summary>
	void OnApplicationPause(bool isPaused)
	{
        if (isPaused && !GamePaused)
        {
            TogglePause();
        }

        Time.timeScale = isPaused || GamePaused ? 0 : 1;
	}

	public void TogglePause()
	{
		// Pausing is refused in every other state, and GamePaused stays unchanged.
		if(MenuState != State.InGame_Active)
			return;

		GamePaused = !GamePaused;
		if (GamePaused)
		{
            ScreenShake.KillShake();

			PauseButton.SetActive (false);
			PauseDisplay.SetActive (true);
			Time.timeScale = 0;
		}
		else
		{
			Time.timeScale = 1;
			PauseButton.SetActive (true);
			PauseDisplay.SetActive (false);
		}
	}

	public void AchievementsPressed()
	{
		if(playpressed)
            return;
		
        // When not connected, a press only starts a connection, so showing the UI needs a second
        // press.
        if (UM_GameServiceManager.Instance.IsConnected)
        {
            CharacterManager.Instance.CheckAchievements();
            UM_GameServiceManager.Instance.ShowAchievementsUI();
        }
        else
        {
            UM_GameServiceManager.Instance.Connect();
        }
	}

	public void FirstPlayThrough()
	{
		MenuState = State.Tutorial;
	}


	public void DisplayTutorial()
	{
		TutorialController.ShowTutorials();
	}

	#region Score, Coins and Achievements Linking
	public void HighscoresPressed()
	{
		if(playpressed)
            return;
		
        if (UM_GameServiceManager.Instance.IsConnected)
        {
            UM_GameServiceManager.Instance.SubmitScore("Highscores_Leaderboard", UserDetails.playerdetails.Highscore);
            UM_GameServiceManager.Instance.SubmitScore("Arcade_Leaderboard", UserDetails.playerdetails.ArcadeHighscore);
            UM_GameServiceManager.Instance.ShowLeaderBoardsUI();
        }
        else
        {
            UM_GameServiceManager.Instance.Connect();
        }
	}

    public void SocialSharePressed()
    {
        Analytics.CustomEvent("Used_Generic_Social_Share");

        var stats = GameManager.Instance.SessionStats;
        var message = string.Empty;
        // The arcade branch uses the arcade level and score, the other branch uses the session
        // stats; both add one to the stored level before showing it.
        if (UserDetails.ARCADEMODE)
        {
            message = string.Format("I just reached level {0} and scored {1} with {2} on Short Fused! It's explosive! {3}", UserDetails.ArcadeLevel + 1, UserDetails.ArcadeScore, CharacterManager.Instance.CurrentCharacter.Name, "https://play.google.com/store/apps/details?id=com.rentalia.shortfused&hl=en");
        }
        else
        {
            message = string.Format("I just finished level {0} and scored {1} with {2} on Short Fused! It's explosive! {3}", stats.level + 1, stats.score, CharacterManager.Instance.CurrentCharacter.Name, "https://play.google.com/store/apps/details?id=com.rentalia.shortfused&hl=en");
        }
        
        if (PermissionsManager.IsPermissionGranted(AN_Permission.STORAGE))
        {
            UM_ShareUtility.ShareMedia("Short Fused!", message, shareTexture);
        }
        else
        {
            // Declared null first so the handler can refer to itself and unsubscribe after its
            // single result. Sharing happens only if storage was granted.
            Action<AN_GrantPermissionsResult> onPermissionResult = null;
            onPermissionResult = result =>
            {
                PermissionsManager.ActionPermissionsRequestCompleted -= onPermissionResult;
                if (result.RequestedPermissionsState[AN_Permission.STORAGE] == AN_PermissionState.GRANTED)
                    UM_ShareUtility.ShareMedia("Short Fused!", message, shareTexture);
            };

            PermissionsManager.ActionPermissionsRequestCompleted += onPermissionResult;
            PermissionsManager.Instance.RequestPermissions(AN_Permission.STORAGE);
        }
    }
	#endregion

	public void RestorePurchasesPressed()
	{
		if(playpressed)
            return;
		
        IAPManager.Instance.RestorePurchases();
        IAPManager.Instance.CheckPurchases();
	}

    /// <summary>
    /// Raises OnCoinsBought for coins credited elsewhere.
    /// </summary>
    public void CoinsObtained()
    {
        if (OnCoinsBought != null)
            OnCoinsBought();
    }

    /// <summary>
    /// Clears the purchase guard without waiting for a purchase result.
    /// </summary>
    public void EnablePurchasables()
    {
        purchaseInProgress = false;
    }

    public void PurchaseCoins()
    {
        var products = UM_InAppPurchaseManager.Client;
        // Refused while disconnected, while a purchase is pending, or at 94999 coins or more.
        if (products.IsConnected && UserDetails.playerdetails.Currency < 94999 && !purchaseInProgress)
        {
            purchaseInProgress = true;
            products.OnPurchaseFinished += OnPurchaseFinished;
            products.Purchase("TwoThousandCoins");
        }
    }

    public void PurchaseBoomBank()
    {
        if (UserDetails.playerdetails.PiggyBankCoins > 0)
        {
            var products = UM_InAppPurchaseManager.Client;
            // Runs only with coins in the bank and a balance below 99999 minus the bank. For
            // example, 500 bank coins require Currency below 99499.
            if (products.IsConnected && (UserDetails.playerdetails.Currency < 99999 - UserDetails.playerdetails.PiggyBankCoins) && !purchaseInProgress)
            {
                purchaseInProgress = true;
                products.OnPurchaseFinished += OnPurchaseFinished;
                products.Purchase("BoomBank");
            }
        }
    }

    public void TermsofServiceButton()
    {
        Application.OpenURL("http://www.rentalia.com/termsofservice/");
    }

    public void PrivacyPolicyButton()
    {
        Application.OpenURL("http://www.rentalia.com/privacy-policy/");
    }

    public void FeedbackButton()
    {
        Application.OpenURL("http://www.rentalia.com/support/post-a-ticket/");
    }

    private void OnPurchaseFinished(UM_PurchaseResult result)
    {
        // The handler detaches itself first, so each subscription pays out at most once, and it
        // clears the guard even when the purchase fails.
        UM_InAppPurchaseManager.Client.OnPurchaseFinished -= OnPurchaseFinished;
        purchaseInProgress = false;
        if (result.isSuccess)
        {
            if (result.product.id == "TwoThousandCoins")
            {
                UserDetails.Instance.AddCoins(2000);
                if(UserDetails.AudioOn)
                    CoinsPurchasedAudio.Play();

                if (OnCoinsBought != null)
                    OnCoinsBought();
            }
            else if (result.product.id == "BoomBank")
            {
                // Pays out the bank balance as it stands when the result arrives.
                StartCoroutine(GiveBoomReward(UserDetails.playerdetails.PiggyBankCoins));
            }
        }
    }

    private void PurchaseBoomBankTest()
    {
        StartCoroutine(GiveBoomReward(UserDetails.playerdetails.PiggyBankCoins));
    }

    /// <summary>
    /// Adds coins in steps of 1 + coins / 10 every 0.05 s of real time, clamped to 0..99999, then
    /// empties the bank. For example, 25 coins add 3, 3, 2, 2, 2, 2, 2 and then nine steps of 1,
    /// totalling 25. A step never exceeds the remainder, so the total equals the input unless the
    /// clamp cuts it.
    /// </summary>
    private IEnumerator GiveBoomReward(int coins)
	{
        if (coins > 0)
        {
            StartCoroutine(ClaimRewardAnimation());
            // Waits 0.75 s so the explosion starts before the balance moves; real-time waits keep
            // running even while Time.timeScale is 0.
            yield return new WaitForSecondsRealtime(0.75f);

            while (coins > 0)
            {
                var removeamount = 1 + coins / 10;
                UserDetails.playerdetails.Currency = Mathf.Clamp(UserDetails.playerdetails.Currency + removeamount, 0, 99999);
                coins -= removeamount;
                yield return new WaitForSecondsRealtime(0.05f);  
            }
            UserDetails.Instance.ResetPiggyBank();

            if (OnCoinsBought != null)
                OnCoinsBought();
        }
        yield return null;
    }

    /// <summary>
    /// Hides the bomb for the explosion and spawns coins 0.65 s later. After another 0.75 s the
    /// coins are pulled toward their attractors and the bomb reappears.
    /// </summary>
    public IEnumerator ClaimRewardAnimation()
    {
        Instantiate(ExplosionParticle, transform.position - new Vector3(0, 10, 11), Quaternion.Euler(new Vector3(210, 0, 0)));
        if (UserDetails.AudioOn)
            SecondaryAudioSource.Play();
        BombObject.SetActive(false);
        yield return new WaitForSecondsRealtime(0.4f);
        yield return new WaitForSecondsRealtime(0.25f);

        var coinParticles = Instantiate(CoinParticle, transform.position - new Vector3(0, 11, 11), Quaternion.Euler(new Vector3(270, 0, 0)));
        var coinParticles2 = Instantiate(CoinParticle2, transform.position - new Vector3(0, 11, 11), Quaternion.Euler(new Vector3(270, 0, 0)));

        yield return new WaitForSecondsRealtime(0.75f);
        if (UserDetails.AudioOn)
            PrimaryAudioSource.Play();
        coinParticleAttractor.Attract(coinParticles);
        coinParticleAttractor2.Attract(coinParticles2);
        BombObject.SetActive(true);
    }
	#endregion
}
