using UnityEngine;

public class PowerUpRunningOut : MonoBehaviour 
{
	[SerializeField]
	private tk2dBaseSprite _icon;
	[SerializeField]
	private GameObject _bar;
	[SerializeField]
	private tk2dBaseSprite[] _sections;

	private float _time;
	private float _duration;

	private int _previousSection;

	public void ClearBar()
	{
		MusicManager.Instance.StopPowerUp();

		// Clear the bar and make us stop updating it.
		_bar.SetActive(false);
		_icon.gameObject.SetActive(false);
		enabled = false;
	}

	public void DisplayBar(Powerup.ePowerupType powerup)
	{
		if (powerup == Powerup.ePowerupType.None) return;
		
		// Display the bar and make the correct parts visible/invisible.
		_time = _duration = Powerup.GetPowerupDuration(powerup);
		// Starting from the full count makes the first Update hide every section above the target.
		// With 10 sections, 5s duration and 3.2s left, the target is 6 and sections 6 to 9 are
		// hidden.
		_previousSection = _sections.Length;

		Powerup.SetPowerupSprite(_icon, powerup);

		_bar.SetActive(true);
		_icon.gameObject.SetActive(true);

		// Set the colours to the powerup's colour
		Color color = Powerup.GetPowerupColor(powerup);
		for (int i = 0; i < _sections.Length; ++i)
		{
			_sections[i].gameObject.SetActive(true);
			_sections[i].color = color;
		}

		// Update only runs while enabled. ClearBar turns it off again.
		enabled = true;
	}

	private void Update()
	{
		// If the player is not moving stop hiding sections
		if (!UserDetails.PlayerMoved)
		{
			ClearBar();
			return;
		}

		// Time left in the current powerup
		_time -= Time.deltaTime;
		// A zero duration never reaches the division, because _time starts at zero and goes
		// negative.
		if (_time > 0)
		{
			// Normalised value of time left
			float timePercent = _time / _duration;

			// The correct section of the bar for that value
			int targetSection = Mathf.RoundToInt(timePercent * _sections.Length);

			// Disable sections without calling setactive every single frame 
			int currentSection = _previousSection;
			// The post-decrement compares first, so this hides indices target up to previous minus
			// one. It does nothing when the target is not lower than the previous section.
			while (currentSection --> targetSection)
			{
				_sections[currentSection].gameObject.SetActive(false);
			}

			_previousSection = targetSection;

		}
		else
		{
			// The powerup has run out, so clear the bar.
			ClearBar();
		}
	}
}
