using UnityEngine;

/// <summary>
/// Shakes the main camera: ScreenShake.Shake(duration, magnitude).
/// The shake sits on the camera's object; it offsets the camera's local position
/// by a random amount that fades out over the duration (real time, so a paused
/// game does not hold a shake), then puts it back.
/// </summary>
public class ScreenShake : MonoBehaviour
{
	private static ScreenShake _instance;

	private float _duration;
	private float _timeLeft;
	private float _magnitude;
	private Vector3 _offset = Vector3.zero;

	private static Camera FindCamera()
	{
		Camera camera = Camera.main;
		if (camera == null)
		{
			camera = FindObjectOfType<Camera>();
		}
		return camera;
	}

	/// <summary>
	/// Shakes the camera for duration seconds, moving it up to magnitude units from its place.
	/// A shake that comes while another runs keeps the longer time and the stronger magnitude.
	/// </summary>
	public static void Shake(float duration, float magnitude)
	{
		if (duration <= 0f || magnitude <= 0f)
		{
			return;
		}

		if (_instance == null)
		{
			Camera camera = FindCamera();
			if (camera == null)
			{
				return;
			}

			_instance = camera.gameObject.GetComponent<ScreenShake>();
			if (_instance == null)
			{
				_instance = camera.gameObject.AddComponent<ScreenShake>();
			}
		}

		_instance.Begin(duration, magnitude);
	}

	/// <summary>
	/// Stops any shake and puts the camera back where it was.
	/// </summary>
	public static void KillShake()
	{
		if (_instance != null)
		{
			_instance.Stop();
		}
	}

	private void Begin(float duration, float magnitude)
	{
		if (_timeLeft > 0f)
		{
			_magnitude = Mathf.Max(_magnitude * (_timeLeft / _duration), magnitude);
			_timeLeft = Mathf.Max(_timeLeft, duration);
		}
		else
		{
			_magnitude = magnitude;
			_timeLeft = duration;
		}
		_duration = _timeLeft;
	}

	private void Stop()
	{
		_timeLeft = 0f;
		_magnitude = 0f;
		SetOffset(Vector3.zero);
	}

	private void SetOffset(Vector3 offset)
	{
		// Only our own offset is taken off, so whatever else moves the camera is kept
		transform.localPosition = transform.localPosition - _offset + offset;
		_offset = offset;
	}

	private void LateUpdate()
	{
		if (_timeLeft <= 0f)
		{
			return;
		}

		_timeLeft -= Time.unscaledDeltaTime;
		if (_timeLeft <= 0f)
		{
			Stop();
			return;
		}

		float strength = _magnitude * (_timeLeft / _duration);
		// All three axes, so the shake shows whichever way the camera looks
		SetOffset(new Vector3(
			Random.Range(-strength, strength),
			Random.Range(-strength, strength),
			Random.Range(-strength, strength)));
	}

	private void OnDisable()
	{
		Stop();
	}

	private void OnDestroy()
	{
		if (_instance == this)
		{
			_instance = null;
		}
	}
}
