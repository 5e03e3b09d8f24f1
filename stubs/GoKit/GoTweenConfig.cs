// Stand-in for GoKit (GoTweenConfig, GoEaseType, GoLoopType): what a tween animates and how.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public enum GoEaseType
{
	Linear,
	SineInOut,
	QuadIn,
	QuadOut,
	QuadInOut,
	CubeOut,
	QuintInOut,
	ExpoIn,
	ExpoOut,
	CircOut,
	CircInOut,
	BackIn,
	BackOut,
	BounceOut,
	Punch,
}

public enum GoLoopType
{
	RestartFromBeginning,
	PingPong,
}

public class GoTweenConfig
{
	internal readonly List<GoTweenProperty> properties = new List<GoTweenProperty>();
	internal float delay;
	internal int iterations = 1;
	internal GoLoopType loopType = GoLoopType.RestartFromBeginning;
	internal GoEaseType easeType = GoEaseType.Linear;
	internal Action<AbstractGoTween> onCompleteHandler;

	public GoTweenConfig position(Vector3 endValue, bool isRelative = false)
	{
		properties.Add(new GoVectorProperty("position", endValue, isRelative));
		return this;
	}

	public GoTweenConfig localPosition(Vector3 endValue, bool isRelative = false)
	{
		properties.Add(new GoVectorProperty("localPosition", endValue, isRelative));
		return this;
	}

	public GoTweenConfig scale(float endValue, bool isRelative = false)
	{
		return scale(new Vector3(endValue, endValue, endValue), isRelative);
	}

	public GoTweenConfig scale(Vector3 endValue, bool isRelative = false)
	{
		properties.Add(new GoVectorProperty("localScale", endValue, isRelative));
		return this;
	}

	public GoTweenConfig eulerAngles(Vector3 endValue, bool isRelative = false)
	{
		properties.Add(new GoVectorProperty("eulerAngles", endValue, isRelative));
		return this;
	}

	public GoTweenConfig colorProp(string propertyName, Color endValue, bool isRelative = false)
	{
		properties.Add(new GoColorProperty(propertyName, endValue, isRelative));
		return this;
	}

	public GoTweenConfig setEaseType(GoEaseType easeType)
	{
		this.easeType = easeType;
		return this;
	}

	public GoTweenConfig setDelay(float seconds)
	{
		delay = seconds;
		return this;
	}

	// -1 loops for ever.
	public GoTweenConfig setIterations(int iterations, GoLoopType loopType)
	{
		this.iterations = iterations;
		this.loopType = loopType;
		return this;
	}

	public GoTweenConfig onComplete(Action<AbstractGoTween> onComplete)
	{
		onCompleteHandler = onComplete;
		return this;
	}
}

// One animated member of the target, read and written by reflection (a property or a field).
internal abstract class GoTweenProperty
{
	private readonly string _name;

	protected GoTweenProperty(string name)
	{
		_name = name;
	}

	protected object Get(object target)
	{
		PropertyInfo property = target.GetType().GetProperty(_name, BindingFlags.Public | BindingFlags.Instance);
		if (property != null)
			return property.GetValue(target);
		FieldInfo field = target.GetType().GetField(_name, BindingFlags.Public | BindingFlags.Instance);
		if (field != null)
			return field.GetValue(target);
		throw new InvalidOperationException("GoKit: " + target.GetType().Name + " has no property '" + _name + "'");
	}

	protected void Set(object target, object value)
	{
		PropertyInfo property = target.GetType().GetProperty(_name, BindingFlags.Public | BindingFlags.Instance);
		if (property != null)
		{
			property.SetValue(target, value);
			return;
		}
		FieldInfo field = target.GetType().GetField(_name, BindingFlags.Public | BindingFlags.Instance);
		if (field != null)
			field.SetValue(target, value);
	}

	public abstract void Prepare(object target);

	public abstract void Apply(object target, float eased);
}

internal class GoVectorProperty : GoTweenProperty
{
	private readonly Vector3 _value;
	private readonly bool _relative;
	private Vector3 _start;
	private Vector3 _end;

