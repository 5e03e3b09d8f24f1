// Stand-in for Unity coroutines: StartCoroutine/StopCoroutine, yield null, WaitForSeconds, WaitForSecondsRealtime, WaitUntil, nested IEnumerators.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction
	{
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour m_Owner;
		internal readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
		internal object m_Wait;
		internal double m_WaitUntilTime;
		internal int m_LastStepFrame = -1;
		internal bool m_Done;

		internal Coroutine() { }
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float m_Seconds;

		public WaitForSeconds(float seconds) { m_Seconds = seconds; }
	}

	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }

		public object Current => null;
		public bool MoveNext() { return keepWaiting; }
		public virtual void Reset() { }
	}

	public class WaitForSecondsRealtime : CustomYieldInstruction
	{
		private double m_WaitUntil = -1;

		public float waitTime { get; set; }

		public WaitForSecondsRealtime(float time) { waitTime = time; }

		public override bool keepWaiting
		{
			get
			{
				if (m_WaitUntil < 0)
					m_WaitUntil = Time.s_Realtime + waitTime;
				bool wait = Time.s_Realtime < m_WaitUntil - 1e-6;
				if (!wait) m_WaitUntil = -1;
				return wait;
			}
		}

		public override void Reset() { m_WaitUntil = -1; }
	}

	public sealed class WaitUntil : CustomYieldInstruction
	{
		private readonly Func<bool> m_Predicate;

		public WaitUntil(Func<bool> predicate) { m_Predicate = predicate; }

		public override bool keepWaiting => !m_Predicate();
	}

	public partial class MonoBehaviour
	{
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			if (routine == null)
				throw new NullReferenceException("routine is null");
			if (m_GameObject == null || !m_GameObject.activeInHierarchy || m_Destroyed)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
				return null;
			}
			return Engine.StartCoroutine(this, routine);
		}

		public void StopCoroutine(Coroutine routine)
		{
			if (routine == null) return;
			Engine.StopCoroutine(routine);
		}

		public void StopAllCoroutines()
		{
			Engine.StopCoroutinesOf(this);
		}
	}

	public static partial class Engine
	{
		private static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			var co = new Coroutine { m_Owner = owner };
			co.m_Stack.Push(routine);
			s_Coroutines.Add(co);
			Step(co);
			return co;
		}

		internal static void StopCoroutine(Coroutine co)
		{
			co.m_Done = true;
			co.m_Stack.Clear();
		}

		internal static void StopCoroutinesOf(MonoBehaviour owner)
		{
			foreach (var co in s_Coroutines)
				if (ReferenceEquals(co.m_Owner, owner))
					StopCoroutine(co);
		}

		private static void ResetCoroutines()
		{
			foreach (var co in s_Coroutines) StopCoroutine(co);
			s_Coroutines.Clear();
		}

		// Runs the coroutine until its next yield; a yielded IEnumerator runs at once as a sub-coroutine.
		private static void Step(Coroutine co)
		{
			co.m_LastStepFrame = Time.frameCount;
			co.m_Wait = null;
			while (!co.m_Done)
			{
				if (co.m_Stack.Count == 0)
				{
					co.m_Done = true;
					return;
				}
				var top = co.m_Stack.Peek();
				bool more;
				try
				{
					more = top.MoveNext();
				}
				catch (Exception e)
				{
					ReportException(e);
					StopCoroutine(co);
					return;
				}
				if (co.m_Done) return; // stopped from inside
				if (!more)
				{
					co.m_Stack.Pop();
					continue;
				}
				object y = top.Current;
				if (y is IEnumerator nested)
				{
					co.m_Stack.Push(nested);
					continue;
				}
				co.m_Wait = y;
				if (y is WaitForSeconds w)
					co.m_WaitUntilTime = Time.s_Time + w.m_Seconds;
				return;
			}
		}

		private static bool Ready(Coroutine co)
		{
			if (co.m_LastStepFrame == Time.frameCount) return false;
			switch (co.m_Wait)
			{
				case null: return true;
				case WaitForSeconds _: return Time.s_Time >= co.m_WaitUntilTime - 1e-6;
				case Coroutine other: return other.m_Done;
				default: return true;
			}
		}

		private static void RunCoroutines()
		{
			foreach (var co in s_Coroutines.ToArray())
			{
				if (co.m_Done) continue;
				var owner = co.m_Owner;
				if (owner.m_Destroyed || owner.m_GameObject == null || !owner.m_GameObject.activeInHierarchy)
				{
					StopCoroutine(co);
					continue;
				}
				if (Ready(co))
					Step(co);
			}
			s_Coroutines.RemoveAll(c => c.m_Done);
		}
	}
}
