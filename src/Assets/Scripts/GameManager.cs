/*
 * Runs a play session for a tile puzzle game. GameManager is a scene singleton that spawns story,
 * bonus and arcade levels through its LevelController, and listens to static events from the
 * level, player, enemies and pickups. Those events update SessionStats and the score, and start
 * the end-of-round coroutines. SpawnLevel and SpawnBonusLevel set the mode and CurrentLevel, then
 * call PhysicalLevelSpawn. Begin shows any unseen tutorials before play goes active. Victory or
 * Failure ends the round, guarded by endConditionsMet. Awake must subscribe the handlers and
 * OnDestroy must remove them. ObjectiveStatusChecker reads the finished SessionStats to judge a
 * level's objectives.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Random = UnityEngine.Random;

[RequireComponent(typeof(LevelController))]
public class GameManager : MonoBehaviour
{
	/// <summary>
	/// Cached singleton, assigned in Awake and filled lazily by Instance.
	/// </summary>
	private static GameManager instance;
	/// <summary>
	/// Returns the cached manager; on first use it searches the scene and caches the result, which
	/// is null if no GameManager exists.
	/// </summary>
	public static GameManager Instance
	{
		get
		{
			if (instance != null)
			{
				return instance;
			}
			instance = FindObjectOfType<GameManager>();
			return instance;
		}
	}

	/// <summary>
	/// SpawnOverworld raises OnGameBegin and SetMainMenu raises OnGameEnd.
	/// </summary>
	public static event Action OnGameBegin;
	public static event Action OnGameEnd;

	/// <summary>
	/// OnRoundBegin fires on the player's first input; OnRoundEnd fires once per round, from
	/// whichever of Victory or Failure runs first.
	/// </summary>
	public static event Action OnRoundBegin;
	public static event Action OnRoundEnd;

	/// <summary>
	/// Stored inside sessionStats, so assigning a new SessionStats resets it to false.
	/// </summary>
	public bool IsBonusLevel
	{
		get { return sessionStats.isBonusLevel; }
		private set { sessionStats.isBonusLevel = value; }
	}

	public int CurrentLevel
	{
		get { return sessionStats.level; }
		set { sessionStats.level = value; }
	}

	public int LevelCount { get { return levels.Length; } }
	public int BonusLevelCount { get { return bonusLevels.Length; } }

	public SessionStats SessionStats
	{
		get { return sessionStats; }
	}

	/// <summary>
	/// Array.Clone is a shallow copy: callers can replace entries without touching the manager's
	/// array, but the Level objects are shared.
	/// </summary>
	public Level[] Levels
	{
		get
		{
			return levels.Clone() as Level[];
		}
	}

	public Level[] BonusLevels
	{
		get
		{
			return bonusLevels.Clone() as Level[];
		}
	}

	public Level[] ArcadeLevels
	{
		get
		{
			return arcadeLevels.Clone() as Level[];
		}
	}

	#region Main Menu

	/// <summary>
	/// Tears down any level and player, resets the timer, and sets CurrentLevel to -1 so Update
	/// labels read "LEVEL 0". Leaves arcade mode and shows the background of the highest level
	/// reached.
	/// </summary>
	public void SetMainMenu()
	{
		if (levelController.Player != null)
		{
			levelController.Player.Despawn();
		}
		levelTimer.Reset();
		levelController.Despawn();
		cloudController.StartContinuousCycle();
		CurrentLevel = -1;
		if (UserDetails.AudioOn && audioLevelTransition)
		{
			AudioSource.PlayClipAtPoint(audioLevelTransition, Vector3.zero);
		}
		getreadyText.gameObject.SetActive(false);
		overworld.enabled = false;
		UserDetails.ARCADEMODE = false;
		// Example: HighestLevel 23 with 20 levels uses levels[3] (23 % 20) with world 2 (23 / 10).
		int levelWeCouldOpen = UserDetails.playerdetails.HighestLevel;
		levelController.SpawnBackground(levels[levelWeCouldOpen%levels.Length], levelWeCouldOpen/10);
		if (OnGameEnd != null)
			OnGameEnd();
	}

	#endregion

	#region Level Management

	/// <summary>
	/// newInit true starts a fresh SessionStats, so score and counters reset; false carries them
	/// into this level. isBonusLevel and CurrentLevel must be set before PhysicalLevelSpawn reads
	/// them.
	/// </summary>
	public void SpawnLevel(int level, bool newInit = false)
	{
		endConditionsMet = false;
		if (UserDetails.AudioOn && audioLevelTransition)
		{
			AudioSource.PlayClipAtPoint(audioLevelTransition, Vector3.zero);
		}
		if (newInit)
		{
			sessionStats = new SessionStats();
			
			// Instance is the object Awake assigned, so these fields land on the stats just
			// created.
			Instance.sessionStats.bitColoursCollected = new List<int>();
			Instance.sessionStats.ContinueTaken = false;
		}
		sessionStats.isBonusLevel = false;
		CurrentLevel = level;

		if (UserDetails.ARCADEMODE)
		{
			// In arcade mode the tutorial flag is set only for the first arcade level.
			UserDetails.TutorialActive = UserDetails.ArcadeLevel == 0;
		}
		else
		{
			UserDetails.TutorialActive = false;
		}

		cloudController.SetToNormal();
		PhysicalLevelSpawn();
	}

	/// <summary>
	/// Picks which level to spawn from isBonusLevel, ARCADEMODE and CurrentLevel, so callers set
	/// those first. The fruit count resets per level because OnFruitCollected scales its points by
	/// it.
	/// </summary>
	public void PhysicalLevelSpawn()
	{
		overworld.enabled = false;
		sessionStats.fruitsCollected = 0;

		if (sessionStats.isBonusLevel)
		{
			// spawn bonus level
			levelController.SpawnBonus(bonusLevels[CurrentLevel % bonusLevels.Length], CurrentLevel);
			levelTimer.gameObject.SetActive(true);
            AnalyticsHelper.Instance.Event("Started_Bonus_Level", new Dictionary<string, object> { { "Level", CurrentLevel + 1 } });
        }
        else if (UserDetails.ARCADEMODE)
		{
            int levelID = UserDetails.ArcadeLevel;
            int groupID;
            int localLevel;
            // Arcade levels are grouped in fives. Example: levelID 12 gives group start 10 and
            // local position 2.
            if (levelID < arcadeLevels.Length)
            {
                groupID = levelID / 5 * 5;
                localLevel = levelID % 5;
            }
            else
            {
                // Past the end, levels from arcadeLevelWrap onward repeat; arcadeLevelWrap must be
                // below arcadeLevels.Length or the modulo divides by zero. Example: 20 levels,
                // wrap 10, levelID 27 gives 10 + 17 % 10 = 17, so group 15, local 2.
                int loopedLevelCount = arcadeLevels.Length - arcadeLevelWrap;
                int indexToUse = arcadeLevelWrap + (levelID - arcadeLevelWrap) % loopedLevelCount;

                groupID = indexToUse / 5 * 5;
                localLevel = indexToUse % 5;
            }
            // arcadeLevelOrder maps the local position to an offset inside the group. The modulo
            // keeps the index in range when the last group is partial, and levelID % 6 cycles the
            // second argument through 0 to 5.
            int arcadeLevelIndex = groupID + arcadeLevelOrder[localLevel];
            levelController.Spawn(arcadeLevels[arcadeLevelIndex % arcadeLevels.Length], levelID % 6);
            AnalyticsHelper.Instance.Event("Started_Arcade_Level", new Dictionary<string, object> { { "Arcade Level", UserDetails.ArcadeLevel } });
        }
		else
		{
			// World is the next level's number divided by 10, except on the last level. Example:
			// CurrentLevel 9 gives 10 / 10 = world 1, while CurrentLevel 8 gives world 0.
			int currentworld = ((CurrentLevel + 1 < levels.Length) ? CurrentLevel + 1 : CurrentLevel) / 10;
			levelController.Spawn(levels[CurrentLevel % levels.Length], currentworld);
			// Stored one-based, matching the analytics value.
			UserDetails.playerdetails.LastLevelPlayed = CurrentLevel + 1;

			AnalyticsHelper.Instance.Event("Started_Level", new Dictionary<string, object> { { "Level", CurrentLevel + 1 } });
		}

		// After half a second, arcade levels after the first show "GO!" while all others show "GET
		// READY!".
		if (UserDetails.ARCADEMODE && UserDetails.ArcadeLevel > 0)
		{
			Timer.In(0.5f, SetGo);
		}
		else
		{
			Timer.In(0.5f, SetGetReady);
		}
	}

	/// <summary>
	/// Bonus counterpart of SpawnLevel. It does not reset ContinueTaken, and it restarts the timer
	/// and the bonus cloud cycle before spawning.
	/// </summary>
	public void SpawnBonusLevel(int level, bool newInit = false)
	{
		endConditionsMet = false;
		if (newInit)
		{
			sessionStats = new SessionStats();
			Instance.sessionStats.bitColoursCollected = new List<int>();
		}
		sessionStats.isBonusLevel = true;
		CurrentLevel = level;
		levelTimer.Reset();
		cloudController.StartBonusCycle();
		PhysicalLevelSpawn();
	}

	public static readonly Vector3 scoreTextOffset = new Vector3(0, 0.5f, 0);

	/// <summary>
	/// Only acts in PreGame_Display. When unseen tutorials exist, Begin itself is passed as their
	/// callback, so it runs again once they close and rechecks before setting play active.
	/// </summary>
	public void Begin()
	{
		if (MenuManager.Instance.MenuState != MenuManager.State.PreGame_Display)
			return;
        
		if (ShowLevelTutorials())
			return;

        MenuManager.Instance.MenuState = MenuManager.State.InGame_Active;
        SetGo();
    }

    /// <summary>
    /// Builds resource paths for the tutorials that match the current level's features. The HashSet
    /// merges duplicates, so several wanderers give one entry. CoinThief and FlyingEnemy are tested
    /// before the seeker flag, so a seeking coin thief gets the coin thief tutorial.
    /// </summary>
    private bool ShowLevelTutorials()
    {
        var level = LevelController.Instance.CurrentLevel;

        // Collect tutorials
        HashSet<string> tutorials = new HashSet<string>();
        if (level.HasTeleporters)
        {
            tutorials.Add("Tutorials/TutorialTeleporter");
        }
        if (level.HasTriggers)
        {
            tutorials.Add("Tutorials/TutorialTrigger");
        }
        if (level.HasPaintObjective())
        {
            tutorials.Add("Tutorials/TutorialPainting");
        }
        foreach (var powerup in level.AvailablePowerups)
        {
            tutorials.Add("Tutorials/TutorialPowerup" + powerup.ToString());
        }
        foreach (var enemy in level.Enemies)
        {
            if (enemy is CoinThief)
            {
                tutorials.Add("Tutorials/TutorialCoinThief");
            }
            else if (enemy is FlyingEnemy)
            {
                tutorials.Add("Tutorials/TutorialFlyingEnemy");
            }
            else if (enemy.seeker)
            {
                tutorials.Add("Tutorials/TutorialSeeker");
            }
            else
            {
                tutorials.Add("Tutorials/TutorialWanderer");
            }
        }
        // Drops every path for which UserDetails.HasSeenTutorial returns true.
        tutorials.RemoveWhere(UserDetails.HasSeenTutorial);

        // Show tutorials if there are any
        if (tutorials.Count > 0)
        {
            TutorialController.ShowTutorials(tutorials.ToArray(), Begin);
            return true;
        }
        return false;
    }

	#endregion

	#region Overworld Management

	[SerializeField]
	private CloudSpriteController cloudController;

	[SerializeField]
	private Overworld overworld;
	public Overworld ReturnOverworld()
	{
		return overworld;
	}

	/// <summary>
	/// Leaves arcade mode, starts fresh stats, clears the level and enables the overworld before
	/// raising OnGameBegin.
	/// </summary>
	public void SpawnOverworld()
	{
		UserDetails.ARCADEMODE = false;
		sessionStats = new SessionStats();
		levelTimer.Reset();

		levelController.Despawn();
		cloudController.StartContinuousCycle();
		overworld.enabled = true;

		CurrentLevel = -1;
		if (UserDetails.AudioOn && audioLevelTransition)
		{
			AudioSource.PlayClipAtPoint(audioLevelTransition, Vector3.zero);
		}
		if (OnGameBegin != null)
			OnGameBegin();
	}

	#endregion

	#region Collision Feedback

	[SerializeField]
	private Level[] levels;
	[SerializeField]
	private Level[] bonusLevels;
	[SerializeField]
	private Level[] arcadeLevels;
	/// <summary>
	/// Index of the first arcade level that repeats once the player passes the end of arcadeLevels;
	/// see PhysicalLevelSpawn.
	/// </summary>
	[SerializeField]
	private int arcadeLevelWrap;

	/// <summary>
	/// Seconds a bit combo survives after the last bit; Update counts bitComboTimer down against
	/// it.
	/// </summary>
	public const float bitComboDuration = 3.0f;

	/// <summary>
	/// Base points before AddScore applies its doublings.
	/// </summary>
	public const int scorePerTime = 25;
	public const int scorePerEnemy = 50;
	public const int scorePerBit = 50;
	public const int scorePerCoin = 1;
	public const int scorePerFruit = 50;
	public const int scorePerLetter = 50;
	public const int scorePerPowerup = 50;
	public const int scoreForAllBits = 0;
	public const int scoreForAllFruit = 500;
	public const int scoreForAllLetters = 500;

	public const int coinsForAllLetters = 10;

	/// <summary>
	/// Must hold five entries, because localLevel in PhysicalLevelSpawn ranges from 0 to 4.
	/// </summary>
	public readonly static int[] arcadeLevelOrder = new int[] { 0, 1, 2, 3, 4 };

	[Header("Prefabs")]
	[SerializeField] private PopUpText scoreTextPrefab;
	[SerializeField] private PopUpText bonusTimePrefab;
	[Header("Audio")]
	[SerializeField] private AudioSource audioSourceBitCombo;
	[SerializeField] private AudioClip audioBitCombo;
	[SerializeField] private AudioClip audioBitComboMax;
	[SerializeField] private AudioClip audioTimeBonus;
	[SerializeField] private AudioClip audioLevelTransition;
	[SerializeField] private AudioClip audioError;
	[SerializeField] private AudioClip ShieldPowerUpClip;
	[Header("UI")]
	[SerializeField] private LevelComplete levelComplete;
	[SerializeField] private PowerUpRunningOut powerupRunningOut;
	public LevelTimer levelTimer;
	[SerializeField] private tk2dTextMesh completeText;
	[SerializeField] private tk2dTextMesh getreadyText;
	[SerializeField] private PopUpPanel GameStartPopUp;
	[SerializeField] private AchievementPopUp AchievementPanel;
	[SerializeField] private TutorialController TutorialController;

	[Header("Particle Systems")]
	[SerializeField]
	private ParticleSystem detonateParticles;
	public LevelController levelController;
	public SessionStats sessionStats;

	/// <summary>
	/// Reset to bitComboDuration on each bit; when it falls below zero, Update clears the combo.
	/// </summary>
	private float bitComboTimer;

	#endregion

	#region Other Stuff

	/// <summary>
	/// Returns without spending anything when there is no player, the player cannot move, no
	/// enemies remain, or no detonators are left (that last case plays the error sound). Otherwise
	/// it spends one detonator, kills all enemies, schedules a fresh powerup in 8 seconds, and
	/// plays the detonate music for 0.35 seconds.
	/// </summary>
	public void ApplyDetonator()
	{
		if (LevelController.Instance.Player == null)
		{
			return;
		}

		if (!LevelController.Instance.Player.CanMove)
		{
			return;
		}

		if (LevelController.Instance.NumEnemies == 0)
		{
			return;
		}

		if (UserDetails.playerdetails.amountOfDetonators < 1)
		{
			if (UserDetails.AudioOn && audioError)
			{
				AudioSource.PlayClipAtPoint(audioError, Vector3.zero);
			}
			return;
		}

		// Ends a running powerup and its bar before the player's powerup is overwritten with
		// Detonate.
		if (LevelController.Instance.Player.IsPoweredUp)
		{
			LevelController.Instance.Player.ResetPowerup();
			powerupRunningOut.ClearBar();
		}

		UserDetails.playerdetails.amountOfDetonators--;
		levelController.ClearPowerups();
		levelController.SpawnPowerupDelayed(8.0f);
		levelController.Player.CurrentPowerup = Powerup.ePowerupType.Detonate;
		levelController.KillEnemies();

		var ps = Instantiate(detonateParticles);
		ps.transform.position = levelController.Player.transform.position;

		var music = MusicManager.Instance;
		if (music != null)
		{
			music.PlayPowerUp(music.DetonateClip);
			Timer.In(0.35f, () =>
			{
				music.StopPowerUp();
			});
		}
	}
	#endregion

	#region Level End Behaviours

	/// <summary>
	/// Set by the first of Victory or Failure so that only one end sequence runs per level;
	/// SpawnLevel and SpawnBonusLevel clear it.
	/// </summary>
	bool endConditionsMet;

	/// <summary>
	/// Uses realtime waits, so the sequence keeps its pacing even if Time.timeScale is zero.
	/// </summary>
	IEnumerator Failure()
	{
		if (endConditionsMet)
		{
			yield break;
		}

		endConditionsMet = true;
		if(OnRoundEnd != null)
			OnRoundEnd();
		powerupRunningOut.ClearBar();

		MenuManager.Instance.MenuState = MenuManager.State.InGame_RoundEnd;

		getreadyText.gameObject.SetActive(false);
		yield return new WaitForSecondsRealtime(0.5f);

		MusicManager.Instance.PlayFailure();
		yield return new WaitForSecondsRealtime(0.5f);

		levelComplete.SetupLevelCompleteScreen(false);
		MenuManager.Instance.MenuState = MenuManager.State.LevelComplete;

		// The achievement panel is shown only outside arcade mode.
		if (!UserDetails.ARCADEMODE)
		{
			AchievementPanel.Show();
		}
	}

	/// <summary>
	/// Freezes and shows the timer, announces completion, then converts leftover time into score.
	/// It ends by chaining to the next arcade level or opening the level complete screen.
	/// </summary>
	IEnumerator Victory()
	{
		if (endConditionsMet)
		{
			yield break;
		}

		endConditionsMet = true;

        if (OnRoundEnd != null)
            OnRoundEnd();
        

		levelTimer.gameObject.SetActive(true);
		levelTimer.Stablise();

		powerupRunningOut.ClearBar();

		completeText.gameObject.SetActive(true);
		completeText.text = (sessionStats.isBonusLevel) ? "BONUS COMPLETE!" : "PUZZLE COMPLETE!";

		MenuManager.Instance.MenuState = MenuManager.State.InGame_RoundEnd;

		yield return new WaitForSecondsRealtime(0.5f);
		MusicManager.Instance.PlayVictory();
		yield return new WaitForSecondsRealtime(1.75f);

		completeText.text = "BONUS!";

		if(UserDetails.ARCADEMODE)
		{
			// Advanced before the countdown, because the next arcade spawn reads ArcadeLevel.
			UserDetails.ArcadeLevel++;

			int time = (int)levelTimer.GameTimer;
			// Whole seconds kept for the Time objective in ObjectiveStatusChecker.
			sessionStats.timeLeft = (int)levelTimer.GameTimer;
			// Each remaining second adds scorePerTime with no popup, one tick per 0.035s. Example:
			// 12 seconds gives 12 × 25 = 300 before doublings.
			while (time > 0)
			{
				time--;
				levelTimer.ForceSetTime(time);
				AddScore(scorePerTime, false);
				if (UserDetails.AudioOn)
				{
					AudioSource.PlayClipAtPoint(audioTimeBonus, Vector3.zero);
				}
				yield return new WaitForSecondsRealtime(0.035f);
			}
		}
		else if (!Instance.sessionStats.isBonusLevel)
		{
			int time = (int)levelTimer.GameTimer;
			sessionStats.timeLeft = (int)levelTimer.GameTimer;
			sessionStats.allTilesPainted = levelController.CheckAllTilesTouched();
			// Story levels tick at 0.1s and slow to 0.2s for the final five ticks. Bonus levels
			// skip the time bonus entirely.
			while (time > 0)
			{
				time--;
				levelTimer.ForceSetTime(time);
				AddScore(scorePerTime, false);
				if (UserDetails.AudioOn)
				{
					AudioSource.PlayClipAtPoint(audioTimeBonus, Vector3.zero);
				}
				yield return new WaitForSecondsRealtime((time < 5) ? 0.2f : 0.1f);
			}
		}
		levelTimer.gameObject.SetActive(false);
		completeText.gameObject.SetActive(false);
		
		// Go to next level
		if (UserDetails.ARCADEMODE)
		{
			int nextlevel = CurrentLevel + 1;
			if(nextlevel > arcadeLevels.Length - 1)
			{
				nextlevel = 0;
			}
			MenuManager.Instance.MenuState = MenuManager.State.InGame_Active;
			SpawnLevel(nextlevel, true);
		}
		else
		{
			levelComplete.SetupLevelCompleteScreen();
			MenuManager.Instance.MenuState = MenuManager.State.LevelComplete;
		}
	}
	#endregion

	#region Observable Events

	private void OnLevelDespawning()
	{
	}

	private void OnLevelSpawned()
	{
	}

	/// <summary>
	/// scoreForAllBits is 0, so this AddScore call adds nothing.
	/// </summary>
	private void OnAllBitsCollected()
	{
		AddScore(scoreForAllBits, false);

		UserDetails.Instance.NotFirstPlayThrough();

		StartCoroutine(Victory());
	}

	/// <summary>
	/// On bonus levels death ends the round as a victory. Otherwise the menu enters the continue
	/// state, and failure comes only through StartFailure.
	/// </summary>
	private void OnPlayerKilled(Player player)
	{
		if (sessionStats.isBonusLevel)
		{
			StartCoroutine(Victory());
		}
		else
		{
			MenuManager.Instance.MenuState = MenuManager.State.InGame_Continue;
		}
	}

	/// <summary>
	/// Stabilises the timer before the failure sequence runs.
	/// </summary>
	public void StartFailure()
	{
		levelTimer.Stablise();
		StartCoroutine(Failure());
	}

	/// <summary>
	/// A new player waits for input; OnPlayerReceivedInput then raises OnRoundBegin.
	/// </summary>
	private void OnPlayerSpawned(Player player)
	{
		player.WaitingForInput = true;
	}

	private void OnPlayerReceivedInput(Player player)
	{
		if(OnRoundBegin != null)
			OnRoundBegin();
	}

	private void OnAllFruitsCollected()
	{
		StartCoroutine(DelayedPoints(scoreForAllFruit, 0.75f));
	}

	/// <summary>
	/// wordComplete satisfies the Word objective. The coins are added at once, while the points
	/// arrive after 0.75 seconds.
	/// </summary>
	private void OnAllLettersCollected()
	{
		sessionStats.wordComplete = true;
		UserDetails.Instance.AddCoins(coinsForAllLetters);
	    StartCoroutine(DelayedPoints(scoreForAllLetters, 0.75f));
	}

    /// <summary>
    /// Uses scaled WaitForSeconds, unlike the end-of-round coroutines, so a zero timeScale holds
    /// these back.
    /// </summary>
    IEnumerator DelayedPoints(int points, float delay)
    {
        yield return new WaitForSeconds(delay);
        AddScore(points);
    }

    IEnumerator DelayedFeedback(string text, float delay, Vector3 position)
    {
        yield return new WaitForSeconds(delay);
        PopUpText scoreText = Instantiate(bonusTimePrefab);
        scoreText.transform.position = position;
        scoreText.SetText(text);
    }


    private void OnEnemyKilled(Enemy enemy)
	{
		sessionStats.enemiesKilled++;
		if (enemy is CoinThief)
		{
			// Feeds the CatchCoinThief objective.
			sessionStats.coinsThiefsKilled++;
		}
		AddScore(scorePerEnemy);
	}

	/// <summary>
	/// Each bit collected within bitComboDuration of the previous one raises the combo, and points
	/// are 50 × combo (the third in a row scores 150 before doublings). At exactly combo 8 the max
	/// clip plays, and the timer increase and "+1" popup are skipped. For any other combo the pitch
	/// is 0.9 + 0.1 × combo, so combo 3 plays at 1.2.
	/// </summary>
	private void OnBitCollected(Bit bit)
	{
		sessionStats.bitsCollected++;
		sessionStats.bitCombo++;
		AddScore(scorePerBit * sessionStats.bitCombo);

		cloudController.StartCycle(0.125f);

		bitComboTimer = bitComboDuration;

		if (sessionStats.bitCombo == 8)
		{
			if (UserDetails.AudioOn)
			{
				AudioSource.PlayClipAtPoint(audioBitComboMax, Vector3.zero);
			}
		}
		else
		{
			audioSourceBitCombo.pitch = 0.9f + sessionStats.bitCombo * 0.1f;
			if (UserDetails.AudioOn)
			{
				audioSourceBitCombo.PlayOneShot(audioBitCombo);
				
			}
			levelTimer.Increase();
			var player = levelController.Player;
			if (player != null)
				StartCoroutine(DelayedFeedback("+1", 0.75f, player.transform.position + scoreTextOffset));
		}
	}

	/// <summary>
	/// The player's wallet gets AddCoins(1), while the session and arcade totals count
	/// CoinMultiplier().
	/// </summary>
	private void OnCoinCollected(Coin coin)
	{
		UserDetails.Instance.AddCoins(1);
		var multiplier = UserDetails.Instance.CoinMultiplier();
		sessionStats.coinsCollected += multiplier;
		if (UserDetails.ARCADEMODE)
		{
			UserDetails.ArcadeCoins += multiplier;
		}
		AddScore(scorePerCoin);
	}

	/// <summary>
	/// Fruit points grow with the per-level count: 50, 100, 150 and so on, reset by
	/// PhysicalLevelSpawn.
	/// </summary>
	private void OnFruitCollected(Fruit fruit)
	{
		sessionStats.fruitsCollected++;
		if(UserDetails.ARCADEMODE)
		{
			UserDetails.ArcadeFruit++;
		}
		AddScore(scorePerFruit * sessionStats.fruitsCollected);
	}

	private void OnLetterCollected(Letter letter)
	{
		sessionStats.lettersCollected++;
		if (UserDetails.ARCADEMODE)
		{
			UserDetails.ArcadeLetters++;
		}
		AddScore(scorePerLetter);
	}

	/// <summary>
	/// Shield pickups give no points. A Timer powerup pauses the level timer for that powerup's
	/// duration.
	/// </summary>
	private void OnPowerupCollected(Powerup powerup)
	{
		sessionStats.powerupsCollected++;
		if (powerup.PowerupType != Powerup.ePowerupType.Shield)
		{
			AddScore(scorePerPowerup);
		}

		powerupRunningOut.DisplayBar(powerup.PowerupType);

		switch (powerup.PowerupType)
		{
			case Powerup.ePowerupType.Timer:
				levelTimer.PauseTimer(Powerup.GetPowerupDuration(powerup.PowerupType));
				break;
		}


	}

	#endregion

	#region Level Display


	/// <summary>
	/// The character DoubleScore bonus and the Score powerup stack, so 50 can become 200. The same
	/// doubled value goes to the session score, the arcade score and the popup.
	/// </summary>
	public void AddScore(int scoreToAdd, bool display = true)
	{
		var charManager = CharacterManager.Instance;
		if (charManager != null && charManager.CurrentBonus == CharacterManager.CharacterBonus.DoubleScore)
		{
			scoreToAdd *= 2;
		}
		var player = levelController.Player;
		if (player != null && player.CurrentPowerup == Powerup.ePowerupType.Score)
		{
			scoreToAdd *= 2;
		}
		sessionStats.score += scoreToAdd;
		if (UserDetails.ARCADEMODE)
		{
			UserDetails.ArcadeScore += scoreToAdd;

			// The jingle call is made on every score gain while the arcade score is above the
			// stored highscore.
			if (UserDetails.ArcadeScore > UserDetails.playerdetails.ArcadeHighscore)
			{
			    MusicManager.Instance.PlayHighscoresJingle();
            }
		}
		if (display && player != null)
		{
			PopUpText scoreText = Instantiate(scoreTextPrefab);
			scoreText.transform.position = player.transform.position + scoreTextOffset;
			scoreText.SetText(string.Format("+{0}", scoreToAdd));
		}
	}

	public tk2dTextMesh LevelText;
	#endregion

	#region Monobehaviour

	/// <summary>
	/// LevelController is guaranteed by RequireComponent. The events are static, so OnDestroy must
	/// remove exactly these handlers, or a destroyed manager would keep receiving them.
	/// </summary>
	private void Awake()
	{
		levelController = GetComponent<LevelController>();
		instance = this;
		CurrentLevel = -1;
		LevelController.OnLevelDespawning += OnLevelDespawning;
		LevelController.OnLevelSpawned += OnLevelSpawned;
		LevelController.OnAllBitsCollected += OnAllBitsCollected;
		LevelController.OnAllFruitsCollected += OnAllFruitsCollected;
		LevelController.OnAllLettersCollected += OnAllLettersCollected;
		Player.OnPlayerKilled += OnPlayerKilled;
		Player.OnPlayerSpawned += OnPlayerSpawned;
		Player.OnPlayerReceivedInput += OnPlayerReceivedInput;

		Enemy.OnEnemyKilled += OnEnemyKilled;
		Bit.OnBitCollected += OnBitCollected;
		Coin.OnCoinCollected += OnCoinCollected;
		Fruit.OnFruitCollected += OnFruitCollected;
		Letter.OnLetterCollected += OnLetterCollected;
		Powerup.OnPowerupCollected += OnPowerupCollected;
	}

	private void OnDestroy()
	{
		LevelController.OnLevelDespawning -= OnLevelDespawning;
		LevelController.OnLevelSpawned -= OnLevelSpawned;
		LevelController.OnAllBitsCollected -= OnAllBitsCollected;
		LevelController.OnAllFruitsCollected -= OnAllFruitsCollected;
		LevelController.OnAllLettersCollected -= OnAllLettersCollected;
		Player.OnPlayerKilled -= OnPlayerKilled;
		Player.OnPlayerSpawned -= OnPlayerSpawned;
		Player.OnPlayerReceivedInput -= OnPlayerReceivedInput;

		Enemy.OnEnemyKilled -= OnEnemyKilled;
		Bit.OnBitCollected -= OnBitCollected;
		Coin.OnCoinCollected -= OnCoinCollected;
		Fruit.OnFruitCollected -= OnFruitCollected;
		Letter.OnLetterCollected -= OnLetterCollected;
		Powerup.OnPowerupCollected -= OnPowerupCollected;
	}

    private void SetGo()
    {
        getreadyText.text = "GO!";
        getreadyText.gameObject.SetActive(true);
    }

    private void SetGetReady()
    {
        getreadyText.text = "GET READY!";
        getreadyText.gameObject.SetActive(true);
    }

	/// <summary>
	/// Each frame this decays the bit combo, hides the get-ready text once the player moves or the
	/// menu leaves pre-game and active play, rescales for the aspect ratio, and refreshes the level
	/// label. Pressing T logs the names of the clips currently playing.
	/// </summary>
	private void Update()
	{
		
		if (Input.GetKeyDown(KeyCode.T))
		{
			AudioSource[] sounds = FindObjectsOfType(typeof(AudioSource)) as AudioSource[];
			foreach (AudioSource sound in sounds)
			{
				if (!sound.isPlaying)
					continue;
				Debug.Log(sound.clip == null ? "none" : sound.clip.name);
			}
		}
		
		bitComboTimer -= Time.deltaTime;
		if (bitComboTimer < 0)
		{
			sessionStats.bitCombo = 0;
		}

		if (UserDetails.PlayerMoved || (MenuManager.Instance.MenuState != MenuManager.State.PreGame_Display && MenuManager.Instance.MenuState != MenuManager.State.InGame_Active))
		{
            getreadyText.gameObject.SetActive(false);

			if (sessionStats.isBonusLevel && CurrentLevel >= 0)
			{
				// Stamps the bonus level with a time 86400 seconds (24 hours) from now, in UTC.
				// This write repeats every frame while the condition holds.
				UserDetails.playerdetails.bonusLevelTimes[CurrentLevel] = DateTime.UtcNow.AddSeconds(60 * 60 * 24);
			}
		}
		// Height over width below 1.34 (landscape or near 4:3) scales to 0.8. A tall portrait
		// screen such as 2436×1125 (ratio about 2.17) keeps full size.
		if (((float)Screen.height / Screen.width) < 1.34f)
		{
			transform.localScale = new Vector3(0.8f, 0.8f, 0.8f);
		}
		else
		{
			transform.localScale = Vector3.one;
		}

		if(UserDetails.ARCADEMODE)
		{
			LevelText.text = "LEVEL " + (UserDetails.ArcadeLevel + 1);
		}
		else
		{
			if (Instance.sessionStats.isBonusLevel)
			{
				LevelText.text = "BONUS LEVEL " + (CurrentLevel + 1);
			}
			else
			{
				LevelText.text = "LEVEL " + (CurrentLevel + 1);
			}
		}
	}
	#endregion

	/// <summary>
	/// Resets arcade progress and sets PreGame_Display, so that Begin will accept the start. It
	/// then spawns arcade level 0 with fresh stats and opens the start popup.
	/// </summary>
	public void PlayArcade()
	{
        MusicManager.Instance.AlreadyReachedHighScore = false;
        UserDetails.ARCADEMODE = true;
		UserDetails.ArcadeLevel = 0;
		MenuManager.Instance.MenuState = MenuManager.State.PreGame_Display;
		Instance.SpawnLevel(0, true);
		GameStartPopUp.OpenPanelPressed();
	}
}


/// <summary>
/// Maps each objective type to a test on the finished SessionStats.
/// </summary>
public static class ObjectiveStatusChecker
{
    public static bool ObjectiveComplete(Level.ObjectiveData objective, SessionStats sessionStats)
    {
        switch (objective.ObjectiveType)
        {
            case Level.Objective.Word:
                return sessionStats.wordComplete;
            case Level.Objective.Fruits:
                return sessionStats.fruitsCollected >= (int) objective.Data;
            case Level.Objective.ColourIn:
                return sessionStats.allTilesPainted;
            case Level.Objective.Time:
                // timeLeft holds whole seconds, so at least 4.51 means 5 or more, and no continue
                // may have been taken.
                return sessionStats.timeLeft >= 4.51f && !sessionStats.ContinueTaken;
            case Level.Objective.CatchCoinThief:
                // Strictly greater than Data, so Data 0 needs one coin thief caught.
                return sessionStats.coinsThiefsKilled > objective.Data;
            case Level.Objective.DestroyEnemies:
                return sessionStats.enemiesKilled >= (int) objective.Data;
            case Level.Objective.CoinCollection:
                return sessionStats.coinsCollected >= (int) objective.Data;
            default:
                // Any unrecognised objective type throws rather than counting as met or failed.
                throw new ArgumentOutOfRangeException("objectiveType", objective,
                    "Objective Status checker didn't recognise the objective type.");
        }
    }
}
