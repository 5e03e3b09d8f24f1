// Stand-in for GoKit (AbstractGoTween, GoTween, GoTweenChain): tweens, their completion handler and sequences.
using System;
using System.Collections.Generic;

public abstract class AbstractGoTween
{
	internal bool killed;
	private Action<AbstractGoTween> _onComplete;

	public void setOnCompleteHandler(Action<AbstractGoTween> onComplete)
	{
		_onComplete = onComplete;
	}

	public void play()
	{
		Go.addTween(this);
	}

	// Moves the tween on by dt seconds. Returns true when it has finished; dt is left holding the unused time.
	internal abstract bool advance(ref float dt);

	// Marks this tween (or, for a chain, the parts of it) killed when it animates target.
	internal abstract void killWithTarget(object target);

	internal void complete()
	{
		if (_onComplete != null)
			_onComplete(this);
	}
}

public class GoTween : AbstractGoTween
{
	private readonly object _target;
	private readonly float _duration;
	private readonly GoTweenConfig _config;
	private float _delayLeft;
	private float _elapsed;
	private bool _started;

	public GoTween(object target, float duration, GoTweenConfig config)
	{
		_target = target;
		_duration = duration;
		_config = config ?? new GoTweenConfig();
		_delayLeft = _config.delay;
		setOnCompleteHandler(_config.onCompleteHandler);
	}

	private bool TargetGone()
	{
		if (_target == null)
			return true;
		UnityEngine.Object unityObject = _target as UnityEngine.Object;
		return !ReferenceEquals(unityObject, null) && unityObject == null;
	}

	internal override void killWithTarget(object target)
	{
		if (ReferenceEquals(_target, target))
			killed = true;
	}

	internal override bool advance(ref float dt)
	{
		if (killed)
			return true;
		if (TargetGone())
		{
			killed = true;
			return true;
		}
		if (!_started)
		{
			if (_delayLeft > dt)
			{
				_delayLeft -= dt;
				dt = 0f;
				return false;
			}
			dt -= _delayLeft;
			_delayLeft = 0f;
			_started = true;
			foreach (GoTweenProperty property in _config.properties)
				property.Prepare(_target);
		}

		_elapsed += dt;
		int iterations = _config.iterations;
		bool pingPong = _config.loopType == GoLoopType.PingPong;

		if (_duration <= 0f)
		{
			Apply(iterations > 0 && pingPong && iterations % 2 == 0 ? 0f : 1f);
			dt = 0f;
			return iterations >= 0;
		}

		if (iterations >= 0)
		{
			float total = _duration * Math.Max(1, iterations);
			if (_elapsed >= total)
			{
				Apply(pingPong && iterations % 2 == 0 ? 0f : 1f);
				dt = _elapsed - total;
				return true;
			}
		}

		int cycle = (int)(_elapsed / _duration);
		float fraction = (_elapsed - cycle * _duration) / _duration;
		if (pingPong && cycle % 2 == 1)
			fraction = 1f - fraction;
		Apply(fraction);
		dt = 0f;
		return false;
	}

	private void Apply(float fraction)
	{
		float eased = GoEasing.Ease(_config.easeType, fraction);
		foreach (GoTweenProperty property in _config.properties)
			property.Apply(_target, eased);
	}
}

public class GoTweenChain : AbstractGoTween
{
	private readonly List<AbstractGoTween> _items = new List<AbstractGoTween>();
	private int _index;

	public GoTweenChain append(AbstractGoTween tween)
	{
		_items.Add(tween);
		return this;
	}

	public GoTweenChain appendDelay(float delay)
	{
		_items.Add(new GoDelay(delay));
		return this;
	}

	internal override void killWithTarget(object target)
	{
		foreach (AbstractGoTween item in _items)
			item.killWithTarget(target);
	}

	internal override bool advance(ref float dt)
	{
		if (killed)
			return true;
		while (_index < _items.Count)
		{
			AbstractGoTween item = _items[_index];
			if (!item.killed)
			{
				if (!item.advance(ref dt))
					return false;
				if (!item.killed)
					item.complete();
			}
			_index++;
		}
		return true;
	}

	// A pause inside a chain (appendDelay).
	private class GoDelay : AbstractGoTween
	{
		private float _left;

		public GoDelay(float seconds)
		{
			_left = seconds;
		}

		internal override void killWithTarget(object target)
		{
		}

		internal override bool advance(ref float dt)
		{
			if (_left > dt)
			{
				_left -= dt;
				dt = 0f;
				return false;
			}
			dt -= _left;
			_left = 0f;
			return true;
		}
	}
}
