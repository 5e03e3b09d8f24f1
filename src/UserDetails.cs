/*
 * Keeps the player's saved progress in static fields and moves it between those fields and
 * PlayerPrefs. A single instance survives scene loads: Awake discards duplicates, replaces
 * playerdetails with a fresh Details, loads every saved value and then reads the double-coins
 * flag. SaveGameProgress writes everything back and flushes on pause and quit, so changes made
 * elsewhere to playerdetails only persist when one of those saves runs. Coin, reward and
 * notification helpers update the same playerdetails object, and the reward claims reschedule
 * local notifications from the stored UTC times.
 */
using UnityEngine;
using System;
using AssemblyCSharp;

public class UserDetails : MonoBehaviour
{
	
	/// <summary>
	/// Set by CheckDoubleCoins from the "DOUBLECOINS" key, and by the two purchase/grant methods,
	/// which also write that key.
	/// </summary>
	public static bool DoubleCoins = false;
	
	private static UserDetails _instance;
	
	public static bool AudioOn = true;
	public static bool MusicOn = true;
	
	public static bool PlayerMoved = false;
	public static bool TutorialActive = true;
	
	public static bool TriggeredNotification = false;
	
	public static bool isFirstPlayThrough = true;
	
	public static bool hasShownTutorial = false;
	
	/// <summary>
	/// The arcade fields, the movement and tutorial flags and TriggeredNotification are not read or
	/// written by this class's load and save code.
	/// </summary>
	public static bool ARCADEMODE = false;
	public static int ArcadeScore = 0;
	public static int ArcadeFruit = 0;
	public static int ArcadeCoins = 0;
	public static int ArcadeLetters = 0;
	public static int ArcadeLevel = 0;

	public static int ForcedAdArcadeCount = 0;
	public static int ForcedAdQuestCount = 0;
	
	public static bool DoubleCoinsAdvert = false;
	
	/// <summary>
	/// Returns the cached instance, or else searches the scene for one; the result is null when no
	/// UserDetails exists.
	/// </summary>
	public static UserDetails Instance { get {
			if (_instance != null)
			return _instance;
		_instance = FindObjectOfType<UserDetails>();
	
		return _instance;
}
}

    /// <summary>
    /// Shared by all callers; Awake swaps in a new Details before loading, so references kept from
    /// before Awake point at the old object.
    /// </summary>
    public static Details playerdetails = new Details();
    
