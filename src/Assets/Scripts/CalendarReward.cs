/*
 * Runs a daily reward calendar where days are claimed in order, and the cell at index 6 may offer
 * a locked daily-reward-only character. Whether a claim is allowed is judged from NTPChecker
 * server time, while the countdown text uses a separate local UTC noon target. Progress (next day
 * index, last claim base time, countdown target, chosen character) lives in PlayerPrefs and is
 * restored in Awake. OnEnable wraps or resets progress, picks the character prize, then redraws
 * the grid. If server time reaches the reset point without a claim, everything returns to day 1.
 */
using System;
using UnityEngine;

public class CalendarReward : MonoBehaviour
{
    /// <summary>
    /// Times are stored as strings because PlayerPrefs has no long type.
    /// </summary>
    private const string k_nextCalendarRewardKey = "CalendarRewardNextTime";
    private const string k_previousCalendarRewardKey = "CalendarRewardPreviousTime";
    private const string k_calendarRewardDayKey = "CalendarRewardDay";
    private const string k_calendarRewardCharacterKey = "CalendarRewardCharacter";

    [SerializeField]
    private DailyRewardsPopupPanel _rewardsPopup = null;
    [SerializeField]
    private CalendarRewardDay[] _days = null;
    [SerializeField]
    private GameObject _rewards = null, _prizes = null;
    [SerializeField]
    private tk2dTextMesh _prizeText = null, _timerText = null;
    [SerializeField]
    private tk2dUIItem _claimButton = null;

    /// <summary>
    /// Index into _days of the next reward to claim, which equals the number of days already
    /// claimed in this cycle.
    /// </summary>
    private int nextRewardDay;
    /// <summary>
    /// NTP server times in milliseconds: the base of the last claim, when the next claim opens and
    /// when unclaimed progress resets. long.MinValue means nothing has been claimed.
    /// </summary>
    private long previousServerTime = long.MinValue,
                       nextServerTime = long.MinValue,
                       resetServerTime = long.MinValue;
    /// <summary>
    /// UTC time the countdown runs to. It defaults to now, so no countdown shows until a claim sets
    /// it.
    /// </summary>
    private DateTime nextLocalTime = DateTime.UtcNow;

