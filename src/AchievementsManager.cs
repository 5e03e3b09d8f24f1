/*
 * Tracks an ordered list of forty achievement goals in arcade mode, counts gameplay events against
 * whichever goal is active, and saves each goal's progress and flags to PlayerPrefs. A single
 * persistent instance fills the static list, loads saved state, and then subscribes to the enemy,
 * bit, coin, fruit and powerup events. Each event calls AddProgress with an action/item pair,
 * which advances the active goal only when both strings match. The active index is recomputed from
 * the claimed flags, and every getter indexes the list with it. State is saved on each progress
 * call and on pause or quit.
 */
using System;
using System.Collections.Generic;
using UnityEngine;



public class AchievementsManager : MonoBehaviour
{
    /// <summary>
    /// The list is static, so all instances share it. It is filled by PopulateAchievements in the
    /// Awake of the instance that survives. The getters assume it is not empty.
    /// </summary>
    public static List<Achievement> AchievementsList = new List<Achievement>();

    /// <summary>
    /// This is the position of the goal that events advance and the popup displays.
    /// ActiveAchievement keeps it between 0 and Count - 1.
    /// </summary>
    public int ActiveAchievementIndex;


    private static AchievementsManager instance = null;

    public static AchievementsManager Instance
    {
        get
        {
            return instance;
        }
    }
    /// <summary>
    /// Each handler ignores its event argument and passes only its action/item pair. These strings
    /// must match the ones used in PopulateAchievements exactly.
    /// </summary>
    void OnEnemyKilled(Enemy enemy)
    {
        Instance.AddProgress("DEFEAT", "ENEMIES");
    }

    void OnBitCollected(Bit bit)
    {
        Instance.AddProgress("COLLECT", "PIECES");
    }

    void OnCoinCollected(Coin coin)
    {
        Instance.AddProgress("COLLECT", "COINS");
    }

    void OnFruitCollect(Fruit fruit)
    {
        Instance.AddProgress("COLLECT", "FRUIT");
    }

    void OnPowerupCollected(Powerup powerup)
    {
        Instance.AddProgress("COLLECT", "POWERUPS");
    }


    void Awake()
    {
        // A second manager destroys its own object and returns before populating or subscribing,
        // so its Awake neither adds to the list nor subscribes to any event.
        if (instance != null && instance != this)
        {
            Destroy(this.gameObject);
            return;
        }
        else
        {
            instance = this;
        }
        // The object is detached from its parent because DontDestroyOnLoad applies only to root
        // objects.
        transform.parent = null;
        DontDestroyOnLoad(this.gameObject);


        // The list must be filled before LoadGameProgress, which looks up saved values by each
        // goal's Name and then sets the active index.
        PopulateAchievements();
        LoadGameProgress();

        // Subscribing after loading ensures no event adds progress before the saved state is
        // restored.
        Enemy.OnEnemyKilled += OnEnemyKilled;
        Bit.OnBitCollected += OnBitCollected;
        Coin.OnCoinCollected += OnCoinCollected;
        Fruit.OnFruitCollected += OnFruitCollect;
        Powerup.OnPowerupCollected += OnPowerupCollected;
    }

    private void OnDestroy()
    {
        Enemy.OnEnemyKilled -= OnEnemyKilled;
        Bit.OnBitCollected -= OnBitCollected;
        Coin.OnCoinCollected -= OnCoinCollected;
        Fruit.OnFruitCollected -= OnFruitCollect;
        Powerup.OnPowerupCollected -= OnPowerupCollected;
    }
    /// <summary>
    /// This fires both when the app pauses and when it resumes, and progress is saved in both
    /// cases.
    /// </summary>
    void OnApplicationPause(bool pauseStatus)
    {
        SaveGameProgress();
    }

    void OnApplicationQuit()
    {
        SaveGameProgress();
    }