    /// <summary>
    /// Each key is copied only if present, so a missing key leaves the default from the fresh
    /// Details. The level arrays need GameManager.Instance, and the notification reset needs
    /// UM_NotificationController.Instance, to exist at this point.
    /// </summary>
    public void LoadGameProgress() 
	{
		
		if(PlayerPrefs.HasKey("Currency"))
		{
			playerdetails.Currency = PlayerPrefs.GetInt("Currency");
		}
		
		if(PlayerPrefs.HasKey("PiggyBank"))
		{
			playerdetails.PiggyBankCoins = PlayerPrefs.GetInt("PiggyBank");
		}
		
		if(PlayerPrefs.HasKey("FreeGatchaRolls"))
		{
			playerdetails.FreeGatchaRolls = PlayerPrefs.GetInt("FreeGatchaRolls");
		}
		if(PlayerPrefs.HasKey("Highscore"))
		{
			playerdetails.Highscore = PlayerPrefs.GetInt("Highscore");
		}
		if(PlayerPrefs.HasKey("HighestLevel"))
		{
			playerdetails.HighestLevel = PlayerPrefs.GetInt("HighestLevel");
		}
		if(PlayerPrefs.HasKey("ArcadeHighscore"))
		{
			playerdetails.ArcadeHighscore = PlayerPrefs.GetInt("ArcadeHighscore");
		}
		if(PlayerPrefs.HasKey("ArcadeHighestLevel"))
		{
			playerdetails.ArcadeHighestLevel = PlayerPrefs.GetInt("ArcadeHighestLevel");
		}
		
		if(PlayerPrefs.HasKey("Detonators"))
		{
			playerdetails.amountOfDetonators = PlayerPrefs.GetInt("Detonators");
		}
		
		if(PlayerPrefs.HasKey("PowerupTimerLevel"))
		{
			playerdetails.PowerupTimerLevel = PlayerPrefs.GetInt("PowerupTimerLevel");
		}
		
		if(PlayerPrefs.HasKey("PowerupRageLevel"))
		{
			playerdetails.PowerupRageLevel = PlayerPrefs.GetInt("PowerupRageLevel");
		}
		
		if(PlayerPrefs.HasKey("PowerupScoreLevel"))
		{
			playerdetails.PowerupScoreLevel = PlayerPrefs.GetInt("PowerupScoreLevel");
		}
		
		if(PlayerPrefs.HasKey("PowerupSpeedLevel"))
		{
			playerdetails.PowerupSpeedLevel = PlayerPrefs.GetInt("PowerupSpeedLevel");
		}
		
		if(PlayerPrefs.HasKey("PowerupShieldLevel"))
		{
			playerdetails.PowerupShieldLevel = PlayerPrefs.GetInt("PowerupShieldLevel");
		}
		MusicOn = PlayerPrefs.GetInt("Music", 1) == 1;
		AudioOn = PlayerPrefs.GetInt("Audio", 1) == 1;
		
		ForcedAdArcadeCount = PlayerPrefs.GetInt("ForcedAdArcadeCount", 0);
		ForcedAdQuestCount = PlayerPrefs.GetInt("ForcedAdQuestCount", 0);
		
		// "FirstPlay" defaults to 1, so a device with no saved data counts as a first play until
		// NotFirstPlayThrough writes 0.
		isFirstPlayThrough = PlayerPrefs.GetInt("FirstPlay", 1) == 1;
		if(isFirstPlayThrough)
		{
			// Raises the stock to at least 3 without lowering it: a saved 1 becomes 3, a saved 5
			// stays 5.
			playerdetails.amountOfDetonators = Mathf.Max(playerdetails.amountOfDetonators, 3);
		}
		hasShownTutorial = PlayerPrefs.HasKey("TutorialShown");
		
		
		if(PlayerPrefs.HasKey("RefillTime"))
		{
			// Times are stored as the string form of DateTime.ToBinary and restored with
			// FromBinary, which keeps the DateTime kind.
			playerdetails.energyRefillTime =  DateTime.FromBinary(long.Parse(PlayerPrefs.GetString("RefillTime")));
		}
		
		if(PlayerPrefs.HasKey("FreeGatchaTime"))
		{
			playerdetails.freeGatchaTime =  DateTime.FromBinary(long.Parse(PlayerPrefs.GetString("FreeGatchaTime")));
		}
		
		// Runs after both reward times are loaded, because it schedules notifications from them.
		ResetRewardNotifications();
		
		LoadLevelStars();
		
		LoadBonusLevelTimers();
		
		if (CharacterManager.Instance)
		{
			CharacterManager.Instance.LoadCharacters();
			CharacterManager.Instance.CheckAchievements();
		}
	}
	
	/// <summary>
	/// Star, score and bonus-score arrays are sized by GameManager.Instance.LevelCount. Indices
	/// with no saved key read as 0.
	/// </summary>
	private void LoadLevelStars()
	{
		int[] levelStars = new int[GameManager.Instance.LevelCount];
		for (int i = 0; i < levelStars.Length; i++)
		{
			levelStars[i] = PlayerPrefs.GetInt(string.Format("LevelStars-{0}", i), 0);
		}
		playerdetails.levelStars = levelStars;
		
		if (PlayerPrefs.HasKey("TotalStars"))
		{
			playerdetails.totalStars = PlayerPrefs.GetInt("TotalStars");
			Debug.Log("SAVED STAR TOTAL - " + playerdetails.totalStars);
		}
		else
		{
			// With no saved total, the total is rebuilt from each level's low three bits, one star
			// per set bit: a stored 5 (binary 101) adds 2 and a stored 7 adds 3.
			for (int i = 0; i < levelStars.Length; i++)
			{
				for (int b = 0; b < 3; b++)
				{
					int bit = 1 << b;
					if ((playerdetails.levelStars[i] & bit) == bit)
						playerdetails.totalStars++;
				}
			}
			Debug.Log("NO TOTAL STAR VALUE - CALCULATED AS + " + playerdetails.totalStars);
		}
		
		int[] levelScores = new int[GameManager.Instance.LevelCount];
		for (int i = 0; i < levelScores.Length; i++)
		{
			levelScores[i] = PlayerPrefs.GetInt(string.Format("levelScores-{0}", i), 0);
		}
		playerdetails.levelScores = levelScores;
		
		int[] bonusScores = new int[GameManager.Instance.LevelCount];
		for (int i = 0; i < bonusScores.Length; i++)
		{
			bonusScores[i] = PlayerPrefs.GetInt(string.Format("bonuslevelScores-{0}", i), 0);
		}
		playerdetails.bonuslevelScores = bonusScores;
	}
	
