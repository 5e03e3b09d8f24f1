// Stand-in for an NTP time server (the 48-byte NTP packet over UDP): answers on loopback with this machine's clock plus an offset.
using System;
using System.Net;
using System.Net.Sockets;

namespace Servers
{
	public sealed class NtpServer : IDisposable
	{
		private const int PacketSize = 48;
		private static readonly DateTime NtpEpoch = new DateTime(1900, 1, 1, 0, 0, 0, DateTimeKind.Utc);

		private readonly object _gate = new object();
		private Socket _socket;
		private System.Threading.Thread _thread;
		private int _port;
		private long _offsetTicks;
		private int _answered;

		// port 0 takes a free one; a restarted server keeps the port it had.
		public NtpServer(int port = 0)
		{
			_port = port;
		}

		// Added to this machine's clock in every answer, so a run can pretend another day.
		public TimeSpan Offset
		{
			get { return TimeSpan.FromTicks(System.Threading.Interlocked.Read(ref _offsetTicks)); }
			set { System.Threading.Interlocked.Exchange(ref _offsetTicks, value.Ticks); }
		}

		public int Port { get { return _port; } }
		public string Address { get { return "127.0.0.1:" + _port; } }
		public bool Running { get { lock (_gate) return _socket != null; } }
		public int Answered { get { return System.Threading.Volatile.Read(ref _answered); } }

		public void Start()
		{
			lock (_gate)
			{
				if (_socket != null)
					return;
				var socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
				socket.Bind(new IPEndPoint(IPAddress.Loopback, _port));
				_port = ((IPEndPoint)socket.LocalEndPoint).Port;
				_socket = socket;
				_thread = new System.Threading.Thread(() => Serve(socket)) { IsBackground = true, Name = "NtpServer:" + _port };
				_thread.Start();
			}
		}

		public void Stop()
		{
			System.Threading.Thread thread;
			lock (_gate)
			{
				if (_socket == null)
					return;
				_socket.Close();
				_socket = null;
				thread = _thread;
				_thread = null;
			}
			thread.Join(1000);
		}

		public void Dispose()
		{
			Stop();
		}

		private void Serve(Socket socket)
		{
			var request = new byte[512];
			while (true)
			{
				EndPoint client = new IPEndPoint(IPAddress.Any, 0);
				int length;
				try
				{
					length = socket.ReceiveFrom(request, ref client);
				}
				catch (SocketException e)
				{
					// a client that went away makes Linux report its ICMP error here; keep serving
					if (e.SocketErrorCode == SocketError.ConnectionReset || e.SocketErrorCode == SocketError.ConnectionRefused)
						continue;
					return;
				}
				catch (ObjectDisposedException)
				{
					return;
				}

				var received = DateTime.UtcNow + Offset;
				var answer = Answer(request, length, received);
				if (answer == null)
					continue;
				try
				{
					socket.SendTo(answer, client);
					System.Threading.Interlocked.Increment(ref _answered);
				}
				catch (SocketException)
				{
				}
				catch (ObjectDisposedException)
				{
					return;
				}
			}
		}

		// RFC 5905 server reply to a client (mode 3) request; anything else gets no answer.
		private byte[] Answer(byte[] request, int length, DateTime received)
		{
			if (length < PacketSize)
				return null;
			int version = (request[0] >> 3) & 7;
			int mode = request[0] & 7;
			if (mode != 3 || version < 1)
				return null;

			var answer = new byte[PacketSize];
			answer[0] = (byte)((version << 3) | 4); // leap indicator 0, client's version, mode 4 (server)
			answer[1] = 1;                          // stratum 1: its own reference clock
			answer[2] = request[2];                 // poll interval, as asked
			answer[3] = unchecked((byte)-20);       // precision, about a microsecond
			// root delay (4..7) 0; root dispersion (8..11) about 1 ms
			answer[11] = 66;
			answer[12] = (byte)'L';                 // reference id "LOCL": the local clock
			answer[13] = (byte)'O';
			answer[14] = (byte)'C';
			answer[15] = (byte)'L';
			WriteTimestamp(answer, 16, received);            // reference timestamp
			Buffer.BlockCopy(request, 40, answer, 24, 8);    // origin: the client's transmit timestamp
			WriteTimestamp(answer, 32, received);            // receive timestamp
			WriteTimestamp(answer, 40, DateTime.UtcNow + Offset); // transmit timestamp
			return answer;
		}

		private static void WriteTimestamp(byte[] packet, int at, DateTime utc)
		{
			long ticks = (utc - NtpEpoch).Ticks;
			ulong seconds = (ulong)(ticks / TimeSpan.TicksPerSecond);
			ulong fraction = (ulong)(ticks % TimeSpan.TicksPerSecond) * 0x100000000UL / (ulong)TimeSpan.TicksPerSecond;
			ulong value = (seconds << 32) | (fraction & 0xFFFFFFFFUL);
			for (int i = 7; i >= 0; i--)
			{
				packet[at + i] = (byte)(value & 0xFF);
				value >>= 8;
			}
		}
	}
}
