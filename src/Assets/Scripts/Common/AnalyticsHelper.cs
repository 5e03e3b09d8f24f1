/*
 * Sends gameplay events to both Unity Analytics and the Metrics backend, and stores the player's
 * tracking consent in PlayerPrefs. Each consent change is applied to Metrics, CrossPromotion and
 * AdsHelper together. The static constructor sets up Metrics outside the editor. Initialize later
 * re-applies a saved choice.
 */
using System.Collections.Generic;
using SOLVEDEX;
using RentaLia.BI;
using RentaLia.BI.Endpoints;
using Newtonsoft.Json.Linq;
using UnityCommon;
using UnityEngine;
using UnityEngine.Analytics;

public class AnalyticsHelper
{
    public static readonly AnalyticsHelper Instance;

    /// <summary>
    /// Stored value: -1 (absent) means never asked, 1 means consent was given, and 0 means it was
    /// declined.
    /// </summary>
    public const string _playerTrackingConsentKey = "PlayerTrackingConsent";

    public bool HasAskedForTrackingConsent { get { return PlayerPrefs.GetInt(_playerTrackingConsentKey, -1) != -1; } }
    public bool HasTrackingConsent { get { return PlayerPrefs.GetInt(_playerTrackingConsentKey, -1) == 1; } }

    static AnalyticsHelper()
    {
        Instance = new AnalyticsHelper();

        // In the editor, Instance exists but Metrics is neither given device info nor initialised.
        if (Application.isEditor)
        {
            return;
        }

        Metrics.SetDeviceInformation(Device.Platform, Device.OSVersion, Device.Model, Application.version,
            Application.identifier, Device.Language, Device.IDs);
        Metrics.Init(Device.ID, new HTTPMetricsEndpoint(Metrics.ArtemisEndpoint("short_fused")), new JObject());
    }

    public void Initialize()
    {
        // A player who has never answered gets no consent call at all, so the consent prompt can
        // still decide.
        if (!HasAskedForTrackingConsent)
        {
            return;
        }

        // The saved choice is applied later through Timer.In rather than immediately during
        // initialisation.
        Timer.In(1, () =>
        {
            if (HasTrackingConsent)
            {
                AllowTrackingConsent();
            }
            else
            {
                DisallowTrackingConsent();
            }
        });
    }

    public void AllowTrackingConsent()
    {
        Metrics.GiveDataTrackingConsent(true);
        CrossPromotion.GiveDataTrackingConsent(true);
        // Cross-promotion content is loaded only on consent. Declining does not load it.
        CPConfig.Instance.LoadCrossPromo();
        AdsHelper.GiveConsent(true);

        PlayerPrefs.SetInt(_playerTrackingConsentKey, 1);
    }

    public void DisallowTrackingConsent()
    {
        Metrics.GiveDataTrackingConsent(false);
        CrossPromotion.GiveDataTrackingConsent(false);
        AdsHelper.GiveConsent(false);

        PlayerPrefs.SetInt(_playerTrackingConsentKey, 0);
    }
    public void Event(string eventName)
    {
        Analytics.CustomEvent(eventName);
        Metrics.LogEvent(eventName);
    }
    public void Event(string eventName, IDictionary<string, object> eventData)
    {
        Analytics.CustomEvent(eventName, eventData);
        Metrics.LogEvent(eventName, eventData);
    }

    public void Transaction(string productID, decimal cost, string currency)
    {
        Analytics.Transaction(productID, cost, currency, null, null);

        // A productID of "coins100" also logs the event "Purchased_coins100" to both backends.
        Event("Purchased_" + productID);
    }
}
