/*
 * Slides an arcade-mode achievement panel in from the left when a level spawns, and slides it out
 * to the right on level despawn, round begin or end, player movement, or leaving the pre-game or
 * active menu states. The panel shows the active goal's progress and reward, read from
 * AchievementsManager. When that goal is reached but unclaimed, a claim button appears.
 * ClaimReward pays the coins out in shrinking batches, marks the goal claimed, advances to the
 * next goal and slides a fresh panel in. The panel's x position holds the show/hide state: -28 is
 * off-screen left, 0 is visible and 28 is off-screen right.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;




public class AchievementPopUp : MonoBehaviour
{
    public tk2dTextMesh RewardText;
    public tk2dTextMesh RewardText2;
    public GameObject AchievementPanel;
    public GameObject ClaimButton;
    public tk2dTextMesh AchievementText;
    
    public AudioSource audiosrc;


    public bool IsShown { get; private set; }



    void Awake()
    {
        // These are static events, so OnDestroy removes each subscription again to stop them
        // calling into a destroyed popup.
        LevelController.OnLevelSpawned += Show;
        LevelController.OnLevelDespawning += Hide;
        GameManager.OnRoundBegin += Hide;
        GameManager.OnRoundEnd += Hide;

    }

    void OnDestroy()
    {
        LevelController.OnLevelSpawned -= Show;
        LevelController.OnLevelDespawning -= Hide;
        GameManager.OnRoundBegin -= Hide;
        GameManager.OnRoundEnd -= Hide;
    }

    public void Show()
    {
        // The panel appears only in arcade mode on arcade level 0. Every other case returns before
        // any text or tween changes.
        if (!UserDetails.ARCADEMODE) return;
        if (UserDetails.ArcadeLevel != 0)
        {
            return;
        }
        AchievementText.text = AchievementsManager.Instance.GetDisplayText();

        // Show only sets the text. The slide itself happens in DelayedEntry, 0.25 s later.
        Timer.In(0.25f, new Timer.Callback(DelayedEntry));


    }

    public void DelayedEntry()
    {
        ClaimButton.SetActive(false);
        AchievementProcessing();
        // The panel is snapped to x = -28 first, so every entry slides from the same point off the
        // left edge to x = 0, wherever Hide last left it.
        AchievementPanel.transform.position = new Vector3(-28f, AchievementPanel.transform.position.y, AchievementPanel.transform.position.z);
        Go.to(AchievementPanel.transform, 0.5f, new GoTweenConfig().position(new Vector3(0, AchievementPanel.transform.position.y, AchievementPanel.transform.position.z), false).setEaseType(GoEaseType.CircInOut));

    }


    private void Update()
    {
        // This runs every frame. While any of these conditions holds, Hide is called again on each
        // frame, which starts the exit tween toward x = 28 anew.
        if (UserDetails.PlayerMoved || (((MenuManager.Instance.MenuState != MenuManager.State.PreGame_Display) && (MenuManager.Instance.MenuState != MenuManager.State.InGame_Active)) || (UserDetails.ARCADEMODE == false)))
        {
            Hide();
        }

    }


    public void Hide()
    {
        ClaimButton.SetActive(false);
       // The panel exits to the right while entries come from the left. The claim button is hidden
       // before the slide.
       Go.to(AchievementPanel.transform, 0.4f, new GoTweenConfig().position(new Vector3(28, AchievementPanel.transform.position.y, AchievementPanel.transform.position.z), false).setEaseType(GoEaseType.CircInOut));
    }

    public void ClaimReward()
    {
        // The labels show the base reward, but the coins paid are that reward times the player's
        // coin multiplier. Deactivating the button keeps it from being pressed again while the
        // payout runs.
        RewardText.text = AchievementsManager.Instance.GetReward().ToString();
        RewardText2.text = AchievementsManager.Instance.GetReward().ToString();
        ClaimButton.SetActive(false);

        StartCoroutine(GiveReward(AchievementsManager.Instance.GetReward() * UserDetails.Instance.CoinMultiplier()));
    }

    public IEnumerator GiveReward(int coins)
    {
        while (coins > 0)
        {
            // Each step pays 1 plus a fifth of what remains, so large rewards drain fast and the
            // last coins go one at a time. For 25 coins the steps are 6, 4, 4, 3, 2, 2, 1, 1, 1,
            // 1. The loop ends exactly at 0 because a step never exceeds the remaining amount once
            // that amount is at least 1.
            int removeamount = 1 + (coins / 5);
            UserDetails.playerdetails.Currency += removeamount;
            UserDetails.playerdetails.PiggyBankCoins += removeamount;
            coins -= removeamount;
            string coins_str = coins.ToString();
            RewardText.text = coins_str;
            RewardText2.text = coins_str;
            // Any count of four or more characters, which means 1000 and up, is shown as 9999.
            if (coins_str.Length >= 4)
            {
                RewardText.text ="9999";
                RewardText2.text = "9999";
            }
            yield return new WaitForSecondsRealtime(0.05f);
        }
        // The goal is marked claimed only after the full payout. NextAchievement then recomputes
        // the active index from the claimed flags.
        AchievementsManager.Instance.SetClaimed();
        AchievementsManager.Instance.NextAchievement();

        Go.to(AchievementPanel.transform, 0.4f, new GoTweenConfig().position(new Vector3(28, AchievementPanel.transform.position.y, AchievementPanel.transform.position.z), false).setEaseType(GoEaseType.CircInOut));
        // NewAchievement runs 0.3 s later to load the next goal's text and slide the panel in
        // again from the left.
        Timer.In(0.3f, new Timer.Callback(NewAchievement));


        yield return null;
    }

    public void NewAchievement()
    {
        
        AchievementProcessing();
        AchievementPanel.transform.position = new Vector3(-28f, AchievementPanel.transform.position.y, AchievementPanel.transform.position.z);
        Go.to(AchievementPanel.transform, 0.4f, new GoTweenConfig().position(new Vector3(0, AchievementPanel.transform.position.y, AchievementPanel.transform.position.z), false).setEaseType(GoEaseType.CircInOut));
    }

    void AchievementProcessing()
    {
        // GetAchieved is true only for a goal that is reached but unclaimed. In that branch the
        // claim button and completed text are shown, and the reward labels keep their current
        // values.
        if (AchievementsManager.Instance.GetAchieved())
        {
            ClaimButton.SetActive(true);
            AchievementText.text = AchievementsManager.Instance.GetCompletedDisplayText();
        }
        else
        {
            AchievementText.text = AchievementsManager.Instance.GetDisplayText();

            string coins_str = AchievementsManager.Instance.GetReward().ToString();
            RewardText.text = coins_str;
            RewardText2.text = coins_str;
            if (coins_str.Length >= 4)
            {
                RewardText.text = "9999";
                RewardText2.text = "9999";
            }
        }
    }
}




public class Achievement
{
    public string Name = "NO_NAME";
    public int Progress;
    public int Target;
    public string Action = "COLLECT";
    public string CompleteText = "COLLECTED";
    public string Item = "COINS";
    public bool Achieved;
    public bool Claimed;
    public int Reward;
}
