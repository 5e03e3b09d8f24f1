// Stand-in for GoKit (Go): the tween runner. Go.to starts a tween; a hidden "GoKit" object updates every tween each frame.
using System.Collections.Generic;
using UnityEngine;

public class Go : MonoBehaviour
{
	private static Go _instance;
	private readonly List<AbstractGoTween> _tweens = new List<AbstractGoTween>();

	private static Go Instance
	{
		get
		{
			if (_instance == null)
			{
				GameObject holder = new GameObject("GoKit");
				DontDestroyOnLoad(holder);
				_instance = holder.AddComponent<Go>();
			}
			return _instance;
		}
	}

	public static GoTween to(object target, float duration, GoTweenConfig config)
	{
		GoTween tween = new GoTween(target, duration, config);
		tween.play();
		return tween;
	}

	public static void killAllTweensWithTarget(object target)
	{
		if (_instance == null)
			return;
		foreach (AbstractGoTween tween in _instance._tweens.ToArray())
		{
			tween.killWithTarget(target);
			if (tween.killed)
				_instance._tweens.Remove(tween);
		}
	}

	internal static void addTween(AbstractGoTween tween)
	{
		Go runner = Instance;
		if (!runner._tweens.Contains(tween))
			runner._tweens.Add(tween);
	}

	private void Update()
	{
		float dt = Time.deltaTime;
		// Tweens added by a callback during this pass start on the next frame.
		foreach (AbstractGoTween tween in _tweens.ToArray())
		{
			if (tween.killed)
			{
				_tweens.Remove(tween);
				continue;
			}
			float left = dt;
			if (tween.advance(ref left))
			{
				_tweens.Remove(tween);
				if (!tween.killed)
					tween.complete();
			}
		}
	}

	private void OnDestroy()
	{
		_tweens.Clear();
	}
}