    public void ShowViaShop()
    {
        _rewardsPopup.OpenViaShop();
    }
    public void Show()
    {
        _rewardsPopup.OpenPanelPressed();
    }
    public void Hide()
    {
        _rewardsPopup.ClosePanelPressed();
    }
    /// <summary>
    /// Requires a received server time. After that, a first claim is always allowed; otherwise the
    /// server time must be past nextServerTime.
    /// </summary>
    public bool CanClaim()
    {
        var ntp = NTPChecker.Instance;

        if (ntp == null || !ntp.HasReceivedServerTime)
        {
            return false;
        }

        return previousServerTime == long.MinValue ||
            nextServerTime < ntp.ServerTime;
    }
    public void Claim()
    {
        var ntp = NTPChecker.Instance;

        if (ntp != null)
        {
            // Fetches fresh server time, then re-runs the wrap/reset and character checks before
            // testing the window, because that state can change while waiting. ResetDisplay is
            // also handed to RequestNTP.
            ntp.RequestNTP(serverTime =>
            {
                CheckCalendarTime();
                CheckCharacterPrize();

                // Guards against a double claim. When nothing has been claimed, nextServerTime is
                // long.MinValue, so any time passes.
                if (serverTime < nextServerTime)
                {
                    return;
                }

                // Post-increment claims the current day and advances. When the index reaches
                // _days.Length, CheckCalendarTime wraps it to 0 on the next check.
                var reward = _days[nextRewardDay++];
                ClaimReward(reward);
                // Disabled at once so more taps during the prize animation do nothing until
                // ResetDisplay recomputes the state.
                _claimButton.enabled = false;

                var colourCycle = _claimButton.GetComponent<ColourCycle>();
                if (colourCycle != null)
                {
                    colourCycle.enabled = false;
                    colourCycle.SetColourManually(new Color(0f, 0f, 0f, 0.5f));
                }

                MusicManager.Instance.PlayEnemyExplosion();
                Timer.In(0.5f, () =>
                {
                    MusicManager.Instance.PlayYaySound();
                });

                // 24 * 3600 * 1000 is one day in milliseconds. previousServerTime is NextDay of
                // the time one day before the claim, and the next window and the reset point are
                // one and two further NextDay steps after it.
                previousServerTime = NTPChecker.NextDay(serverTime - 24 * 3600 * 1000);
                nextServerTime = NTPChecker.NextDay(previousServerTime);
                resetServerTime = NTPChecker.NextDay(nextServerTime);

                // Counts to the next 12:00 UTC: a claim at 09:30 counts to 12:00 the same day, and
                // one at 15:00 counts to 12:00 the next day.
                var localTime = DateTime.UtcNow;
                if (localTime.Hour < 12)
                {
                    nextLocalTime = new DateTime(localTime.Year, localTime.Month, localTime.Day, 12, 0, 0);
                }
                else
                {
                    nextLocalTime = new DateTime(localTime.Year, localTime.Month, localTime.Day, 12, 0, 0).AddDays(1);
                }

                // Only previousServerTime is saved, because Awake re-derives the next and reset
                // times from it.
                PlayerPrefs.SetInt(k_calendarRewardDayKey, nextRewardDay);
                PlayerPrefs.SetString(k_previousCalendarRewardKey, previousServerTime.ToString());
                PlayerPrefs.SetString(k_nextCalendarRewardKey, nextLocalTime.ToBinary().ToString());
            }, ResetDisplay);
        }
    }
    private void ClaimReward(CalendarRewardDay reward)
    {
        // Swaps the grid for a prize view that pops in a copy of the day's icon (bounce to scale 2
        // over 1 s, hold 1 s, shrink over 0.5 s), then destroys it and redraws. The reward itself
        // is granted straight away below.
        CheckCharacterPrize();

        _rewards.SetActive(false);
        _prizes.SetActive(true);

        var prize = Instantiate(reward.Icon, _prizes.transform, false).transform;
        prize.localPosition = Vector3.zero;
        prize.localScale = Vector3.zero;

        _prizeText.text = reward.Amount.ToString();

        Go.to(prize, 1f, new GoTweenConfig()
            .scale(2f).setEaseType(GoEaseType.BounceOut)
            .onComplete(tweenIn =>
        {
            Go.to(prize, 0.5f, new GoTweenConfig()
                .setDelay(1f).scale(0f).setEaseType(GoEaseType.BackIn)
                .onComplete(tweenOut =>
            {
                Destroy(prize.gameObject);
                ResetDisplay();
            }));
        }));

        switch (reward.Reward)
        {
            case CalendarRewardDay.eReward.Character:
                var characterId = PlayerPrefs.GetString(k_calendarRewardCharacterKey, null);
                var character = string.IsNullOrEmpty(characterId) ? null : CharacterManager.Instance.ReturnCharacterById(characterId);
                if (character != null)
                {
                    _prizeText.text = character.Name;
                    character.Unlocked = true;
                }
                else
                {
                    // With no stored or findable character, the character day grants its Amount as
                    // currency, and the prize text keeps showing that amount.
                    goto case CalendarRewardDay.eReward.Coin;
                }
                break;
            case CalendarRewardDay.eReward.Coin:
                UserDetails.playerdetails.Currency += reward.Amount;
                break;
            case CalendarRewardDay.eReward.Detonator:
                UserDetails.playerdetails.amountOfDetonators += reward.Amount;
                break;
            case CalendarRewardDay.eReward.Gatcha:
                UserDetails.playerdetails.FreeGatchaRolls += reward.Amount;
                break;
        }
    }
    /// <summary>
    /// Handles two resets. The wrap after the last day keeps the claim times, so the next day still
    /// waits for its window, and it clears the stored character so a new one is chosen. The full
    /// wipe happens when server time has reached resetServerTime.
    /// </summary>
    private void CheckCalendarTime()
    {
        // player has claimed all rewards loop calendar back to day 1
        if (nextRewardDay >= _days.Length)
        {
            nextRewardDay = 0;
            PlayerPrefs.SetInt(k_calendarRewardDayKey, nextRewardDay);
            PlayerPrefs.DeleteKey(k_calendarRewardCharacterKey);
        }

        var ntp = NTPChecker.Instance;
        if (ntp == null || !ntp.HasReceivedServerTime)
        {
            return;
        }

        // reset the rewards if check occurs after reset time
        if (resetServerTime == long.MinValue || ntp.ServerTime < resetServerTime)
        {
            return;
        }

        nextRewardDay = 0;
        previousServerTime = nextServerTime = resetServerTime = long.MinValue;
        nextLocalTime = DateTime.UtcNow;
        PlayerPrefs.DeleteKey(k_calendarRewardDayKey);
        PlayerPrefs.DeleteKey(k_previousCalendarRewardKey);
        PlayerPrefs.DeleteKey(k_nextCalendarRewardKey);
        PlayerPrefs.DeleteKey(k_calendarRewardCharacterKey);
    }
    /// <summary>
    /// Keeps the stored character until it is missing or unlocked. Then it picks a random locked
    /// daily-reward-only character, or none, saves its ID and shows it in _days[6], which must
    /// exist.
    /// </summary>
    private void CheckCharacterPrize()
    {
        var characterId = PlayerPrefs.GetString(k_calendarRewardCharacterKey, null);
        var character = string.IsNullOrEmpty(characterId) ? null : CharacterManager.Instance.ReturnCharacterById(characterId);
        if (character == null || character.Unlocked)
        {
            var prizes = Array.FindAll(CharacterManager.Instance.Characters,
                c => c.DailyRewardOnly && !c.Unlocked);

            if (prizes.Length > 0)
            {
                character = prizes.Random();
            }
            else
            {
                character = null;
            }

            PlayerPrefs.SetString(k_calendarRewardCharacterKey, character == null ? default(string) : character.CharacterID);
            _days[6].SetCharacter(character);
        }
    }
    private void ResetDisplay()
    {
        _rewards.SetActive(true);
        _prizes.SetActive(false);

        var characterId = PlayerPrefs.GetString(k_calendarRewardCharacterKey, null);
        var character = string.IsNullOrEmpty(characterId) ? null : CharacterManager.Instance.ReturnCharacterById(characterId);
        _days[6].SetCharacter(character);

        // Days before nextRewardDay are Claimed, the current day is Available only while CanClaim
        // is true, and later days are Hidden. For example, nextRewardDay 2 with an open window
        // gives Claimed, Claimed, Available, Hidden and so on.
        var canClaim = CanClaim();
        for (int i = 0; i < _days.Length; i++)
        {
            var state = CalendarRewardDay.eState.Hidden;
            if (i < nextRewardDay)
                state = CalendarRewardDay.eState.Claimed;
            if (i == nextRewardDay && canClaim)
                state = CalendarRewardDay.eState.Available;
            _days[i].SetState(state);
        }

        _claimButton.enabled = canClaim;
        var colourCycle = _claimButton.GetComponent<ColourCycle>();
        if (colourCycle != null)
        {
            colourCycle.enabled = canClaim;
            if (canClaim)
            {
                colourCycle.SetColourManually(colourCycle.ColourstoCycle[0]);
            }
            else
            {
                // A closed window greys the claim button to half-transparent black with its colour
                // cycle stopped.
                colourCycle.SetColourManually(new Color(0f, 0f, 0f, 0.5f));
            }
        }
    }