	/// <summary>
	/// A missing key falls back to the binary form of default(DateTime), so such a slot loads as
	/// that default value.
	/// </summary>
	private void LoadBonusLevelTimers()
	{
		var times = new DateTime[GameManager.Instance.BonusLevelCount];
		for (int i = 0; i < times.Length; i++)
		{
			string key = string.Format("BonusLevelTime-{0}", i);
			string bonusTime;
			var defaultTime = default(DateTime);
			bonusTime = PlayerPrefs.GetString(key, defaultTime.ToBinary().ToString());
			times[i] = DateTime.FromBinary(long.Parse(bonusTime));
		}
		playerdetails.bonusLevelTimes = times;
	}
	
	/// <summary>
	/// Does nothing until an instance has been set, so a call before Awake cannot overwrite saved
	/// data with unloaded defaults.
	/// </summary>
	public void SaveGameProgress() 
	{
		if (_instance == null || playerdetails == null)
		{
			return;
		}
		
        PlayerPrefs.SetInt("Currency", playerdetails.Currency);
		PlayerPrefs.SetInt("PiggyBank", playerdetails.PiggyBankCoins);
		PlayerPrefs.SetInt("FreeGatchaRolls", playerdetails.FreeGatchaRolls);
		PlayerPrefs.SetInt("HighestLevel", playerdetails.HighestLevel);
		PlayerPrefs.SetString("RefillTime", playerdetails.energyRefillTime.ToBinary().ToString());
		PlayerPrefs.SetString("FreeGatchaTime", playerdetails.freeGatchaTime.ToBinary().ToString());
		PlayerPrefs.SetInt("ArcadeHighscore", playerdetails.ArcadeHighscore);
		PlayerPrefs.SetInt("ArcadeHighestLevel", playerdetails.ArcadeHighestLevel);
		
		PlayerPrefs.SetInt("Detonators", playerdetails.amountOfDetonators);
		
		PlayerPrefs.SetInt("PowerupTimerLevel", playerdetails.PowerupTimerLevel);
		PlayerPrefs.SetInt("PowerupRageLevel", playerdetails.PowerupRageLevel);
		PlayerPrefs.SetInt("PowerupScoreLevel", playerdetails.PowerupScoreLevel);
		PlayerPrefs.SetInt("PowerupSpeedLevel", playerdetails.PowerupSpeedLevel);
		PlayerPrefs.SetInt("PowerupShieldLevel", playerdetails.PowerupShieldLevel);
		
		PlayerPrefs.SetInt("Audio", AudioOn ? 1 : 0);
		PlayerPrefs.SetInt("Music", MusicOn ? 1 : 0);
		
		PlayerPrefs.SetInt("ForcedAdArcadeCount", ForcedAdArcadeCount);
		PlayerPrefs.SetInt("ForcedAdQuestCount", ForcedAdQuestCount);
		
		// The level-star, bonus-timer and character saves all run before the single
		// PlayerPrefs.Save at the end.
		SaveLevelStars();
		
		SaveBonusLevelTimers();
		
		if (CharacterManager.Instance)
		{
			CharacterManager.Instance.SaveCharacters();
		}
		
		PlayerPrefs.Save();
	}
	
