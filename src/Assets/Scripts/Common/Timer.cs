using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Calls a method after a delay, counted in game (scaled) time by a hidden
/// object that is created on first use. Usable from any class:
/// Timer.In(0.5f, DoSomething);
/// </summary>
public class Timer : MonoBehaviour
{
	public delegate void Callback();

	/// <summary>
	/// Pass a Handle to Timer.In to be able to cancel the call later.
	/// Cancel stops every call that was scheduled with this handle and has not run yet;
	/// the handle can be passed to Timer.In again afterwards.
	/// </summary>
	public class Handle
	{
		internal int generation;

		public void Cancel()
		{
			generation++;
		}
	}

	private class Entry
	{
		public float timeLeft;
		public Callback callback;
		public Handle handle;
		public int generation;

		public bool Cancelled
		{
			get { return handle != null && handle.generation != generation; }
		}
	}

	private static Timer _instance;

	private readonly List<Entry> _entries = new List<Entry>();
	private readonly List<Entry> _due = new List<Entry>();

	private static Timer Instance
	{
		get
		{
			if (_instance == null)
			{
				var go = new GameObject("Timer");
				DontDestroyOnLoad(go);
				_instance = go.AddComponent<Timer>();
			}
			return _instance;
		}
	}

	/// <summary>
	/// Calls callback once delay seconds of game time have passed (from the next frame on).
	/// Returns the handle that cancels it (the one passed in, or a new one).
	/// </summary>
	public static Handle In(float delay, Callback callback, Handle handle = null)
	{
		if (handle == null)
		{
			handle = new Handle();
		}

		if (callback == null)
		{
			return handle;
		}

		Instance._entries.Add(new Entry
		{
			timeLeft = delay,
			callback = callback,
			handle = handle,
			generation = handle.generation
		});
		return handle;
	}

	private void Update()
	{
		float delta = Time.deltaTime;

		// Count down; collect the calls that are due (calls added by callbacks wait for the next frame)
		_due.Clear();
		for (int i = 0; i < _entries.Count; )
		{
			Entry entry = _entries[i];
			if (entry.Cancelled)
			{
				_entries.RemoveAt(i);
				continue;
			}

			entry.timeLeft -= delta;
			if (entry.timeLeft <= 0f)
			{
				_entries.RemoveAt(i);
				_due.Add(entry);
				continue;
			}
			i++;
		}

		for (int i = 0; i < _due.Count; i++)
		{
			Entry entry = _due[i];
			// An earlier callback this frame may have cancelled it
			if (entry.Cancelled)
			{
				continue;
			}

			try
			{
				entry.callback();
			}
			catch (Exception e)
			{
				Debug.LogError(e);
			}
		}
		_due.Clear();
	}

	private void OnDestroy()
	{
		_entries.Clear();
		if (_instance == this)
		{
			_instance = null;
		}
	}
}
