using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RentaLia.BI.Endpoints;
using UnityEngine;
namespace RentaLia.BI
{
	// RentaLia's BI metrics. LogEvent turns an event into a JSON record (name, time, device, data) and
	// queues it in memory; a background sender writes queued records to a file queue in the data folder
	// and posts them to the endpoint, oldest first, removing each once the endpoint accepted it, so what
	// was not sent is sent on a later run. Nothing is logged or sent without data-tracking consent,
	// which each Init session starts without.
	public static class Metrics
	{
		// Setting: the endpoint's base address, a "MetricsServer" string in servers.json in the data folder.
		public const string SETTINGS_FILE = "servers.json";
		public const string ENDPOINT_SETTING_KEY = "MetricsServer";
		public const string DEFAULT_ENDPOINT = "http://localhost:8787";
		public const string QUEUE_FILE = "metrics.queue";

		private const long MEMORY_QUEUE_SIZE = 256 * 1024;
		private const long FILE_QUEUE_SIZE = 4 * 1024 * 1024;
		private const int POLL_MILLISECONDS = 50;
		private const int RETRY_MILLISECONDS = 1000;

		// The state lives in one object that is never replaced; Init starts a new session in it.
		private static readonly State state = new State();

		public static void SetDeviceInformation(string platform, string osVersion, string model, string appVersion, string bundleId, string language, IDictionary<string, string> ids)
		{
			JObject device = new JObject();
			device["platform"] = platform;
			device["os_version"] = osVersion;
			device["model"] = model;
			device["app_version"] = appVersion;
			device["bundle_id"] = bundleId;
			device["language"] = language;
			device["ids"] = ids != null ? JObject.FromObject(ids) : new JObject();
			lock (state)
			{
				state.device = device;
			}
		}

		// Sets up sending for this device to endpoint; data's properties go into every record. The queue
		// file opens with the first consent. A second Init stops the first session and starts anew.
		public static void Init(string deviceId, HTTPMetricsEndpoint endpoint, JObject data)
		{
			lock (state)
			{
				if (state.session != null)
				{
					state.session.Stop();
				}
				string queue = Path.Combine(Application.persistentDataPath, QUEUE_FILE);
				JObject properties = data != null ? (JObject)data.DeepClone() : new JObject();
				state.session = new Session(deviceId, (JObject)state.device.DeepClone(), properties, endpoint, queue);
			}
		}

		// The collection address for a game: <base>/<game>/events, the base read from the endpoint setting.
		public static string ArtemisEndpoint(string game)
		{
			string address = DEFAULT_ENDPOINT;
			string settings = Path.Combine(Application.persistentDataPath, SETTINGS_FILE);
			try
			{
				if (File.Exists(settings))
				{
					JToken saved = JObject.Parse(File.ReadAllText(settings))[ENDPOINT_SETTING_KEY];
					if (saved != null && saved.Type == JTokenType.String && ((string)saved).Trim().Length > 0)
					{
						address = ((string)saved).Trim();
					}
				}
			}
			catch (Exception ex) when (ex is IOException || ex is JsonException)
			{
				Debug.LogWarning(SETTINGS_FILE + " unreadable: " + ex.Message);
			}
			return address.TrimEnd('/') + "/" + Uri.EscapeDataString(game) + "/events";
		}

		public static void GiveDataTrackingConsent(bool consent)
		{
			Session session = Current;
			if (session != null)
			{
				session.SetConsent(consent);
			}
		}

		public static void LogEvent(string name)
		{
			LogEvent(name, null);
		}

		public static void LogEvent(string name, IDictionary<string, object> data)
		{
			Session session = Current;
			if (session != null)
			{
				session.Log(name, data);
			}
		}

		// Writes what is queued in memory to disk and stops sending (on quit).
		public static void Stop()
		{
			Session session = Current;
			if (session != null)
			{
				session.Stop();
			}
		}

		// True while logged events are only in memory.
		public static bool HasUnpersistedEvents
		{
			get
			{
				Session session = Current;
				return session != null && session.HasUnpersistedEvents;
			}
		}

		private static Session Current
		{
			get
			{
				lock (state)
				{
					return state.session;
				}
			}
		}

		private sealed class State
		{
			public JObject device = new JObject();
			public Session session;
		}

		private sealed class Session
		{
			private readonly object gate = new object();
			private readonly string deviceId;
			private readonly JObject device;
			private readonly JObject properties;
			private readonly HTTPMetricsEndpoint endpoint;
			private readonly string queuePath;
			private readonly MetricsMemoryQueue memory;
			private readonly AutoResetEvent wake = new AutoResetEvent(false);
			private MetricsFileQueue file;
			private Thread sender;
			private volatile bool running = true;
			private volatile bool consent;

