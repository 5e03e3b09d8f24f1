using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using Newtonsoft.Json.Linq;
using UnityEngine;

/// <summary>
/// Asks a time server for the time (milliseconds since 1970, UTC), so daily rewards can't be had by changing the clock.
/// The query is the standard 48-byte NTP packet over UDP, sent off the main thread; after an answer ServerTime
/// advances with the local clock. The server is a setting: "NTPServer" ("host" or "host:port") in servers.json
/// in Application.persistentDataPath.
/// </summary>
public class NTPChecker : MonoBehaviour
{
	public const string SettingsFile = "servers.json";
	public const string ServerSettingKey = "NTPServer";

	private const string k_defaultServer = "pool.ntp.org";
	private const int k_ntpPort = 123;
	private const int k_timeoutMs = 3000;
	private const int k_packetSize = 48;
	private const long k_dayMs = 24L * 3600 * 1000;
	private const long k_ntpToUnixMs = 2208988800L * 1000;

	private static NTPChecker _instance;

	private readonly object _answersLock = new object();
	private readonly Queue<Action> _answers = new Queue<Action>();
	private int _requestsInFlight;

	private long _serverTimeAtAnswer;
	private float _realtimeAtAnswer;

	public static NTPChecker Instance
	{
		get
		{
			return _instance != null ? _instance : (_instance = FindObjectOfType<NTPChecker>());
		}
	}

	public bool HasReceivedServerTime { get; private set; }

	/// <summary>
	/// Milliseconds since 1970-01-01 UTC by the server's clock; 0 before the first answer.
	/// </summary>
	public long ServerTime
	{
		get
		{
			if (!HasReceivedServerTime)
				return 0;
			return _serverTimeAtAnswer + (long)((Time.realtimeSinceStartup - _realtimeAtAnswer) * 1000f);
		}
	}

	/// <summary>
	/// True while a query is out, waiting for the server's answer (Update delivers it on the next frame).
	/// </summary>
	public bool IsRequesting
	{
		get { return System.Threading.Volatile.Read(ref _requestsInFlight) > 0; }
	}

	/// <summary>
	/// The next day boundary (UTC midnight) after a server time, both in milliseconds.
	/// </summary>
	public static long NextDay(long time)
	{
		long day = time / k_dayMs;
		if (time % k_dayMs < 0)
			day--;
		return (day + 1) * k_dayMs;
	}

	/// <summary>
	/// Asks the server; calls onTime with the server time, or onFail, on the main thread (from Update).
	/// </summary>
	public void RequestNTP(Action<long> onTime, Action onFail)
	{
		var server = ServerSetting();
		System.Threading.Interlocked.Increment(ref _requestsInFlight);

		var worker = new System.Threading.Thread(() =>
		{
			Action answer;
			try
			{
				long stamp;
				long time = Query(server, out stamp);
				answer = () => Answered(time, stamp, onTime);
			}
			catch (Exception e)
			{
				string reason = e.Message;
				answer = () => Failed(server, reason, onFail);
			}
			lock (_answersLock)
			{
				_answers.Enqueue(answer);
			}
			System.Threading.Interlocked.Decrement(ref _requestsInFlight);
		});
		worker.IsBackground = true;
		worker.Name = "NTPChecker";
		worker.Start();
	}

	private void Awake()
	{
		if (_instance != null && _instance != this)
		{
			Destroy(gameObject);
			return;
		}
		_instance = this;
	}

	private void Start()
	{
		RequestNTP(null, null);
	}

	private void Update()
	{
		while (true)
		{
			Action answer;
			lock (_answersLock)
			{
				if (_answers.Count == 0)
					return;
				answer = _answers.Dequeue();
			}
			answer();
		}
	}

	private void OnDestroy()
	{
		if (_instance == this)
			_instance = null;
	}

	private void Answered(long time, long stamp, Action<long> onTime)
	{
		// the answer may have waited for this frame: count the wait as server time passed
		long waited = (System.Diagnostics.Stopwatch.GetTimestamp() - stamp) * 1000 / System.Diagnostics.Stopwatch.Frequency;
		_serverTimeAtAnswer = time + waited;
		_realtimeAtAnswer = Time.realtimeSinceStartup;
		HasReceivedServerTime = true;

		if (onTime != null)
			onTime(ServerTime);
	}

