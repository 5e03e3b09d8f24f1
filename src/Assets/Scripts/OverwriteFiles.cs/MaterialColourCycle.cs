using UnityEngine;

/// <summary>
/// Tints a renderer's material colour: either a set colour, or a cycle through a
/// palette for a while (a "burst") before it settles back on the set colour.
/// </summary>
public class MaterialColourCycle : MonoBehaviour
{
	[SerializeField] private Renderer _renderer = default;
	[SerializeField] private string _colourProperty = "_Color";
	[SerializeField] private Color[] _colours = new Color[]
	{
		new Color(1.0f, 0.75f, 0.75f, 1.0f),
		new Color(1.0f, 0.95f, 0.7f, 1.0f),
		new Color(0.75f, 1.0f, 0.8f, 1.0f),
		new Color(0.7f, 0.85f, 1.0f, 1.0f),
		new Color(0.9f, 0.75f, 1.0f, 1.0f),
	};

	private MaterialPropertyBlock _block;
	private Color _baseColour = Color.white;
	private Color _colour = Color.white;
	private Color _from = Color.white;
	private Color _target = Color.white;
	private float _blend = 1f;

	private bool _cycling;
	private bool _forever;
	private float _timeLeft;
	private float _timeToChange;
	private float _changeTimer;
	private float _speed = 1f;
	private int _index;

	public Color Colour
	{
		get { return _colour; }
	}

	public bool IsCycling
	{
		get { return _cycling; }
	}

	/// <summary>
	/// Stops any cycle and shows this colour.
	/// </summary>
	public void SetColourManually(Color colour)
	{
		_cycling = false;
		_baseColour = colour;
		_from = colour;
		_target = colour;
		_blend = 1f;
		Apply(colour);
	}

	/// <summary>
	/// Cycles through the palette for duration seconds (0 or less: until the colour is set again),
	/// moving to the next colour every timeToChange seconds, each blend taking 1 / speed seconds;
	/// then blends back to the set colour.
	/// </summary>
	public void ColourCycleBurst(float duration, float timeToChange, float speed)
	{
		_cycling = true;
		_forever = duration <= 0f;
		_timeLeft = duration;
		_timeToChange = Mathf.Max(0.01f, timeToChange);
		_speed = Mathf.Max(0.01f, speed);
		_changeTimer = 0f;
		NextColour();
	}

	private void NextColour()
	{
		if (_colours == null || _colours.Length == 0)
		{
			BlendTo(_baseColour);
			return;
		}

		_index = (_index + 1) % _colours.Length;
		BlendTo(_colours[_index]);
	}

	private void BlendTo(Color target)
	{
		_from = _colour;
		_target = target;
		_blend = 0f;
	}

	private void Update()
	{
		float delta = Time.deltaTime;
		if (_cycling)
		{
			if (!_forever)
			{
				_timeLeft -= delta;
				if (_timeLeft <= 0f)
				{
					_cycling = false;
					BlendTo(_baseColour);
				}
			}

			if (_cycling)
			{
				_changeTimer += delta;
				if (_changeTimer >= _timeToChange)
				{
					_changeTimer -= _timeToChange;
					NextColour();
				}
			}
		}

		if (_blend < 1f)
		{
			_blend = Mathf.Min(1f, _blend + delta * _speed);
			Apply(Color.Lerp(_from, _target, _blend));
		}
	}

	private void Apply(Color colour)
	{
		_colour = colour;
		if (_renderer == null)
		{
			return;
		}

		if (_block == null)
		{
			_block = new MaterialPropertyBlock();
		}
		_block.SetColor(_colourProperty, colour);
		_renderer.SetPropertyBlock(_block);
	}
}
