// Stand-in for RentaLia's metrics collection server (the HTTP endpoint behind Metrics.ArtemisEndpoint): takes posted events on loopback and keeps them.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace Servers
{
	// POST /<game>/events with one JSON object: 200 and kept; a body that is not a JSON object: 400;
	// another path: 404; another method: 405. Kept records are in memory (Records) and, while StorePath
	// is set, appended to that file one a line, so what arrived can be seen after a run.
	public sealed class MetricsReceiver : IDisposable
	{
		private static readonly JsonSerializerOptions Readable = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

		private readonly object _gate = new object();
		private readonly List<string> _records = new List<string>();
		private string _storePath;
		private HttpListener _listener;
		private System.Threading.Thread _thread;
		private int _port;

		// port 0 takes a free one; a restarted receiver keeps the port it had.
		public MetricsReceiver(int port = 0)
		{
			_port = port;
		}

		public int Port { get { return _port; } }
		public string Address { get { return "http://127.0.0.1:" + _port; } }
		public bool Running { get { lock (_gate) return _listener != null; } }

		public string StorePath
		{
			get { lock (_gate) return _storePath; }
			set { lock (_gate) _storePath = value; }
		}

		// The records received so far (the posted JSON, compact), oldest first.
		public List<string> Records
		{
			get { lock (_gate) return new List<string>(_records); }
		}

		public void Start()
		{
			lock (_gate)
			{
				if (_listener != null)
					return;
				var listener = Listen();
				_listener = listener;
				_thread = new System.Threading.Thread(() => Serve(listener)) { IsBackground = true, Name = "MetricsReceiver:" + _port };
				_thread.Start();
			}
		}

		public void Stop()
		{
			System.Threading.Thread thread;
			lock (_gate)
			{
				if (_listener == null)
					return;
				_listener.Close();
				_listener = null;
				thread = _thread;
				_thread = null;
			}
			thread.Join(1000);
		}

		public void Dispose()
		{
			Stop();
		}

		private HttpListener Listen()
		{
			for (int attempt = 0; ; attempt++)
			{
				int port = _port != 0 ? _port : FreePort();
				var listener = new HttpListener();
				listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
				try
				{
					listener.Start();
					_port = port;
					return listener;
				}
				catch (HttpListenerException)
				{
					listener.Close();
					// a free port can be taken between the check and the bind: try another (a fixed port fails)
					if (_port != 0 || attempt >= 4)
						throw;
				}
			}
		}

		private static int FreePort()
		{
			var probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			int port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			return port;
		}

		private void Serve(HttpListener listener)
		{
			while (true)
			{
				HttpListenerContext context;
				try
				{
					context = listener.GetContext();
				}
				catch (HttpListenerException)
				{
					return;
				}
				catch (ObjectDisposedException)
				{
					return;
				}
				catch (InvalidOperationException)
				{
					return;
				}
				try
				{
					Answer(context);
				}
				catch (HttpListenerException)
				{
					// the client went away before the answer
				}
				catch (IOException)
				{
				}
			}
		}

		private void Answer(HttpListenerContext context)
		{
			var request = context.Request;
			var response = context.Response;
			string[] path = request.Url.AbsolutePath.Trim('/').Split('/');
			if (path.Length != 2 || path[0].Length == 0 || path[1] != "events")
			{
				Reply(response, 404, "{\"error\":\"no such endpoint\"}");
				return;
			}
			if (request.HttpMethod != "POST")
			{
				response.AddHeader("Allow", "POST");
				Reply(response, 405, "{\"error\":\"POST only\"}");
				return;
			}

			string body;
			using (var reader = new StreamReader(request.InputStream, request.ContentEncoding ?? Encoding.UTF8))
				body = reader.ReadToEnd();
			string record = Compact(body);
			if (record == null)
			{
				Reply(response, 400, "{\"error\":\"expected one JSON object\"}");
				return;
			}
			lock (_gate)
			{
				_records.Add(record);
				if (_storePath != null)
					Store(_storePath, record);
			}
			Reply(response, 200, "{\"accepted\":1}");
		}

		private static void Store(string path, string record)
		{
			try
			{
				File.AppendAllText(path, record + "\n");
			}
			catch (IOException)
			{
				// the store is a copy for people to read; the record is kept in memory
			}
			catch (UnauthorizedAccessException)
			{
			}
		}

		// The body as one line of JSON, or null when it is not a JSON object.
		private static string Compact(string body)
		{
			try
			{
				using (var document = JsonDocument.Parse(body))
				{
					if (document.RootElement.ValueKind != JsonValueKind.Object)
						return null;
					return JsonSerializer.Serialize(document.RootElement, Readable);
				}
			}
			catch (JsonException)
			{
				return null;
			}
		}

		private static void Reply(HttpListenerResponse response, int status, string json)
		{
			byte[] bytes = Encoding.UTF8.GetBytes(json);
			response.StatusCode = status;
			response.ContentType = "application/json";
			response.ContentLength64 = bytes.Length;
			response.OutputStream.Write(bytes, 0, bytes.Length);
			response.Close();
		}
	}
}
