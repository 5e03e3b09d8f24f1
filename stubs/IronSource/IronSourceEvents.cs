// Stand-in for the ironSource ads SDK (IronSourceEvents, IronSourceError, IronSourcePlacement): the ad callbacks the game listens to.
using System;
using System.Collections.Generic;

public class IronSourceError
{
	private readonly int _code;
	private readonly string _description;

	public IronSourceError(int code, string description)
	{
		_code = code;
		_description = description;
	}

	public override string ToString()
	{
		return _code + " : " + _description;
	}
}

public class IronSourcePlacement
{
	private readonly string _placementName;
	private readonly string _rewardName;
	private readonly int _rewardAmount;

	public IronSourcePlacement(string placementName, string rewardName, int rewardAmount)
	{
		_placementName = placementName;
		_rewardName = rewardName;
		_rewardAmount = rewardAmount;
	}

	public string getPlacementName()
	{
		return _placementName;
	}

	public string getRewardName()
	{
		return _rewardName;
	}

	public int getRewardAmount()
	{
		return _rewardAmount;
	}

	public override string ToString()
	{
		return _placementName + " : " + _rewardName + " : " + _rewardAmount;
	}
}

public static class IronSourceEvents
{
	public static event Action onOfferwallClosedEvent;
	public static event Action onOfferwallOpenedEvent;
	public static event Action<IronSourceError> onOfferwallShowFailedEvent;
	public static event Action<Dictionary<string, object>> onOfferwallAdCreditedEvent;
#pragma warning disable 0414 // the stand-in never fails to fetch credits, so this one is never raised
	public static event Action<IronSourceError> onGetOfferwallCreditsFailedEvent;
#pragma warning restore 0414

	public static event Action onRewardedVideoAdOpenedEvent;
	public static event Action onRewardedVideoAdClosedEvent;
	public static event Action onRewardedVideoAdStartedEvent;
	public static event Action onRewardedVideoAdEndedEvent;
	public static event Action<IronSourcePlacement> onRewardedVideoAdRewardedEvent;
	public static event Action<IronSourceError> onRewardedVideoAdShowFailedEvent;
	public static event Action<bool> onRewardedVideoAvailabilityChangedEvent;

	internal static void RaiseOfferwallClosed() { if (onOfferwallClosedEvent != null) onOfferwallClosedEvent(); }
	internal static void RaiseOfferwallOpened() { if (onOfferwallOpenedEvent != null) onOfferwallOpenedEvent(); }
	internal static void RaiseOfferwallShowFailed(IronSourceError error) { if (onOfferwallShowFailedEvent != null) onOfferwallShowFailedEvent(error); }
	internal static void RaiseOfferwallAdCredited(Dictionary<string, object> credit) { if (onOfferwallAdCreditedEvent != null) onOfferwallAdCreditedEvent(credit); }
	internal static void RaiseRewardedVideoAdOpened() { if (onRewardedVideoAdOpenedEvent != null) onRewardedVideoAdOpenedEvent(); }
	internal static void RaiseRewardedVideoAdClosed() { if (onRewardedVideoAdClosedEvent != null) onRewardedVideoAdClosedEvent(); }
	internal static void RaiseRewardedVideoAdStarted() { if (onRewardedVideoAdStartedEvent != null) onRewardedVideoAdStartedEvent(); }
	internal static void RaiseRewardedVideoAdEnded() { if (onRewardedVideoAdEndedEvent != null) onRewardedVideoAdEndedEvent(); }
	internal static void RaiseRewardedVideoAdRewarded(IronSourcePlacement placement) { if (onRewardedVideoAdRewardedEvent != null) onRewardedVideoAdRewardedEvent(placement); }
	internal static void RaiseRewardedVideoAdShowFailed(IronSourceError error) { if (onRewardedVideoAdShowFailedEvent != null) onRewardedVideoAdShowFailedEvent(error); }
	internal static void RaiseRewardedVideoAvailabilityChanged(bool available) { if (onRewardedVideoAvailabilityChangedEvent != null) onRewardedVideoAvailabilityChangedEvent(available); }

	internal static void Clear()
	{
		onOfferwallClosedEvent = null;
		onOfferwallOpenedEvent = null;
		onOfferwallShowFailedEvent = null;
		onOfferwallAdCreditedEvent = null;
		onGetOfferwallCreditsFailedEvent = null;
		onRewardedVideoAdOpenedEvent = null;
		onRewardedVideoAdClosedEvent = null;
		onRewardedVideoAdStartedEvent = null;
		onRewardedVideoAdEndedEvent = null;
		onRewardedVideoAdRewardedEvent = null;
		onRewardedVideoAdShowFailedEvent = null;
		onRewardedVideoAvailabilityChangedEvent = null;
	}
}