    private void Awake()
    {
        nextRewardDay = PlayerPrefs.GetInt(k_calendarRewardDayKey, 0);

        if (PlayerPrefs.HasKey(k_nextCalendarRewardKey))
        {
            nextLocalTime = DateTime.FromBinary(long.Parse(PlayerPrefs.GetString(k_nextCalendarRewardKey)));
        }

        if (PlayerPrefs.HasKey(k_previousCalendarRewardKey))
        {
            previousServerTime = long.Parse(PlayerPrefs.GetString(k_previousCalendarRewardKey));
            nextServerTime = NTPChecker.NextDay(previousServerTime);
            resetServerTime = NTPChecker.NextDay(nextServerTime);
        }
    }
    /// <summary>
    /// Reset runs before the prize pick, and both run before drawing, so a wiped calendar picks a
    /// fresh character and draws from day 1.
    /// </summary>
    private void OnEnable()
    {
        CheckCalendarTime();
        CheckCharacterPrize();

        ResetDisplay();
    }
    private void Update()
    {
        var localTime = DateTime.UtcNow;

        // Shows the countdown until nextLocalTime. After that, the text is empty when a claim is
        // possible and shows the server message whenever CanClaim is false.
        if (localTime < nextLocalTime)
        {
            var timeToClaim = nextLocalTime - localTime;
            _timerText.text = string.Format("NEXT REWARD IN {0:00}:{1:00}:{2:00}",
                timeToClaim.Hours, timeToClaim.Minutes, timeToClaim.Seconds);
        }
        else if (CanClaim())
        {
            _timerText.text = string.Empty;
        }
        else
        {
            _timerText.text = "CANNOT REACH SERVER";
        }
    }
}