    public void SaveGameProgress()
    {
        {
            foreach (Achievement achievement in AchievementsList)
            {
                // Each goal uses three keys built from its Name: the name itself holds progress as
                // an int, and Name + "Achieved" and Name + "Claimed" hold "True" or "False". Names
                // must therefore be unique.
                PlayerPrefs.SetInt(achievement.Name, achievement.Progress);
                if (achievement.Achieved)
                {
                    PlayerPrefs.SetString(achievement.Name + "Achieved", "True");
                }
                else
                {
                    PlayerPrefs.SetString(achievement.Name + "Achieved", "False");
                }
                if (achievement.Claimed)
                {
                    PlayerPrefs.SetString(achievement.Name + "Claimed", "True");
                }
                else
                {
                    PlayerPrefs.SetString(achievement.Name + "Claimed", "False");
                }
            }
        }
    }


    

    public void LoadGameProgress()
    {
        {
            foreach (Achievement achievement in AchievementsList)
            {
                // A missing key leaves the field at its default, so a first run starts every goal
                // at 0 progress, not achieved and not claimed. Any stored string other than "True"
                // is read as false.
                if (PlayerPrefs.HasKey(achievement.Name))
                {
                    achievement.Progress = PlayerPrefs.GetInt(achievement.Name);
                }
                if (PlayerPrefs.HasKey(achievement.Name + "Achieved"))
                {
                    string ach = PlayerPrefs.GetString(achievement.Name + "Achieved");
                    if (ach == "True")
                    {
                        achievement.Achieved = true;
                    }
                    else
                    {
                        achievement.Achieved = false;
                    }
                }
                if (PlayerPrefs.HasKey(achievement.Name + "Claimed"))
                {
                    string claim = PlayerPrefs.GetString(achievement.Name + "Claimed");
                    if (claim == "True")
                    {
                        achievement.Claimed = true;
                    }
                    else
                    {
                        achievement.Claimed = false;
                    }
                }
            }
        }
        // The index is computed after loading because it depends on the restored Claimed flags.
        ActiveAchievement();
    }

