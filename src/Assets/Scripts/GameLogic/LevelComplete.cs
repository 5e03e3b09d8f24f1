/*
 * Runs the end-of-round results screen for arcade runs, bonus levels and normal levels. Show may
 * first start a forced rewarded video and return; ForcedAdvertComplete then calls Show again.
 * SetupLevelCompleteScreen fills the screen, writes high scores, stars, highest level and
 * analytics into UserDetails, and picks which button group is visible. DoubleCheckPrevention and
 * CheckedForcedAd are reset only by Hide, so results and ad counters are processed once per
 * showing, while AlreadyShown lets a later Show rebuild the screen from the stored Complete flag
 * until a button handler clears it. The double-coins reward runs from DoubleCoins through
 * OnRewardVideoComplete and GiveReward to ClaimRewardAnimation.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LevelComplete : MonoBehaviour
{
    [Header("UI Elements")]
    [SerializeField] private Camera mainCamera;
    [SerializeField] private GameObject             arcadeButtons;
    [SerializeField] private GameObject             bonusButtons;
    [SerializeField] private GameObject             completeButtons;
    [SerializeField] private GameObject             failedButtons;
    [SerializeField] private tk2dUIItem             nextButton;
    [SerializeField] private GameObject             DoubleCoinsButton;
    [SerializeField] private GameObject             ClaimedButton;
    [SerializeField] private tk2dTextMesh           coinsText;
    [SerializeField] private tk2dTextMesh           fruitText;
    [SerializeField] private tk2dTextMesh           wordText;
    [SerializeField] private GameObject             NormalDisplay;
    [SerializeField] private GameObject             BonusDisplay;
    [SerializeField] private GameObject             ArcadeDisplay;
    [SerializeField] private tk2dTextMesh           arcadecoins;
    [SerializeField] private tk2dTextMesh           arcadefruit;
    [SerializeField] private tk2dTextMesh           arcadeletters;
    [SerializeField] private tk2dTextMesh           completeText;
    [SerializeField] private tk2dTextMesh           levelText;
    [SerializeField] private tk2dTextMesh           gameOverText;
    [SerializeField] private ScorePulse             HighScorePulse;
    [SerializeField] private ParticleSystem         HighScoreParticles;
    [SerializeField] private GameObject             NoStarsDisplay;
    /// <summary>
    /// Indexed 0 to 2 by objective, and star i matches bit i of the level's levelStars value.
    /// Whether a star GameObject is active is what the code later reads back as "earned".
    /// </summary>
    [SerializeField] private GameObject[]           stars;
    /// <summary>
    /// Parallel to stars: entry i gets a tick or cross sprite from whether stars[i] is active.
    /// </summary>
    [SerializeField] private tk2dSprite[]           objectives;
    [SerializeField] private tk2dTextMesh[]         objectiveText;
    [SerializeField] private PuzzleAnimation        puzzleAnim;
    [SerializeField] private PopUpPanel             GameStartPopUp;
    [SerializeField] private ParticleSystem         CoinParticle;
    [SerializeField] private ParticleSystem         CoinParticle2;
    [SerializeField] private CoinParticleAttractor  coinParticleAttractor;
    [SerializeField] private CoinParticleAttractor  coinParticleAttractor2;
    [SerializeField] private AudioSource            audiosource;
    [SerializeField] private AudioSource            celebrationAudioSource;
    [SerializeField] private GameObject             starGameObject;

    /// <summary>
    /// Guards Show and Hide so that repeated calls do nothing until the state flips.
    /// </summary>
    public bool IsShown
    {
        get;
        private set;
    }

    /// <summary>
    /// Set only in the arcade branch while DoubleCheckPrevention is true, and read afterwards to
    /// decide whether to schedule the celebration.
    /// </summary>
    private bool HighScoreReached;
    /// <summary>
    /// Stored so that Show can rebuild the screen with the same pass or fail outcome when
    /// AlreadyShown is set.
    /// </summary>
    private bool Complete;

    /// <summary>
    /// Tints for the next button: the enabled colour when the next level is playable, the grey one
    /// when it is locked by character.
    /// </summary>
    private static readonly Color k_buttonColorEnabled  = new Color32( 255,  90,  36, 255 );
    private static readonly Color k_buttonColorDisabled = new Color32(  60,  60,  60, 255 );

    // Prevents the results from being processed twice when the screen is set up again for the same round.
    private bool DoubleCheckPrevention = true;

    //START BO-713
    private bool CheckedForcedAd;
    //END BO-713

    //START BO-526
    private bool AlreadyShown;
    //END BO-526

    private bool NextLevelLockedByCharacter;

    /// <summary>
    /// called along with event
    /// </summary>
    /// <param name="success"></param>
    private void ForcedAdvertComplete(bool success)
    {
        // Unsubscribes before calling Show, so the handler fires for this one video only and later
        // rewarded videos don't reopen the screen. The success value is ignored, so the screen
        // appears whether or not the video finished.
        AdsHelper.OnRewardVideoComplete -= ForcedAdvertComplete;

        // CheckedForcedAd is already true at this point, so this call to Show skips the advert
        // check and goes on to display the screen.
        Show();
    }

    /// <summary>
    /// Shows a forced advert before the level complete screen, once per showing and every
    /// number of rounds given by the remote settings. Show() is called again once the video completes.
    /// </summary>
    /// <returns>True if a video is going to be shown</returns>
    private bool CheckForcedAdvert()
    {
        //START BO-713
        if (CheckedForcedAd)
        {
            // A second call during the same showing, such as the one from ForcedAdvertComplete,
            // never counts or shows another advert.
            return false;
        }

        // Set before counting so the round counter advances at most once per showing, even if no
        // video plays.
        CheckedForcedAd = true;
        //END BO-713

        if (UserDetails.ARCADEMODE)
        {
            // The counter lives in UserDetails, so it carries across showings and grows whether or
            // not a video is due.
            UserDetails.ForcedAdArcadeCount++;

            Debug.LogFormat("CheckForcedAdvert: Arcade = {0}/{1}", UserDetails.ForcedAdArcadeCount, RemoteSettings.GetInt("ArcadeForcedAdEvery", -1));

            // A setting of 0, also the default, turns forced ads off. With a setting of 3, the
            // counts 1 and 2 return false and count 3 reaches the threshold.
            int arcadeEvery = RemoteSettings.GetInt("ArcadeForcedAdEvery", 0);
            if (arcadeEvery == 0 || UserDetails.ForcedAdArcadeCount < arcadeEvery)
            {
                return false;
            }

            // If no video is available, the count is not reset. The next showing therefore tries
            // again, for example at count 4 against a setting of 3.
            if (AdsHelper.IsAvailable(AdsHelper.ePlacement.GameOver))
            {
                UserDetails.ForcedAdArcadeCount = 0;

                // Subscribes before ShowVideo so the completion callback can reach
                // ForcedAdvertComplete.
                AdsHelper.OnRewardVideoComplete += ForcedAdvertComplete;
                AdsHelper.ShowVideo(AdsHelper.ePlacement.GameOver);

                // True makes Show return straight away and wait for the video to end.
                return true;
            }
        }
        else
        {
            // Quest play keeps its own counter and remote setting but otherwise follows the same
            // rules as the arcade branch above.
            UserDetails.ForcedAdQuestCount++;

            Debug.LogFormat("CheckForcedAdvert: Quest = {0}/{1}", UserDetails.ForcedAdQuestCount, RemoteSettings.GetInt("QuestForcedAdEvery", -1));

            int questEvery = RemoteSettings.GetInt("QuestForcedAdEvery", 0);
            if (questEvery == 0 || UserDetails.ForcedAdQuestCount < questEvery)
            {
                return false;
            }

            if (AdsHelper.IsAvailable(AdsHelper.ePlacement.GameOver))
            {
                UserDetails.ForcedAdQuestCount = 0;

                AdsHelper.OnRewardVideoComplete += ForcedAdvertComplete;
                AdsHelper.ShowVideo(AdsHelper.ePlacement.GameOver);

                return true;
            }
        }

        // Reached when a video is due but the GameOver placement is not available.
        return false;
    }

    private void Awake()
    {
        // Stays subscribed for the object's lifetime. OnRewardVideoComplete filters out unrelated
        // videos by menu state and the DoubleCoinsAdvert flag.
        AdsHelper.OnRewardVideoComplete += OnRewardVideoComplete;
        // Starts hidden with IsShown false, so the first Show activates the object.
        gameObject.SetActive( false );
    }
    /// <summary>
    /// Hides the level complete UI.
    /// </summary>
    public void Hide()
    {
        // A hidden screen is left untouched, which keeps the flag resets below from running twice.
        if ( !IsShown )
        {
            return;
        }

        IsShown = false;

        // Re-arms per-showing processing, so the next SetupLevelCompleteScreen records results
        // again and the next Show may count toward a forced ad.
        DoubleCheckPrevention = true;
        CheckedForcedAd = false;

        gameObject.SetActive( false );
        // The puzzle animation is switched back on by SetupLevelCompleteScreen for normal levels
        // only.
        puzzleAnim.gameObject.SetActive( false );
        puzzleAnim.enabled = false;
        // Also hides stars 0 to 2, so the next setup rebuilds star visibility from saved
        // levelStars bits and this round's objectives.
        DisableButtons();
    }
    /// <summary>
    /// Shows the level complete UI.
    /// </summary>
    public void Show()
    {
        //START BO-713
        if (CheckForcedAdvert())
        {
            // A forced video is now playing. Show will run again from ForcedAdvertComplete.
            return;
        }
        //END BO-713

        if ( IsShown )
        {
            return;
        }

        IsShown = true;

        gameObject.SetActive( true );
        // Started on every Show. Its 2.75 s wait lets stars turned on during setup be animated.
        StartCoroutine( StarPops() );

        //START BO-526
        if (AlreadyShown)
        {
            // Rebuilds a screen that was set up earlier and not cleared by a button handler,
            // reusing the stored Complete outcome.
            SetupLevelCompleteScreen(Complete);
        }
        //END BO-526
    }
    public void ActivateCompleteButtons()
    {
        arcadeButtons.SetActive( false );
        bonusButtons.SetActive( false );
        completeButtons.SetActive( true );
        failedButtons.SetActive( false );

        // NextLevelLockedByCharacter is set in SetupLevelCompleteScreen just before this method
        // runs. When it is set, the button loses its collider and colour cycling and turns grey.
        nextButton.GetComponent<Collider>().enabled               = !NextLevelLockedByCharacter;
        nextButton.GetComponent<ColourCycle>().enabled            = !NextLevelLockedByCharacter;
        nextButton.GetComponent<tk2dSlicedSprite>().color         = NextLevelLockedByCharacter ? k_buttonColorDisabled : k_buttonColorEnabled;
    }
    public void ActivateBonusButtons()
    {
        arcadeButtons.SetActive( false );
        bonusButtons.SetActive( true );
        completeButtons.SetActive( false );
        failedButtons.SetActive( false );
        // Claimed stays hidden until GiveReward swaps it in for the double-coins button.
        ClaimedButton.SetActive( false );
    }
    public void ActivateArcadeButtons()
    {
        arcadeButtons.SetActive( true );
        bonusButtons.SetActive( false );
        completeButtons.SetActive( false );
        failedButtons.SetActive( false );
    }
    public void ActivateFailButtons()
    {
        arcadeButtons.SetActive( false );
        bonusButtons.SetActive( false );
        completeButtons.SetActive( false );
        failedButtons.SetActive( true );
    }
    public void DisableButtons()
    {
        arcadeButtons.SetActive( false );
        bonusButtons.SetActive( false );
        completeButtons.SetActive( false );
        failedButtons.SetActive( false );

        // Assumes the stars array has at least three entries.
        stars[ 0 ].SetActive( false );
        stars[ 1 ].SetActive( false );
        stars[ 2 ].SetActive( false );
    }
    /// <summary>
    /// Returns true only when the objective is met this session and its star was not already
    /// showing. As side effects it writes the objective's label and activates the star when the
    /// objective is met.
    /// </summary>
    public bool ObjectiveNotPreviouslyCompleted( SessionStats sessionStats, Level.ObjectiveData objective, GameObject star, tk2dSprite objectiveSprite, tk2dTextMesh objectiveTextMesh )
    {
        // Data is truncated to an int count for the labels.
        int objectiveData = (int)objective.Data;

        bool objectiveCompletedThisRun = false;

        switch ( objective.ObjectiveType )
        {
            case Level.Objective.Word:
                objectiveCompletedThisRun = ObjectiveStatusChecker.ObjectiveComplete(objective, sessionStats);
                objectiveTextMesh.text    = "Make A Word";
                break;
            case Level.Objective.Fruits:
                objectiveCompletedThisRun = ObjectiveStatusChecker.ObjectiveComplete(objective, sessionStats);
                // A count of 1 gives "Collect A Fruit"; 4 gives "Collect 4 Fruits".
                objectiveTextMesh.text    = objectiveData == 1 ? "Collect A Fruit" : String.Format( "Collect {0} Fruits", objectiveData );
                break;
            case Level.Objective.ColourIn:
                objectiveCompletedThisRun = ObjectiveStatusChecker.ObjectiveComplete(objective, sessionStats);
                objectiveTextMesh.text    = "Paint All Tiles";
                break;
            case Level.Objective.Time:
                objectiveCompletedThisRun = ObjectiveStatusChecker.ObjectiveComplete(objective, sessionStats);
                // The label shows the level time minus 5, truncated. A 60 s level reads "Finished
                // In 55 Seconds!".
                var fiveLessThanLevelTime = LevelController.Instance.CurrentLevel.Time - 5;
                objectiveTextMesh.text = String.Format("Finished In {0} Seconds!", (int) fiveLessThanLevelTime);
                break;
            case Level.Objective.CatchCoinThief:
                objectiveCompletedThisRun = ObjectiveStatusChecker.ObjectiveComplete(objective, sessionStats);
                objectiveTextMesh.text    = objectiveData <= 1 ? "Catch A Coin Thief!" : String.Format( "Catch {0} Coin Thieves!", objectiveData );
                break;
            case Level.Objective.DestroyEnemies:
                objectiveCompletedThisRun = ObjectiveStatusChecker.ObjectiveComplete(objective, sessionStats);
                objectiveTextMesh.text    = objectiveData <= 1 ? "Attack An Enemy" : String.Format( "Attack {0} Enemies", objectiveData );
                break;
            case Level.Objective.CoinCollection:
                objectiveCompletedThisRun = ObjectiveStatusChecker.ObjectiveComplete(objective, sessionStats);
                objectiveTextMesh.text    = objectiveData <= 1 ? "Collect A Coin" : String.Format( "Collect {0} Coins", objectiveData );
                break;
            default:
                // Any objective type not listed throws.
                throw new ArgumentOutOfRangeException( "objectiveType", objective, null );
        }

        // We have already worked out the sprite and set it to inactive by default when setting up this level. 
        // If the sprite is already active and this is the first time we are checking the objectives for completion, we dont want to be double giving stars,
        // so we return so that the star does not count towards the overall total
        if ( star.activeSelf )
        {
            return false;
        }

        // The star stays inactive when the objective was not met, so it shows as a cross.
        star.SetActive( objectiveCompletedThisRun );
        return objectiveCompletedThisRun;
    }
    /// <summary>
    /// Show passes the stored Complete value. Other callers default to a completed level.
    /// </summary>
    public void SetupLevelCompleteScreen( bool complete = true )
    {
        Complete = complete;
        // From here on, Show rebuilds this screen until Back, Home, Replay or Next clears the
        // flag.
        AlreadyShown = true;

        var sessionStats = GameManager.Instance.SessionStats;

        if ( UserDetails.ARCADEMODE )
        {
            NormalDisplay.SetActive( false );
            BonusDisplay.SetActive( false );
            ArcadeDisplay.SetActive( true );
            puzzleAnim.gameObject.SetActive( false );

            // Arcade shows the run's running totals rather than this session's stats.
            arcadecoins.text  = UserDetails.ArcadeCoins.ToString();
            arcadefruit.text  = UserDetails.ArcadeFruit.ToString();
            arcadeletters.text = UserDetails.ArcadeLetters.ToString();
            ActivateArcadeButtons();

            //START CHECKERBOARD
            //when a round ends (because of a time running out for the co-op play) the game restarts, which calls this function again.
            if (DoubleCheckPrevention)
            {
                // Strictly greater, so equalling the high score does not count as a new one.
                if (UserDetails.ArcadeScore > UserDetails.playerdetails.ArcadeHighscore)
                {
                    HighScoreReached = true;
                    UserDetails.playerdetails.ArcadeHighscore = UserDetails.ArcadeScore;
                    MusicManager.Instance.PlayHighscoresJingle();
                }
                else
                {
                    HighScoreReached = false;
                    // With no new high score, the pulse is shrunk to 0.8 scale.
                    // HighScoreCelebration is not scheduled.
                    HighScorePulse.transform.localScale = new Vector3(0.8f, 0.8f, 1);
                }
                DoubleCheckPrevention = false;
            }

            //END CHECKERBOARD
            if ( UserDetails.ArcadeLevel > UserDetails.playerdetails.ArcadeHighestLevel )
            {
                // Stores the best arcade level reached. This is a maximum, so repeating it is
                // harmless.
                UserDetails.playerdetails.ArcadeHighestLevel = UserDetails.ArcadeLevel;
            }

            gameOverText.gameObject.SetActive( true );
            gameOverText.text  = "Game\nOver";
            // Level and complete texts are hidden by a clear colour rather than by deactivation.
            levelText.color    = Color.clear;
            completeText.color = Color.clear;

            // This event is outside the DoubleCheckPrevention block, so it is sent each time the
            // arcade screen is set up.
            AnalyticsHelper.Instance.Event("Ended_Arcade", new Dictionary<string, object>
            {
                { "Level", UserDetails.ArcadeLevel },
                { "Score", UserDetails.ArcadeScore }
            });
        }
        else
        {
            // Bonus levels get BonusDisplay and no puzzle. Normal levels get NormalDisplay plus
            // the puzzle.
            NormalDisplay.SetActive( !sessionStats.isBonusLevel );
            BonusDisplay.SetActive( sessionStats.isBonusLevel );
            ArcadeDisplay.SetActive( false );
            puzzleAnim.gameObject.SetActive( !sessionStats.isBonusLevel );
            if ( !sessionStats.isBonusLevel )
            {
                puzzleAnim.enabled = true;
                puzzleAnim.SetPiecesActive( sessionStats.bitColoursCollected );
            }

            if ( sessionStats.isBonusLevel )
            {
                coinsText.text = sessionStats.coinsCollected.ToString();
                fruitText.text = sessionStats.fruitsCollected.ToString();
                wordText.text  = sessionStats.wordCollected;

                // The double-coins offer is shown only when that ad placement is ready.
                DoubleCoinsButton.SetActive(AdsHelper.IsAvailable(AdsHelper.ePlacement.DoubleCoins));

                gameOverText.text = "BONUS";
                gameOverText.gameObject.SetActive(true);
                levelText.color = Color.clear;
                completeText.color = Color.clear;

                AnalyticsHelper.Instance.Event("Ended_Bonus_Level", new Dictionary<string, object>
                {
                    { "Level", sessionStats.level + 1 },
                    { "Coins", sessionStats.coinsCollected }
                });

                ActivateBonusButtons();
            }
            else
            {
                // Level index 0 displays as "Level 1".
                levelText.text  = "Level " + ( sessionStats.level + 1 );
                levelText.color = Color.white;
                gameOverText.gameObject.SetActive( false );

                // Calculate how many stars we have attained
                int overallStarsEarned = 0;

                // Example: a saved levelStars value of 5 (binary 101) turns on stars 0 and 2
                // before this round's objectives are checked.
                for ( int i = 0; i < 3; i++ )
                {
                    var starMask = 1 << i;
                    if ((starMask & UserDetails.playerdetails.levelStars[sessionStats.level]) == starMask)
                    {
                        stars[ i ].SetActive( true );
                    }

                    // We need to ensure we dont double give stars that have already been gained.
                    if ( DoubleCheckPrevention )
                    {
                        // Objective i is paired with star i, objective sprite i and text i.
                        var levelObjective = LevelController.Instance.CurrentLevel.GetObjectiveData( i );

                        // ObjectiveNotPreviouslyCompleted runs before the complete test. A star
                        // can therefore light up on a failed round, but totalStars grows only when
                        // the level was completed.
                        if ( ObjectiveNotPreviouslyCompleted( sessionStats, levelObjective, stars[ i ], objectives[ i ], objectiveText[ i ] ) &&
                             complete )
                        {
                            UserDetails.playerdetails.totalStars++;
                        }
                    }

                    // Simple Check thats needs to happen every time
                    objectives[ i ].SetSprite( stars[ i ].activeSelf ? "Tick_Icon" : "Cross_Icon" );
                    // Counts both stars saved earlier and stars newly earned this round.
                    if ( stars[ i ].activeSelf )
                    {
                        overallStarsEarned++;
                    }
                }

                if ( DoubleCheckPrevention )
                {
                    // Index 0 is the tutorial level.
                    if ( sessionStats.level == 0 )
                    {
                        AnalyticsHelper.Instance.Event( "Tutorial_Complete" );
                    }

                    AnalyticsHelper.Instance.Event( "Ended_Level", new Dictionary<string, object>
                    {
                        { "Complete", complete },
                        { "Level", sessionStats.level + 1 },
                        { "Score", sessionStats.score },
                        { "Stars", overallStarsEarned },
                        { "Used_Continue", sessionStats.ContinueTaken }
                    } );
                }

                // Cleared after the first pass so that a rebuild from Show or a round restart does
                // not count stars or analytics again. Hide restores it.
                DoubleCheckPrevention = false;

                // Passing needs a completed level with at least one star. A completed level with
                // no objectives met shows the Failed screen.
                if ( overallStarsEarned > 0 && complete )
                {
                    for ( var i = 0; i < 3; i++ )
                    {
                        objectives[ i ].SetSprite( stars[ i ].activeSelf ? "Tick_Icon" : "Cross_Icon" );

                        var starMask = 1 << i;
                        if ( stars[ i ].activeSelf )
                        {
                            // Bits are ORed in, so a star saved earlier is never cleared by a
                            // worse run.
                            UserDetails.playerdetails.levelStars[ sessionStats.level ] |= starMask;
                        }
                    }

                    UserDetails.SetLevelScore( sessionStats.level, sessionStats.score );  //update the database level score
                    int level = sessionStats.level;

                    NextLevelLockedByCharacter = false;
                    // On the last level there is no next level, and the next button stays
                    // unlocked.
                    if ( GameManager.Instance.Levels.Length > level + 1 )
                    {
                        Level nextLevel = GameManager.Instance.Levels[level +1];
                        string currentCharacter = CharacterManager.Instance.CurrentCharacter.CharacterID;
                        NextLevelLockedByCharacter = (nextLevel.RequiresCharacter && currentCharacter != nextLevel.CharacterID);
                    }

                    completeText.text  = "PASSED";
                    completeText.color = Color.white;
                    ActivateCompleteButtons();
                    NoStarsDisplay.SetActive( false );
                    starGameObject.SetActive( true );
                    // HighestLevel holds a one-based count: passing level index 4 raises it to 5
                    // if it was lower.
                    if ( level + 1 > UserDetails.playerdetails.HighestLevel && overallStarsEarned > 0 && complete )
                    {
                        UserDetails.playerdetails.HighestLevel = level + 1;
                    }
                }
                else
                {
                    completeText.text  = "Failed";
                    completeText.color = Color.white;
                    ActivateFailButtons();
                    NoStarsDisplay.SetActive( true );
                    starGameObject.SetActive( false );
                    // Even on failure, the session score is kept as the best for this level index
                    // in bonuslevelScores when it is higher.
                    if ( sessionStats.score > UserDetails.playerdetails.bonuslevelScores[ sessionStats.level ] )
                    {
                        //session stats level == current level which starts at 0
                        UserDetails.playerdetails.bonuslevelScores[ sessionStats.level ] = sessionStats.score;
                    }
                }
            }
        }

        // Handle Celebrations after everything is fully prepared
        if ( HighScoreReached && UserDetails.ARCADEMODE )
        {
            // HighScoreReached is only set in arcade mode, and the extra mode check keeps a stale
            // value from firing on other screens.
            Timer.In(0.2f, HighScoreCelebration);
        }

        if (CharacterManager.Instance.CanUnlockStarCharacter())
        {
            // Progress is saved here only when CanUnlockStarCharacter returns true.
            UserDetails.Instance.SaveGameProgress();
        }
    }

    private IEnumerator StarPops()
    {
        yield return new WaitForSeconds( 2.75f ); // Hard Coded timing of level fully scrolling off screen
        // Earned stars pop in order 0 to 2, 0.2 s apart. Unearned ones are skipped without a
        // delay.
        for ( var i = 0; i < 3; i++ )
        {
            if ( stars[ i ].activeSelf )
            {
                TweenStar( stars[ i ].transform );
                yield return new WaitForSeconds(0.2f);
            }
        }
    }

    private void TweenStar( Transform star )
    {
        // Each pop scales to 2 over 0.4 s, holds 0.4 s, then returns to 1 over 0.3 s. That is 1.1
        // s per star, so pops overlap at 0.2 s spacing.
        var tweenUp   = new GoTween( star, 0.4f, new GoTweenConfig().scale( 2f, false ) );
        var tweenDown = new GoTween( star, 0.3f, new GoTweenConfig().scale( 1f, false ) );

        var popchain = new GoTweenChain();
        popchain.append( tweenUp ).appendDelay( 0.4f ).append( tweenDown );
        popchain.play();
    }

    private void HighScoreCelebration()
    {
        HighScoreParticles.Play( true );
        HighScorePulse.PulseOutAndReturn( 1.3f );
        // Sound respects the player's audio setting. The particles and pulse play regardless.
        if ( UserDetails.AudioOn )
        {
            celebrationAudioSource.Play();
        }
    }

    private void ResetArcade()
    {
        // Clears the arcade run totals. Back, Home and Next call this in every mode.
        UserDetails.ArcadeCoins  = 0;
        UserDetails.ArcadeFruit  = 0;
        UserDetails.ArcadeLetters = 0;
        UserDetails.ArcadeScore  = 0;
        UserDetails.ArcadeLevel  = 0;
    }

    public void BackButton()
    {
        // Clearing AlreadyShown stops a later Show from rebuilding this result.
        AlreadyShown = false;
        ResetArcade();
        Hide();
        MenuManager.Instance.MenuState = MenuManager.State.Overworld;
    }
    
    public void HomeButton()
    {
        AlreadyShown = false;
        ResetArcade();
        Hide();
        MenuManager.Instance.MenuState = MenuManager.State.Menu_Main;
    }

    /// <summary>
    /// Activated by the in the game Change Character Button (not in the shop)
    /// Restarts the game using the character select code
    /// </summary>
    public void LevelCompleteCharacterSelect()
    {
        if ( UserDetails.ARCADEMODE )
        {
            ResetArcade();
        }

        MenuManager.Instance.CharacterSelectButtonPressed();
    }

    public void ReplayButton()
    {
        //START BO-526
        AlreadyShown = false;
        //END BO-526

        if ( UserDetails.ARCADEMODE )
        {
            // Arcade replay starts a fresh run from level 0 and opens the start pop-up after 1 s.
            ResetArcade();
            GameManager.Instance.CurrentLevel = 0;
            MenuManager.Instance.MenuState = MenuManager.State.PreGame_Display;

            Timer.In(1f, GameStartPopUp.OpenPanelPressed);
        }
        else
        {
            // Quest replay returns straight to play on the current level.
            MenuManager.Instance.MenuState = MenuManager.State.InGame_Active;
        }

        // Hide runs first, synchronously. The level is respawned 0.1 s later, and in quest mode
        // the start pop-up opens at the same moment.
        Timer.In(0.1f, () =>
        {
            if (!UserDetails.ARCADEMODE)
                GameStartPopUp.OpenPanelPressed();
            GameManager.Instance.SpawnLevel(GameManager.Instance.CurrentLevel, true);
        });

        Hide();
    }

    public void NextButton()
    {
        // After the last level, Next returns to the main menu instead.
        if ( GameManager.Instance.CurrentLevel < GameManager.Instance.LevelCount - 1 )
        {
            int level = GameManager.Instance.CurrentLevel + 1;
            Level nextLevel = GameManager.Instance.Levels[level];
            // A next level that needs another character sends the player to the overworld without
            // spawning it.
            if (nextLevel.RequiresCharacter && nextLevel.CharacterID != CharacterManager.Instance.CurrentCharacter.CharacterID)
            {
                MenuManager.Instance.MenuState = MenuManager.State.Overworld;
            }
            else
            {
                MenuManager.Instance.MenuState = MenuManager.State.PreGame_Display;
                Timer.In(1f, GameStartPopUp.OpenPanelPressed);
                // The pop-up opens after 1 s, while the level spawns immediately.
                GameManager.Instance.SpawnLevel(level, true);
            }

            AlreadyShown = false;
            ResetArcade();
            Hide();
        }
        else
        {
            AlreadyShown = false;
            ResetArcade();
            MenuManager.Instance.MenuState = MenuManager.State.Menu_Main;
            Hide();
        }
    }
    
    //START BO-499
    /// <summary>
    /// Called by DoubleCoins button.
    /// </summary>
    public void DoubleCoins()
    {
        // set the flag to show RV success message
        UserDetails.DoubleCoinsAdvert = true;

        // show the RV
        AdsHelper.ShowVideo(AdsHelper.ePlacement.DoubleCoins);
    }

    /// <summary>
    /// Called by AdsHelper upon RV completion. If success is true, start the anim coroutine.
    /// </summary>
    /// <param name="success">True only if it completed, nothing to do if failed</param>
    private void OnRewardVideoComplete(bool success)
    {
        // did the player actually choose to see the rewarded video for double coins
        if ( MenuManager.Instance.MenuState == MenuManager.State.LevelComplete && UserDetails.DoubleCoinsAdvert )
        {
            // Cleared whether or not the video finished, so a cancelled video needs a fresh button
            // press.
            UserDetails.DoubleCoinsAdvert = false;

            // did the entire video complete successfully (not interrupted)
            if ( success )
            {
                StartCoroutine( GiveReward() );
            }
        }
    }

    /// <summary>
    /// Polls each frame until AdsHelper reports the advert closed.
    /// </summary>
    private IEnumerator GiveReward()
    {
        //delay so that the advert is actually dismissed on screen
        yield return new WaitUntil(() => !AdsHelper.IsAdShown);

        //hide Headers
        DoubleCoinsButton.SetActive( false );
        // Swapping the double button for Claimed prevents a second claim on this screen. Setup for
        // the next bonus level re-evaluates the double button.
        ClaimedButton.SetActive( true );
        StartCoroutine( ClaimRewardAnimation() );
        AnalyticsHelper.Instance.Event("Doubled_Coins_Advert");
    }
    public IEnumerator ClaimRewardAnimation()
    {
        // Realtime waits are unaffected by Time.timeScale.
        yield return new WaitForSecondsRealtime( 0.5f );

        var ParticleSpawnPosition = transform.position;
        // Both particle systems spawn 4 units below this object, rotated 270 degrees about x.
        var coinParticles = Instantiate( CoinParticle, ParticleSpawnPosition - ( new Vector3( 0, 4, 0 ) ), Quaternion.Euler(new Vector3(270,0,0)));
        var coinParticles2 = Instantiate(CoinParticle2, ParticleSpawnPosition - (new Vector3(0, 4, 0)), Quaternion.Euler(new Vector3(270, 0, 0)));
        yield return new WaitForSecondsRealtime( 0.75f );

        // The attractors take over the particles after 0.75 s, and the total appears 1.35 s later.
        coinParticleAttractor.Attract( coinParticles);
        coinParticleAttractor2.Attract(coinParticles2);

        yield return new WaitForSecondsRealtime( 1.35f );
        if ( UserDetails.AudioOn)
        {
            audiosource.Play();
        }
        int coinsCollected = GameManager.Instance.SessionStats.coinsCollected;
        // With 15 coins collected the text shows "30", while AddCoins is passed 15.
        coinsText.text = (coinsCollected * 2).ToString();
        UserDetails.Instance.AddCoins(coinsCollected, false);
    }
    //END BO-499
}