	private void Failed(string server, string reason, Action onFail)
	{
		Debug.LogWarning("NTP: no time from " + server + ": " + reason);

		if (onFail != null)
			onFail();
	}

	private static string ServerSetting()
	{
		try
		{
			var path = Path.Combine(Application.persistentDataPath, SettingsFile);
			if (File.Exists(path))
			{
				var value = JObject.Parse(File.ReadAllText(path))[ServerSettingKey];
				if (value != null && !string.IsNullOrEmpty((string)value))
					return (string)value;
			}
		}
		catch (Exception e)
		{
			Debug.LogWarning("NTP: cannot read " + SettingsFile + ": " + e.Message);
		}
		return k_defaultServer;
	}

	// One query: returns the server's time in ms since 1970 at the moment the answer came,
	// and that moment as a Stopwatch timestamp.
	private static long Query(string server, out long stamp)
	{
		string host = server;
		int port = k_ntpPort;
		int colon = server.LastIndexOf(':');
		if (colon > 0 && server.IndexOf(':') == colon)
		{
			host = server.Substring(0, colon);
			port = int.Parse(server.Substring(colon + 1));
		}

		IPAddress address = null;
		foreach (var candidate in Dns.GetHostAddresses(host))
		{
			if (address == null || candidate.AddressFamily == AddressFamily.InterNetwork)
				address = candidate;
			if (address.AddressFamily == AddressFamily.InterNetwork)
				break;
		}
		if (address == null)
			throw new SocketException((int)SocketError.HostNotFound);

		using (var socket = new Socket(address.AddressFamily, SocketType.Dgram, ProtocolType.Udp))
		{
			socket.SendTimeout = k_timeoutMs;
			socket.ReceiveTimeout = k_timeoutMs;
			socket.Connect(new IPEndPoint(address, port));

			var request = new byte[k_packetSize];
			request[0] = 0x1B; // leap indicator 0, version 3, mode 3 (client)
			WriteTimestamp(request, 40, (DateTime.UtcNow - DateTime.UnixEpoch).Ticks / TimeSpan.TicksPerMillisecond);

			long sent = System.Diagnostics.Stopwatch.GetTimestamp();
			socket.Send(request);

			var answer = new byte[k_packetSize];
			int length = socket.Receive(answer);
			stamp = System.Diagnostics.Stopwatch.GetTimestamp();

			if (length < k_packetSize || (answer[0] & 7) != 4 || answer[1] == 0)
				throw new InvalidDataException("not an NTP server answer");
			for (int i = 40; i < 48; i++)
			{
				if (answer[i - 16] != request[i])
					throw new InvalidDataException("answer to another query");
			}

			long received = ReadTimestamp(answer, 32);
			long transmitted = ReadTimestamp(answer, 40);
			long roundTrip = (stamp - sent) * 1000 / System.Diagnostics.Stopwatch.Frequency - (transmitted - received);
			return transmitted + Math.Max(0, roundTrip) / 2;
		}
	}

	private static long ReadTimestamp(byte[] packet, int at)
	{
		ulong value = 0;
		for (int i = 0; i < 8; i++)
			value = (value << 8) | packet[at + i];
		long seconds = (long)(value >> 32);
		long fraction = (long)(value & 0xFFFFFFFFUL);
		return seconds * 1000 + (fraction * 1000 >> 32) - k_ntpToUnixMs;
	}

	private static void WriteTimestamp(byte[] packet, int at, long unixMs)
	{
		long ntpMs = unixMs + k_ntpToUnixMs;
		ulong value = ((ulong)(ntpMs / 1000) << 32) | ((ulong)(ntpMs % 1000) << 32) / 1000;
		for (int i = 7; i >= 0; i--)
		{
			packet[at + i] = (byte)(value & 0xFF);
			value >>= 8;
		}
	}
}