	/// <summary>
	/// The highscore is not stored as tracked but recomputed as the sum of all level and bonus
	/// scores. For example, level scores 100 and 50 plus a bonus score of 20 give 170, and that sum
	/// replaces playerdetails.Highscore too.
	/// </summary>
	private void SaveLevelStars()
	{
		for (int i = 0; i < playerdetails.levelStars.Length; i++)
		{
			PlayerPrefs.SetInt(string.Format("LevelStars-{0}", i), playerdetails.levelStars[i]);
		}
		PlayerPrefs.SetInt("TotalStars", playerdetails.totalStars);
		
		int total = 0;
		for (int i = 0; i < playerdetails.levelScores.Length; i++)
		{
			PlayerPrefs.SetInt(string.Format("levelScores-{0}", i), playerdetails.levelScores[i]);
			total += playerdetails.levelScores[i];
		}
		for (int i = 0; i < playerdetails.bonuslevelScores.Length; i++)
		{
			PlayerPrefs.SetInt(string.Format("bonuslevelScores-{0}", i), playerdetails.bonuslevelScores[i]);
			total += playerdetails.bonuslevelScores[i];
		}
		PlayerPrefs.SetInt("Highscore", total);
		playerdetails.Highscore = total;
	}
	
	private void SaveBonusLevelTimers()
	{
		for (int i = 0; i < playerdetails.bonusLevelTimes.Length; i++)
		{
			PlayerPrefs.SetString(string.Format("BonusLevelTime-{0}", i), playerdetails.bonusLevelTimes[i].ToBinary().ToString());
		}
	}
	
	public void NotFirstPlayThrough()
	{
		PlayerPrefs.SetInt("FirstPlay", 0);
		isFirstPlayThrough = false;
	}
	
	public void ShownTutorial()
	{
		PlayerPrefs.SetInt("TutorialShown", 1);
		hasShownTutorial = true;
	}
	
	/// <summary>
	/// Marks a named tutorial as seen under its own key; HasSeenTutorial reads the same key,
	/// treating a missing key as unseen.
	/// </summary>
	public static void ShownTutorial(string tutorial)
	{

		PlayerPrefs.SetInt(tutorial, 1);
	}

	public static bool HasSeenTutorial(string tutorial)
	{

		return PlayerPrefs.GetInt(tutorial, 0) == 1;
	}
	
	/// <summary>
	/// Zero or negative amounts throw. When modified is true, each active bonus doubles the amount,
	/// so 10 coins become 40 with both the purchased flag and the character bonus. The currency and
	/// the piggy bank both gain the same amount, each clamped to 0..99999.
	/// </summary>
	public void AddCoins(int coins, bool modified = true)
	{
		if (coins <= 0)
		{
			throw new ArgumentException("Coins must be greater than 0. See `RemoveCoins`");
		}
		
		if (modified)
		{
			if (DoubleCoins)
			{
				coins *= 2;
			}
		
			var manager = CharacterManager.Instance;
			if (manager != null && manager.CurrentBonus == CharacterManager.CharacterBonus.DoubleCoins)
			{
				coins *= 2;
			}
		}
		
		playerdetails.Currency = Mathf.Clamp(playerdetails.Currency + coins, 0, 99999);
		playerdetails.PiggyBankCoins = Mathf.Clamp(playerdetails.PiggyBankCoins + coins, 0, 99999);
	
	}
	
	/// <summary>
	/// Clamps at 0 instead of failing, so removing more than the balance leaves 0; the piggy bank
	/// is not reduced.
	/// </summary>
	public void RemoveCoins(int coins)
	{
		if (coins <= 0)
		{
			throw new ArgumentException("Coins must be greater than 0. See `AddCoins`");
		}
		
		playerdetails.Currency = Mathf.Clamp(playerdetails.Currency - coins, 0, 99999);
	
	}
	
	/// <summary>
	/// Writes the key immediately, but it is only flushed to disk by the next PlayerPrefs.Save.
	/// </summary>
	public void ResetPiggyBank()
	{
		playerdetails.PiggyBankCoins = 0;
		PlayerPrefs.SetInt("PiggyBank", playerdetails.PiggyBankCoins);
	}
	
	public void PurchasedDoubleCoins()
	{
		PlayerPrefs.SetInt("DOUBLECOINS", 1);
		DoubleCoins = true;
	}
	
	public void GiveDoubleCoins()
	{
		PlayerPrefs.SetInt("DOUBLECOINS", 1);
		DoubleCoins = true;
		
		AnalyticsHelper.Instance.Event("Give_Double_Coins");
	}
	
