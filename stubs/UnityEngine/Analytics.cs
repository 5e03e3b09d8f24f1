// Stand-in for UnityEngine.Analytics.Analytics: records each CustomEvent and Transaction call so a run can see them.
using System;
using System.Collections.Generic;

namespace UnityEngine.Analytics
{
	public enum AnalyticsResult
	{
		Ok = 0,
		NotInitialized = 1,
		AnalyticsDisabled = 2,
		TooManyItems = 3,
		SizeLimitReached = 4,
		TooManyRequests = 5,
		InvalidData = 6,
		UnsupportedPlatform = 7,
	}

	/// <summary>One recorded call: Kind is "CustomEvent" or "Transaction".</summary>
	public sealed class AnalyticsCall
	{
		public string Kind;
		public string Name;
		public Dictionary<string, object> Data;
		public decimal Amount;
		public string Currency;
		public string Receipt;
		public string Signature;

		public override string ToString()
		{
			if (Kind == "Transaction")
				return "Transaction " + Name + " " + Amount + " " + Currency;
			var parts = new List<string>();
			if (Data != null)
				foreach (var kv in Data) parts.Add(kv.Key + "=" + kv.Value);
			return "CustomEvent " + Name + (parts.Count > 0 ? " {" + string.Join(", ", parts) + "}" : "");
		}
	}

	public static class Analytics
	{
		public static readonly List<AnalyticsCall> Calls = new List<AnalyticsCall>();

		public static AnalyticsResult CustomEvent(string customEventName)
		{
			return CustomEvent(customEventName, null);
		}

		public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData)
		{
			Calls.Add(new AnalyticsCall
			{
				Kind = "CustomEvent",
				Name = customEventName,
				Data = eventData == null ? new Dictionary<string, object>() : new Dictionary<string, object>(eventData),
			});
			return AnalyticsResult.Ok;
		}

		public static AnalyticsResult Transaction(string productId, decimal amount, string currency, string receiptPurchaseData, string signature)
		{
			Calls.Add(new AnalyticsCall
			{
				Kind = "Transaction",
				Name = productId,
				Amount = amount,
				Currency = currency,
				Receipt = receiptPurchaseData,
				Signature = signature,
			});
			return AnalyticsResult.Ok;
		}
	}
}
