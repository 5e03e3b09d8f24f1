// The host's scene: analytics and BI metrics: MetricsFlusher, the metrics receiver (stand-in collection server) on loopback and the endpoint setting pointing at it.
using System;
using System.IO;
using Newtonsoft.Json.Linq;
using RentaLia.BI;
using RentaLia.BI.Endpoints;
using Servers;
using UnityCommon;
using UnityEngine;

namespace ShortFusedHost
{
	public partial class SceneBuilder
	{
		// Environment setting: SHORTFUSED_METRICS_RECEIVER=off runs without the receiver (events then wait on disk).
		public const string MetricsReceiverSetting = "SHORTFUSED_METRICS_RECEIVER";
		// What the receiver took, one JSON record a line, in the data folder.
		public const string ReceivedMetricsFile = "received_metrics.jsonl";

		// This run's receiver, null when switched off; each Game.Start starts a new one, as a new process would.
		public static MetricsReceiver MetricsReceiver { get; private set; }

		partial void BuildMetrics()
		{
			if (Get<MetricsFlusher>() == null)
				Add<MetricsFlusher>(Obj("MetricsFlusher"));

			if (MetricsReceiver != null)
				MetricsReceiver.Stop();
			MetricsReceiver = null;
			string folder = Application.persistentDataPath;
			if (!string.Equals(Environment.GetEnvironmentVariable(MetricsReceiverSetting), "off", StringComparison.OrdinalIgnoreCase))
			{
				MetricsReceiver = new MetricsReceiver(0, Path.Combine(folder, ReceivedMetricsFile));
				MetricsReceiver.Start();
				File.WriteAllText(Path.Combine(folder, Metrics.ENDPOINT_SETTING_FILE), MetricsReceiver.Address + "\n");
			}

			// A new process runs AnalyticsHelper's static constructor on first use, in this run's data folder and
			// with the setting above. It runs once in this process, so each start repeats its calls.
			if (!Application.isEditor)
			{
				Metrics.SetDeviceInformation(Device.Platform, Device.OSVersion, Device.Model, Application.version,
					Application.identifier, Device.Language, Device.IDs);
				Metrics.Init(Device.ID, new HTTPMetricsEndpoint(Metrics.ArtemisEndpoint("short_fused")), new JObject());
			}
		}
	}
}
