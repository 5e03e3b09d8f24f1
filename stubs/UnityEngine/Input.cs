// Stand-in for UnityEngine.Input: keys, mouse and touches, set by the host for each frame.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum KeyCode
	{
		None = 0,
		Backspace = 8,
		Tab = 9,
		Return = 13,
		Escape = 27,
		Space = 32,
		A = 97, B = 98, C = 99, D = 100, E = 101, F = 102, G = 103, H = 104, I = 105, J = 106, K = 107, L = 108, M = 109,
		N = 110, O = 111, P = 112, Q = 113, R = 114, S = 115, T = 116, U = 117, V = 118, W = 119, X = 120, Y = 121, Z = 122,
		UpArrow = 273,
		DownArrow = 274,
		RightArrow = 275,
		LeftArrow = 276,
		Mouse0 = 323,
	}

	public enum TouchPhase
	{
		Began = 0,
		Moved = 1,
		Stationary = 2,
		Ended = 3,
		Canceled = 4,
	}

	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public Vector2 deltaPosition { get; set; }
		public TouchPhase phase { get; set; }
		public int tapCount { get; set; }
	}

	public static class Input
	{
		private static readonly HashSet<KeyCode> s_PendingDown = new HashSet<KeyCode>();
		private static readonly HashSet<KeyCode> s_Down = new HashSet<KeyCode>();
		private static readonly Queue<(Vector3 pos, bool held)> s_MouseQueue = new Queue<(Vector3, bool)>();
		private static Vector3 s_MousePosition;
		private static bool s_MouseHeld;
		private static bool s_MouseDown;
		private static bool s_MouseUp;
		private static Touch[] s_Touches = new Touch[0];
		private static Touch[] s_PendingTouches;

		// ---- host side ----
		/// <summary>GetKeyDown(k) (and GetKey(k)) is true during the next frame only.</summary>
		public static void HostKeyDown(KeyCode k)
		{
			s_PendingDown.Add(k);
		}

		/// <summary>Pointer state from the next frame on (one queued state is applied per frame).</summary>
		public static void HostMouse(Vector3 screenPosition, bool held)
		{
			s_MouseQueue.Enqueue((screenPosition, held));
		}

		/// <summary>Touches seen during the next frame only.</summary>
		public static void HostTouches(params Touch[] touches)
		{
			s_PendingTouches = touches ?? new Touch[0];
		}

		/// <summary>Pointer states queued by HostMouse and not yet applied.</summary>
		public static int PendingMouseStates => s_MouseQueue.Count;

		internal static void BeginFrame()
		{
			s_Down.Clear();
			foreach (var k in s_PendingDown) s_Down.Add(k);
			s_PendingDown.Clear();
			s_MouseDown = false;
			s_MouseUp = false;
			if (s_MouseQueue.Count > 0)
			{
				var (pos, held) = s_MouseQueue.Dequeue();
				s_MousePosition = pos;
				if (held && !s_MouseHeld) s_MouseDown = true;
				if (!held && s_MouseHeld) s_MouseUp = true;
				s_MouseHeld = held;
			}
			if (s_PendingTouches != null)
			{
				s_Touches = s_PendingTouches;
				s_PendingTouches = null;
			}
		}

		internal static void EndFrame()
		{
			s_Down.Clear();
			s_MouseDown = false;
			s_MouseUp = false;
			s_Touches = new Touch[0];
		}

		internal static void ResetInput()
		{
			s_PendingDown.Clear();
			s_Down.Clear();
			s_MouseQueue.Clear();
			s_MousePosition = Vector3.zero;
			s_MouseHeld = false;
			s_MouseDown = false;
			s_MouseUp = false;
			s_Touches = new Touch[0];
			s_PendingTouches = null;
		}

		// ---- game side ----
		public static bool GetKeyDown(KeyCode key) { return s_Down.Contains(key); }
		public static bool GetKey(KeyCode key) { return s_Down.Contains(key) || (key == KeyCode.Mouse0 && s_MouseHeld); }

		public static bool GetMouseButtonDown(int button) { return button == 0 && s_MouseDown; }
		public static bool GetMouseButtonUp(int button) { return button == 0 && s_MouseUp; }
		public static bool GetMouseButton(int button) { return button == 0 && s_MouseHeld; }

		public static Vector3 mousePosition => s_MousePosition;

		public static int touchCount => s_Touches.Length;
		public static Touch[] touches => (Touch[])s_Touches.Clone();
	}
}