    public void PopulateAchievements()
    {
        


        // There are eight tiers of five goals each, one each for coins, fruit, pieces, powerups
        // and enemies. Rewards rise by tier from 5 to 150, and each name doubles as a PlayerPrefs
        // key.
        AchievementsList.Add(AddAchievement("NAME1", "COLLECT", 1, "COINS", 5, "COLLECTED"));
        AchievementsList.Add(AddAchievement("NAME2", "COLLECT", 1, "FRUIT", 5, "COLLECTED"));
        AchievementsList.Add(AddAchievement("NAME3", "COLLECT", 8, "PIECES", 5, "COLLECTED"));
        AchievementsList.Add(AddAchievement("NAME5", "COLLECT", 2, "POWERUPS", 5, "COLLECTED"));
        AchievementsList.Add(AddAchievement("NAME6", "DEFEAT", 2, "ENEMIES", 5, "DEFEATED"));

        AchievementsList.Add(AddAchievement("NAME7", "COLLECT", 4, "COINS", 15, "COLLECTED"));
        AchievementsList.Add(AddAchievement("NAME8", "COLLECT", 2, "FRUIT", 15, "COLLECTED"));
        AchievementsList.Add(AddAchievement("NAME9", "COLLECT", 16, "PIECES", 15, "COLLECTED"));
        AchievementsList.Add(AddAchievement("NAME11", "COLLECT", 4, "POWERUPS", 15, "COLLECTED"));
        AchievementsList.Add(AddAchievement("NAME12", "DEFEAT", 4, "ENEMIES", 15, "DEFEATED"));

        AchievementsList.Add(AddAchievement("NAME13", "COLLECT", 8, "COINS", 25, "COLLECTED"));
        AchievementsList.Add(AddAchievement("NAME14", "COLLECT", 4, "FRUIT", 25, "COLLECTED"));
        AchievementsList.Add(AddAchievement("NAME15", "COLLECT", 32, "PIECES", 25, "COLLECTED"));
        AchievementsList.Add(AddAchievement("NAME17", "COLLECT", 8, "POWERUPS", 25, "COLLECTED"));
        AchievementsList.Add(AddAchievement("NAME18", "DEFEAT", 8, "ENEMIES", 25, "DEFEATED"));

        AchievementsList.Add(AddAchievement("NAME19", "COLLECT", 16, "COINS", 35, "COLLECTED"));
        AchievementsList.Add(AddAchievement("NAME20", "COLLECT", 8, "FRUIT", 35, "COLLECTED"));
        AchievementsList.Add(AddAchievement("NAME21", "COLLECT", 64, "PIECES", 35, "COLLECTED"));
        AchievementsList.Add(AddAchievement("NAME23", "COLLECT", 16, "POWERUPS", 35, "COLLECTED"));
        AchievementsList.Add(AddAchievement("NAME24", "DEFEAT", 16, "ENEMIES", 35, "DEFEATED"));

        AchievementsList.Add(AddAchievement("NAME25", "COLLECT", 32, "COINS", 50, "COLLECTED"));
        AchievementsList.Add(AddAchievement("NAME26", "COLLECT", 16, "FRUIT", 50, "COLLECTED"));
        AchievementsList.Add(AddAchievement("NAME27", "COLLECT", 128, "PIECES", 50, "COLLECTED"));
        AchievementsList.Add(AddAchievement("NAME29", "COLLECT", 32, "POWERUPS", 50, "COLLECTED"));
        AchievementsList.Add(AddAchievement("NAME30", "DEFEAT", 32, "ENEMIES", 50, "DEFEATED"));

        AchievementsList.Add(AddAchievement("NAME31", "COLLECT", 64, "COINS", 75, "COLLECTED"));
        AchievementsList.Add(AddAchievement("NAME32", "COLLECT", 32, "FRUIT", 75, "COLLECTED"));
        AchievementsList.Add(AddAchievement("NAME33", "COLLECT", 128, "PIECES", 75, "COLLECTED"));
        AchievementsList.Add(AddAchievement("NAME35", "COLLECT", 64, "POWERUPS", 75, "COLLECTED"));
        AchievementsList.Add(AddAchievement("NAME36", "DEFEAT", 64, "ENEMIES", 75, "DEFEATED"));

        AchievementsList.Add(AddAchievement("NAME37", "COLLECT", 64, "COINS", 100, "COLLECTED"));
        AchievementsList.Add(AddAchievement("NAME38", "COLLECT", 64, "FRUIT", 100, "COLLECTED"));
        AchievementsList.Add(AddAchievement("NAME39", "COLLECT", 64, "PIECES", 100, "COLLECTED"));
        AchievementsList.Add(AddAchievement("NAME41", "COLLECT", 64, "POWERUPS", 100, "COLLECTED"));
        AchievementsList.Add(AddAchievement("NAME42", "DEFEAT", 64, "ENEMIES", 100, "DEFEATED"));

        AchievementsList.Add(AddAchievement("NAME43", "COLLECT", 128, "COINS", 150, "COLLECTED"));
        AchievementsList.Add(AddAchievement("NAME44", "COLLECT", 128, "FRUIT", 150, "COLLECTED"));
        AchievementsList.Add(AddAchievement("NAME45", "COLLECT", 128, "PIECES", 150, "COLLECTED"));
        AchievementsList.Add(AddAchievement("NAME47", "COLLECT", 128, "POWERUPS", 150, "COLLECTED"));
        AchievementsList.Add(AddAchievement("NAME48", "DEFEAT", 128, "ENEMIES", 150, "DEFEATED"));

    }

    private Achievement AddAchievement(string name, string action, int target, string item, int reward, string completetext)
    {
        return new Achievement() {Name = name, Action = action, Target = target, Item = item, Reward = reward, CompleteText = completetext };
    }

