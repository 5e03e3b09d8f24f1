// The host's scene: analytics and BI metrics: MetricsFlusher, the metrics receiver (stand-in collection server) on loopback and the endpoint setting pointing at it.
using System;
using System.IO;
using System.Linq;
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
		partial void BuildMetrics()
		{
			if (Get<MetricsFlusher>() == null)
				Add<MetricsFlusher>(Obj("MetricsFlusher"));

			MetricsServer.PointGameAtIt(Application.persistentDataPath);

			// A new process runs AnalyticsHelper's static constructor on first use, in this run's data folder and
			// with the setting above. It ran once in this process, so each start repeats its calls.
			if (!Application.isEditor)
			{
				Metrics.SetDeviceInformation(Device.Platform, Device.OSVersion, Device.Model, Application.version,
					Application.identifier, Device.Language, Device.IDs);
				Metrics.Init(Device.ID, new HTTPMetricsEndpoint(Metrics.ArtemisEndpoint("short_fused")), new JObject());
			}
		}
	}

	// The metrics collection server the host runs for RentaLia.BI: one per process on 127.0.0.1, keeping its port.
	// SHORTFUSED_METRICS=off in the environment leaves it stopped (events then wait on disk).
	public static class MetricsServer
	{
		// What the receiver took, one JSON record a line, in the data folder.
		public const string StoreFile = "received_metrics.jsonl";

		static MetricsReceiver receiver;

		public static MetricsReceiver Receiver
		{
			get
			{
				if (receiver == null)
				{
					receiver = new MetricsReceiver();
					receiver.Start();  // takes a port
					if (string.Equals(Environment.GetEnvironmentVariable("SHORTFUSED_METRICS"), "off", StringComparison.OrdinalIgnoreCase))
						receiver.Stop();
				}
				return receiver;
			}
		}

		public static bool Running
		{
			get { return Receiver.Running; }
		}

		public static void Start()
		{
			Receiver.Start();
		}

		public static void Stop()
		{
			Receiver.Stop();
		}

		// Writes the MetricsServer setting (servers.json in the data folder) with the receiver's address and keeps
		// what arrives in that folder too. While stopped it still points there: nothing answers, as with the server down.
		public static void PointGameAtIt(string dataDir)
		{
			var r = Receiver;
			r.StorePath = Path.Combine(dataDir, StoreFile);
			var path = Path.Combine(dataDir, Metrics.SETTINGS_FILE);
			ServerSettings.Write(path, Metrics.ENDPOINT_SETTING_KEY, r.Address);
		}

		// "metrics" commands: metrics | metrics start | metrics stop. Shows the receiver's state and what it took.
		public static string Command(string argument)
		{
			switch ((argument ?? "").Trim().ToLowerInvariant())
			{
				case "":
					break;
				case "start":
					Start();
					break;
				case "stop":
					Stop();
					break;
				default:
					return "usage: metrics [start | stop]\n";
			}
			var records = Receiver.Records;
			var names = records.Select(r => (string)JObject.Parse(r)["event"]);
			return "metrics: " + (Running ? "receiving at " + Receiver.Address : "stopped") + ", " + records.Count + " received"
				+ (records.Count > 0 ? ": " + string.Join(", ", names) : "") + "\n";
		}
	}
}
