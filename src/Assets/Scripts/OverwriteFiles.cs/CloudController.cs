/*
 * Forwards cloud colour requests to one MaterialColourCycle. Each burst first forces a fixed
 * near-white colour, then starts ColourCycleBurst with the given duration, change time and speed.
 */
using UnityEngine;

public class CloudController : MonoBehaviour
{
	[SerializeField] PulseScale[] CloudScale        = default;
	[SerializeField] MaterialColourCycle CloudColour = default;

	public void PauseAllEffects()
	{
		CloudColour.SetColourManually(new Color(0.97f, 0.97f, 0.97f, 1.0f));
	}

	public void MenuCycle()
	{
        PauseAllEffects();
        // Uses zero duration, with change time and speed both two.
        CloudColour.ColourCycleBurst(0, 2, 2);
	}

    public void FastColourCycle(float duration = 1.0f, float timeTochange = 3.0f, float speed = 1.0f)
	{
        PauseAllEffects();
		CloudColour.ColourCycleBurst(duration, timeTochange, speed);
	}

	public void SetColour(Color colour) {
		CloudColour.SetColourManually(colour);
	}
}