			public Session(string deviceId, JObject device, JObject properties, HTTPMetricsEndpoint endpoint, string queuePath)
			{
				this.deviceId = deviceId;
				this.device = device;
				this.properties = properties;
				this.endpoint = endpoint;
				this.queuePath = queuePath;
				memory = new MetricsMemoryQueue("metrics memory queue " + Guid.NewGuid().ToString("N"), MEMORY_QUEUE_SIZE);
			}

			public bool HasUnpersistedEvents
			{
				get
				{
					lock (gate)
					{
						return !memory.IsEmpty;
					}
				}
			}

			public void SetConsent(bool consent)
			{
				if (consent)
				{
					start();
				}
				this.consent = consent;
				wake.Set();
			}

			public void Log(string name, IDictionary<string, object> data)
			{
				if (!consent)
				{
					return;
				}
				string record = Record(name, data);
				lock (gate)
				{
					if (!running || sender == null)
					{
						return;
					}
					try
					{
						memory.Enqueue(record);
					}
					catch (MetricsException ex)
					{
						Debug.LogWarning("Metrics event dropped: " + ex.Message);
						return;
					}
				}
				wake.Set();
			}

			// Stops the sender (waiting for a post under way) and writes what is left in memory to disk.
			public void Stop()
			{
				Thread stopping;
				lock (gate)
				{
					if (!running)
					{
						return;
					}
					running = false;
					stopping = sender;
				}
				if (stopping == null)
				{
					return;
				}
				wake.Set();
				stopping.Join(HTTPMetricsEndpoint.TIMEOUT_MILLISECONDS + 500);
				lock (gate)
				{
					persist();
				}
			}

			// Opens the queue file and starts the sender, once.
			private void start()
			{
				lock (gate)
				{
					if (!running || sender != null || endpoint == null)
					{
						return;
					}
					try
					{
						Directory.CreateDirectory(Path.GetDirectoryName(queuePath));
						file = new MetricsFileQueue(queuePath, FILE_QUEUE_SIZE);
					}
					catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException || ex is MetricsException)
					{
						Debug.LogWarning("Metrics not started: " + ex.Message);
						running = false;
						return;
					}
					sender = new Thread(Send) { IsBackground = true, Name = "Metrics sender" };
					sender.Start();
				}
			}

			private string Record(string name, IDictionary<string, object> data)
			{
				JObject values = new JObject();
				if (data != null)
				{
					foreach (KeyValuePair<string, object> pair in data)
					{
						values[pair.Key] = Value(pair.Value);
					}
				}
				JObject record = new JObject();
				record["id"] = Guid.NewGuid().ToString("N");
				record["event"] = name;
				record["time"] = DateTime.UtcNow.ToString("yyyy-MM-dd'T'HH:mm:ss.fff'Z'", CultureInfo.InvariantCulture);
				record["device_id"] = deviceId;
				record["device"] = device.DeepClone();
				record["properties"] = properties.DeepClone();
				record["data"] = values;
				return record.ToString(Formatting.None);
			}

			private static JToken Value(object value)
			{
				if (value == null)
				{
					return JValue.CreateNull();
				}
				try
				{
					return JToken.FromObject(value);
				}
				catch (JsonException)
				{
					return new JValue(value.ToString());
				}
			}

			private void Send()
			{
				long retryAt = 0;
				while (running)
				{
					bool sent = false;
					try
					{
						lock (gate)
						{
							if (!running)
							{
								break;
							}
							persist();
						}
						MetricsQueuePeekResult oldest = new MetricsQueuePeekResult(0, null);
						bool any = false;
						if (consent && Environment.TickCount64 >= retryAt)
						{
							lock (gate)
							{
								any = file.TryPeek(out oldest);
							}
							if (any && endpoint.Send(oldest.stringValue))
							{
								lock (gate)
								{
									file.Remove(oldest);
								}
								sent = true;
							}
							else if (any)
							{
								retryAt = Environment.TickCount64 + RETRY_MILLISECONDS;
							}
						}
					}
					catch (Exception ex)
					{
						// An exception would end the program from this thread: report it and try again later.
						Debug.LogWarning("Metrics sender: " + ex.Message);
						retryAt = Environment.TickCount64 + RETRY_MILLISECONDS;
					}
					if (!sent)
					{
						wake.WaitOne(POLL_MILLISECONDS);
					}
				}
			}

			// Moves every record from memory to the file queue; one that can't be written is dropped.
			private void persist()
			{
				MetricsQueuePeekResult next;
				while (memory.TryPeek(out next))
				{
					try
					{
						file.Enqueue(next.stringValue);
					}
					catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException || ex is MetricsException)
					{
						Debug.LogWarning("Metrics event dropped: " + ex.Message);
					}
					memory.Remove(next);
				}
			}
		}
	}
}
