// Stand-in for the ironSource ads SDK (IronSource, IronSourceIAgent, IronSourceConfig, IronSourceAdUnits): a rewarded video or the offerwall "plays" and reports its result through IronSourceEvents.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public static class IronSourceAdUnits
{
	public const string REWARDED_VIDEO = "rewardedvideo";
	public const string OFFERWALL = "offerwall";
}

public class IronSourceConfig
{
	private static IronSourceConfig _instance;

	public static IronSourceConfig Instance
	{
		get
		{
			if (_instance == null)
				_instance = new IronSourceConfig();
			return _instance;
		}
	}

	public bool ClientSideCallbacks { get; private set; }

	public void setClientSideCallbacks(bool status)
	{
		ClientSideCallbacks = status;
	}
}

public interface IronSourceIAgent
{
	void setConsent(bool consent);
	void init(string appKey, params string[] adUnits);
	void shouldTrackNetworkState(bool track);
	bool isRewardedVideoAvailable();
	void showRewardedVideo(string placementName);
	bool isRewardedVideoPlacementCapped(string placementName);
	bool isOfferwallAvailable();
	void showOfferwall();
	void onApplicationPause(bool isPaused);
}

public class IronSource
{
	// Host/test settings: whether a video and the offerwall are on offer, how long an ad lasts in real seconds
	// (0 = it ends on the next frame) and how many coins the offerwall credits.
	public static bool VideoAvailable = true;
	public static bool OfferwallAvailable = true;
	public static float AdLength = 0f;
	public static int OfferwallCredits = 100;

	private static readonly IronSourceStandInAgent _agent = new IronSourceStandInAgent();

	public static IronSourceIAgent Agent
	{
		get { return _agent; }
	}

	// What the game did, for the host and tests to read.
	public static bool? Consent
	{
		get { return _agent.consent; }
	}

	public static bool IsInitialized
	{
		get { return _agent.initialized; }
	}

	public static readonly List<string> VideosShown = new List<string>();
	public static int OfferwallsShown { get; internal set; }

	// Host/test side: settings back to defaults, records and IronSourceEvents listeners cleared (between tests).
	public static void Reset()
	{
		VideoAvailable = true;
		OfferwallAvailable = true;
		AdLength = 0f;
		OfferwallCredits = 100;
		VideosShown.Clear();
		OfferwallsShown = 0;
		_agent.consent = null;
		_agent.initialized = false;
		IronSourceEvents.Clear();
	}
}

internal class IronSourceStandInAgent : IronSourceIAgent
{
	public bool? consent;
	public bool initialized;

	public void setConsent(bool consent)
	{
		this.consent = consent;
	}

	public void init(string appKey, params string[] adUnits)
	{
		initialized = true;
		IronSourceEvents.RaiseRewardedVideoAvailabilityChanged(IronSource.VideoAvailable);
	}

	public void shouldTrackNetworkState(bool track)
	{
	}

	public bool isRewardedVideoAvailable()
	{
		return IronSource.VideoAvailable;
	}

	public bool isRewardedVideoPlacementCapped(string placementName)
	{
		return false;
	}

	public bool isOfferwallAvailable()
	{
		return IronSource.OfferwallAvailable;
	}

	public void showRewardedVideo(string placementName)
	{
		if (!IronSource.VideoAvailable)
		{
			IronSourceEvents.RaiseRewardedVideoAdShowFailed(new IronSourceError(509, "No ads to show"));
			return;
		}
		IronSource.VideosShown.Add(placementName);
		Console.WriteLine("Ads: rewarded video " + placementName + " shown");
		IronSourceEvents.RaiseRewardedVideoAdOpened();
		IronSourceEvents.RaiseRewardedVideoAdStarted();
		IronSourceAdRunner.Run(FinishVideo(placementName));
	}

	private IEnumerator FinishVideo(string placementName)
	{
		yield return WaitAdLength();
		IronSourceEvents.RaiseRewardedVideoAdEnded();
		IronSourceEvents.RaiseRewardedVideoAdRewarded(new IronSourcePlacement(placementName, "Coins", 1));
		IronSourceEvents.RaiseRewardedVideoAdClosed();
	}

	public void showOfferwall()
	{
		if (!IronSource.OfferwallAvailable)
		{
			IronSourceEvents.RaiseOfferwallShowFailed(new IronSourceError(509, "No offers to show"));
			return;
		}
		IronSource.OfferwallsShown++;
		Console.WriteLine("Ads: offerwall shown");
		IronSourceEvents.RaiseOfferwallOpened();
		IronSourceAdRunner.Run(FinishOfferwall());
	}

	private IEnumerator FinishOfferwall()
	{
		yield return WaitAdLength();
		Dictionary<string, object> credit = new Dictionary<string, object>
		{
			{ "credits", IronSource.OfferwallCredits.ToString() },
			{ "totalCredits", IronSource.OfferwallCredits.ToString() },
			{ "totalCreditsFlag", "false" },
		};
		IronSourceEvents.RaiseOfferwallAdCredited(credit);
		IronSourceEvents.RaiseOfferwallClosed();
	}

	private static object WaitAdLength()
	{
		// Real time, so the ad ends while the game has Time.timeScale at 0.
		if (IronSource.AdLength > 0f)
			return new WaitForSecondsRealtime(IronSource.AdLength);
		return null;
	}

	public void onApplicationPause(bool isPaused)
	{
	}
}

// Hidden object that runs the ads' coroutines.
internal class IronSourceAdRunner : MonoBehaviour
{
	private static IronSourceAdRunner _instance;

	public static void Run(IEnumerator routine)
	{
		if (_instance == null)
		{
			GameObject holder = new GameObject("IronSource");
			DontDestroyOnLoad(holder);
			_instance = holder.AddComponent<IronSourceAdRunner>();
		}
		_instance.StartCoroutine(routine);
	}
}