	public GoVectorProperty(string name, Vector3 value, bool relative) : base(name)
	{
		_value = value;
		_relative = relative;
	}

	public override void Prepare(object target)
	{
		_start = (Vector3)Get(target);
		_end = _relative ? new Vector3(_start.x + _value.x, _start.y + _value.y, _start.z + _value.z) : _value;
	}

	public override void Apply(object target, float eased)
	{
		Set(target, new Vector3(
			_start.x + (_end.x - _start.x) * eased,
			_start.y + (_end.y - _start.y) * eased,
			_start.z + (_end.z - _start.z) * eased));
	}
}

internal class GoColorProperty : GoTweenProperty
{
	private readonly Color _value;
	private readonly bool _relative;
	private Color _start;
	private Color _end;

	public GoColorProperty(string name, Color value, bool relative) : base(name)
	{
		_value = value;
		_relative = relative;
	}

	public override void Prepare(object target)
	{
		_start = (Color)Get(target);
		_end = _relative ? new Color(_start.r + _value.r, _start.g + _value.g, _start.b + _value.b, _start.a + _value.a) : _value;
	}

	public override void Apply(object target, float eased)
	{
		Set(target, new Color(
			_start.r + (_end.r - _start.r) * eased,
			_start.g + (_end.g - _start.g) * eased,
			_start.b + (_end.b - _start.b) * eased,
			_start.a + (_end.a - _start.a) * eased));
	}
}

// The easing curves: time fraction 0..1 to progress (0 at the start value, 1 at the end value).
internal static class GoEasing
{
	public static float Ease(GoEaseType type, float t)
	{
		const float s = 1.70158f;
		switch (type)
		{
			case GoEaseType.SineInOut:
				return -0.5f * ((float)Math.Cos(Math.PI * t) - 1f);
			case GoEaseType.QuadIn:
				return t * t;
			case GoEaseType.QuadOut:
				return -t * (t - 2f);
			case GoEaseType.QuadInOut:
				return t < 0.5f ? 2f * t * t : -1f + (4f - 2f * t) * t;
			case GoEaseType.CubeOut:
				return (t - 1f) * (t - 1f) * (t - 1f) + 1f;
			case GoEaseType.QuintInOut:
				return t < 0.5f ? 16f * t * t * t * t * t : 1f + 16f * (float)Math.Pow(t - 1f, 5);
			case GoEaseType.ExpoIn:
				return t <= 0f ? 0f : (float)Math.Pow(2, 10 * (t - 1f));
			case GoEaseType.ExpoOut:
				return t >= 1f ? 1f : 1f - (float)Math.Pow(2, -10 * t);
			case GoEaseType.CircOut:
				return (float)Math.Sqrt(1f - (t - 1f) * (t - 1f));
			case GoEaseType.CircInOut:
				return t < 0.5f
					? 0.5f * (1f - (float)Math.Sqrt(1f - 4f * t * t))
					: 0.5f * ((float)Math.Sqrt(1f - (2f * t - 2f) * (2f * t - 2f)) + 1f);
			case GoEaseType.BackIn:
				return t * t * ((s + 1f) * t - s);
			case GoEaseType.BackOut:
				return (t - 1f) * (t - 1f) * ((s + 1f) * (t - 1f) + s) + 1f;
			case GoEaseType.BounceOut:
				return BounceOut(t);
			case GoEaseType.Punch:
				// Shakes towards the end value and settles back at the start.
				if (t <= 0f || t >= 1f)
					return 0f;
				return (float)(Math.Pow(2, -10 * t) * Math.Sin(t * 2 * Math.PI / 0.3));
			default:
				return t;
		}
	}

	private static float BounceOut(float t)
	{
		if (t < 1f / 2.75f)
			return 7.5625f * t * t;
		if (t < 2f / 2.75f)
		{
			t -= 1.5f / 2.75f;
			return 7.5625f * t * t + 0.75f;
		}
		if (t < 2.5f / 2.75f)
		{
			t -= 2.25f / 2.75f;
			return 7.5625f * t * t + 0.9375f;
		}
		t -= 2.625f / 2.75f;
		return 7.5625f * t * t + 0.984375f;
	}
}