	public void CheckDoubleCoins()
	{
		DoubleCoins = PlayerPrefs.GetInt("DOUBLECOINS", 0) == 1;
	}
	
	/// <summary>
	/// Uses the same two checks as AddCoins, so the result is 1, 2 or 4.
	/// </summary>
	public int CoinMultiplier()
	{
		int multiplier = 1;
		
		if (DoubleCoins)
		{
			multiplier *= 2;
		}
	
		var manager = CharacterManager.Instance;
		if (manager != null && manager.CurrentBonus == CharacterManager.CharacterBonus.DoubleCoins)
		{
			multiplier *= 2;
		}
		
		return multiplier;
	}
	
	/// <summary>
	/// Refuses while the stored UTC time is still ahead. On success the next claim is set 4 hours
	/// (14400 s) later and the notifications are rebuilt.
	/// </summary>
	public bool ClaimReward()
	{
		if (DateTime.UtcNow < playerdetails.energyRefillTime)
			return false;
		
		playerdetails.energyRefillTime = DateTime.UtcNow.AddSeconds(4 * 60 * 60);
		
		ResetRewardNotifications();
		return true;
	}
	
	public bool ClaimFreeGatcha()
	{
		if (DateTime.UtcNow < playerdetails.freeGatchaTime)
			return false;
			
		// 12 hours, that is 43200 s.
		playerdetails.freeGatchaTime = DateTime.UtcNow.AddSeconds(12 * 60 * 60);
			
		ResetRewardNotifications();
		return true;
	}
	
	/// <summary>
	/// Cancels all pending local notifications and schedules one for each reward still waiting. The
	/// delay is rounded up, so 10.2 seconds left schedules at 11.
	/// </summary>
	private void ResetRewardNotifications()
	{
		UM_NotificationController.Instance.CancelAllLocalNotifications();
		
		if (DateTime.UtcNow < playerdetails.energyRefillTime)
		{
			int seconds = Mathf.CeilToInt((float)(playerdetails.energyRefillTime - DateTime.UtcNow).TotalSeconds);
			UM_NotificationController.Instance.ScheduleLocalNotification("Short Fused!", "Your Bonus Boom is ready!", seconds);
		}
		
		if (DateTime.UtcNow < playerdetails.freeGatchaTime)
		{
			int seconds = Mathf.CeilToInt((float)(playerdetails.freeGatchaTime - DateTime.UtcNow).TotalSeconds);
			UM_NotificationController.Instance.ScheduleLocalNotification("Short Fused!", "Your Prize is ready!", seconds);
		}
	}
    
    
    
    void Awake()
	{
		// Our Logic to Make Sure we only have ONE Manager
		if(_instance != null && _instance != this) 
		{
			// A second copy removes its whole GameObject and skips loading, so only the first
			// instance ever loads data.
			Destroy(this.gameObject);
			return;
      	} 
      	else 
      	{
			_instance = this;
      	}
      	
      	// Our Logic to Make Sure we don't get destroyed at the start of games.
		transform.parent = null;
		DontDestroyOnLoad(gameObject);
		
		playerdetails = new Details();
		
		LoadGameProgress();
		
		// Runs after loading because LoadGameProgress does not read the "DOUBLECOINS" key.
		CheckDoubleCoins();
	}
	
	/// <summary>
	/// Runs on both pause and resume, since the flag is ignored.
	/// </summary>
	void OnApplicationPause(bool loseFocus)
	{
		SaveGameProgress();
	}
	
	void OnApplicationQuit()
	{
		SaveGameProgress();
	}
	
	
	/// <summary>
	/// Out-of-range levels return 0 instead of throwing.
	/// </summary>
	public static int GetLevelScore(int level)
	{
		var levelScores = playerdetails.levelScores;
		if (level >= 0 && level < levelScores.Length)
		{
			return levelScores[level];
		}
		return 0;
	}
	
	public static void SetLevelScore(int level, int score)
	{
		var levelScores = playerdetails.levelScores;
		if (level >= 0 && level < levelScores.Length)
		{
			// Keeps the best score and never goes below 0: an existing 120 with a new 90 stays
			// 120, and a new -5 on an empty slot stays 0. Out-of-range levels are ignored.
			levelScores[level] = Mathf.Max(0, levelScores[level], score);
		}
	}

}
