/*
 * Wraps the IronSource SDK for rewarded videos and the offerwall, and turns its callbacks into two
 * static completion events. Awake subscribes every handler before init is called, so no callback
 * fired during setup is missed. Opening either ad sets IsAdShown, which pauses all audio, and
 * freezes game time. Closing it restores both. Reward, credit and failure callbacks are passed on
 * through OnRewardVideoComplete and OnOfferwallComplete, which the rest of the game subscribes to.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class AdsHelper : MonoSingleton<AdsHelper>
{

    public enum ePlacement
    {
        Default,
        DoubleCoins,
        GameOver,
        Startup,
    }

    /// <summary>
    /// Passes the player's data consent choice straight to IronSource. AnalyticsHelper calls this
    /// when consent is granted or withdrawn.
    /// </summary>
    public static void GiveConsent(bool consent)
    {
        IronSource.Agent.setConsent(consent);
    }

    /// <summary>
    /// Maps a placement to the placement name used by IronSource. Default, and any value not listed
    /// here, falls back to "DefaultRewardedVideo".
    /// </summary>
    private static string GetPlacementName(ePlacement placement)
    {
        switch (placement)
        {
            case ePlacement.DoubleCoins: return "Double_Coins";
            case ePlacement.GameOver: return "Game_Over";
            case ePlacement.Startup: return "Startup";
            default: return "DefaultRewardedVideo";
        }
    }

    private static bool _isAdShown;

    public static bool IsAdShown
    {
        get
        {
            return _isAdShown;
        }
        // Audio is paused or unpaused only when the value actually changes, so repeated open or
        // close callbacks do not pause twice.
        private set
        {
            if (_isAdShown != value)
            {
                _isAdShown = value;
                if (_isAdShown) MusicManager.Instance.PauseAllAudio();
                else MusicManager.Instance.UnpauseAllAudio();
            }
        }
    }

    void Awake()
    {
        IsAdShown = false;

        IronSourceEvents.onOfferwallClosedEvent += OfferwallClosedEvent;
        IronSourceEvents.onOfferwallOpenedEvent += OfferwallOpenedEvent;
        IronSourceEvents.onOfferwallShowFailedEvent += OfferwallShowFailedEvent;
        IronSourceEvents.onOfferwallAdCreditedEvent += OfferwallAdCreditedEvent;
        IronSourceEvents.onGetOfferwallCreditsFailedEvent += GetOfferwallCreditsFailedEvent;

        IronSourceEvents.onRewardedVideoAdOpenedEvent += RewardedVideoAdOpenedEvent;
        IronSourceEvents.onRewardedVideoAdClosedEvent += RewardedVideoAdClosedEvent;
        IronSourceEvents.onRewardedVideoAdStartedEvent += RewardedVideoAdStartedEvent;
        IronSourceEvents.onRewardedVideoAdEndedEvent += RewardedVideoAdEndedEvent;
        IronSourceEvents.onRewardedVideoAdRewardedEvent += RewardedVideoAdRewardedEvent;
        IronSourceEvents.onRewardedVideoAdShowFailedEvent += RewardedVideoAdShowFailedEvent;
        IronSourceEvents.onRewardedVideoAvailabilityChangedEvent += RewardedVideoAvailabilityChangedEvent;

        IronSourceConfig.Instance.setClientSideCallbacks(true);
        IronSource.Agent.init("YOUR_IRONSOURCE_APP_KEY", new string[] { IronSourceAdUnits.REWARDED_VIDEO, IronSourceAdUnits.OFFERWALL });
        IronSource.Agent.shouldTrackNetworkState(true);
    }

    private void OfferwallOpenedEvent()
    {
        IsAdShown = true;
        // A timeScale of 0 freezes all scaled-time gameplay while the offerwall covers the screen.
        Time.timeScale = 0;
    }

    private void OfferwallClosedEvent()
    {
        IsAdShown = false;
        // Time is reset to 1, not to whatever it was before the offerwall opened.
        Time.timeScale = 1;
    }

    private void OfferwallShowFailedEvent(IronSourceError error)
    {
        // Failure is reported as an unsuccessful completion with zero credits.
        OnOfferwallComplete(false, 0);
    }

    private void OfferwallAdCreditedEvent(Dictionary<string, object> dict)
    {
        int addedCoins = 0;
        if (dict.ContainsKey("credits"))
        {
            // If the "credits" entry is missing or does not parse, addedCoins stays 0. A credit of
            // "50" gives OnOfferwallComplete(true, 50).
            int.TryParse((string)dict["credits"], out addedCoins);
        }
        OnOfferwallComplete(true, addedCoins);
    }

    private void GetOfferwallCreditsFailedEvent(IronSourceError error)
    {
    }

    private void RewardedVideoAdOpenedEvent()
    {
        IsAdShown = true;
        Time.timeScale = 0;
    }

    private void RewardedVideoAdClosedEvent()
    {
        IsAdShown = false;
        Time.timeScale = 1;
    }

    private void RewardedVideoAdStartedEvent()
    {
    }

    private void RewardedVideoAdEndedEvent()
    {
    }

    private void RewardedVideoAdShowFailedEvent(IronSourceError error)
    {
        OnRewardVideoComplete(false);
    }

    private void RewardedVideoAdRewardedEvent(IronSourcePlacement placement)
    {
        OnRewardVideoComplete(true);
    }

    private void RewardedVideoAvailabilityChangedEvent(bool isAvailable)
    {
    }

    /// <summary>
    /// Only general availability is checked here. Placement capping is not checked, so call
    /// IsAvailable first when capping matters.
    /// </summary>
    public static void ShowVideo(ePlacement placement = ePlacement.Default)
    {
        if (IronSource.Agent.isRewardedVideoAvailable())
            IronSource.Agent.showRewardedVideo(GetPlacementName(placement));
    }

    public static bool IsAvailable(ePlacement placement = ePlacement.Default)
    {
        // Both conditions must hold. A video that is loaded but capped for this placement still
        // returns false.
        return IronSource.Agent.isRewardedVideoAvailable() &&
            !IronSource.Agent.isRewardedVideoPlacementCapped(GetPlacementName(placement));
    }

    public static void ShowOfferwall()
    {
        if (IronSource.Agent.isOfferwallAvailable())
        {
            IronSource.Agent.showOfferwall();
        }
    }

    public static bool IsOfferwallAvailable()
    {
        return IronSource.Agent.isOfferwallAvailable();
    }

    void OnApplicationPause(bool isPaused)
    {
        // Forwards the app's pause state so that IronSource can track the app lifecycle.
        IronSource.Agent.onApplicationPause(isPaused);
    }


    /// <summary>
    /// Each event starts with an empty handler, so it can be raised without a null check even when
    /// nothing has subscribed.
    /// </summary>
    public static event Action<bool, int> OnOfferwallComplete = (success, credits) => { };
    public static event Action<bool> OnRewardVideoComplete = (success) => { };
}