    /// <summary>
    /// This counts goals that are both achieved and claimed, capped at Count - 1 so the index stays
    /// valid. It is a count, not a search, so it equals the first unclaimed position only when the
    /// claimed goals form an unbroken run from the start. For example, with the first three claimed
    /// the index is 3, the powerups goal; with all forty claimed it stays at 39.
    /// </summary>
    public void ActiveAchievement()
    {
        ActiveAchievementIndex = 0;
        foreach (Achievement a in AchievementsList)
        {
            if ((a.Achieved == true) &&  (a.Claimed == true) && ActiveAchievementIndex < AchievementsList.Count - 1)
            {
                ActiveAchievementIndex++;
            }
        }
    }

    public void IncrementAchievementsToNextLevel(bool Increment)
    {
    }

    public void AddProgress(string action, string item, int increment = 1)
    {
        // Outside arcade mode the event is ignored entirely, including the save.
        if (!UserDetails.ARCADEMODE) return;
        // Only the active goal can advance. Events for other pairs still reach the completion
        // check below, which changes nothing unless the active goal has already met its target.
        if ((AchievementsList[ActiveAchievementIndex].Action == action) && (AchievementsList[ActiveAchievementIndex].Item == item))
        {
            AchievementsList[ActiveAchievementIndex].Progress += increment;
        }

        // Progress is capped at Target. With a target of 8 pieces, the eighth piece sets progress
        // to 8 and Achieved to true, and a ninth is clamped back to 8.
        if (AchievementsList[ActiveAchievementIndex].Progress >= AchievementsList[ActiveAchievementIndex].Target)
        {
            AchievementsList[ActiveAchievementIndex].Progress = AchievementsList[ActiveAchievementIndex].Target;
            AchievementsList[ActiveAchievementIndex].Achieved = true;
        }
        // Every call writes all forty goals to PlayerPrefs.
        SaveGameProgress();

    }

    /// <summary>
    /// Marks every goal whose progress has reached its target as achieved. It does not clamp
    /// progress or change Claimed.
    /// </summary>
    public void CheckAllAchieved()
    {
        foreach (Achievement a in AchievementsList)
        {
            if (a.Progress >= a.Target)
            {
                a.Achieved = true;
            }
        }
    }


   
    /// <summary>
    /// Claiming only sets a flag, so the next goal is found by recounting the claimed entries.
    /// </summary>
    public void NextAchievement()
    {
        ActiveAchievement();

        
    }

    public string GetDisplayText()
    {
        // Builds two lines, for example "COLLECT" and then "3/8 PIECES".
        return AchievementsList[ActiveAchievementIndex].Action + "\n" + AchievementsList[ActiveAchievementIndex].Progress + "/" + AchievementsList[ActiveAchievementIndex].Target + " " + AchievementsList[ActiveAchievementIndex].Item;
    }

    public string GetCompletedDisplayText()
    {
        // Target appears on both sides of the slash, for example "COLLECTED" and then "8/8
        // PIECES", whatever the stored progress is.
        return AchievementsList[ActiveAchievementIndex].CompleteText + "\n" + AchievementsList[ActiveAchievementIndex].Target + "/" + AchievementsList[ActiveAchievementIndex].Target + " " +  AchievementsList[ActiveAchievementIndex].Item;
    }

    public bool GetAchieved()
    {
        // True only while the active goal is reached but not yet claimed. This decides whether the
        // popup shows its claim button.
        return AchievementsList[ActiveAchievementIndex].Achieved && !AchievementsList[ActiveAchievementIndex].Claimed;
    }

    public int GetReward()
    {
        return AchievementsList[ActiveAchievementIndex].Reward;
    }

    public void SetClaimed()
    {
        // Only the active entry changes. NextAchievement must be called afterwards to move the
        // index on.
        AchievementsList[ActiveAchievementIndex].Claimed = true;
    }
}
