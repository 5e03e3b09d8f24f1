/*
 * Pulses an object's scale above and below its starting scale in an endless loop. Each tween's
 * completion starts the opposite one until PauseScale stops it.
 */
using UnityEngine;

public class PulseScale : MonoBehaviour
{
	public float scaleScale = 0.1f;

	public float pulseTime = 0.5f;

	public Vector3 MinimumScale = Vector3.zero;

	public bool pulseX = true;

	public bool pulseY = true;

	public bool pulseZ = true;

	private Vector3 startScale;

	public bool startReversed;

	public bool AutoPlay;

	public void Start()
	{
		// startScale is only read here, so calling StartScale before Start pulses around a zero
		// scale.
		this.startScale = base.transform.localScale;
		if (this.AutoPlay)
		{
			if (this.startReversed)
			{
				this.TweenDown(null);
			}
			else
			{
				this.TweenUp(null);
			}
		}
	}

	public void StartScale()
	{
		this.TweenUp(null);
	}

	private void TweenUp(AbstractGoTween tween)
	{
		// Axes with pulsing off take MinimumScale's component, which defaults to zero, rather than
		// keeping startScale.
		Vector3 targetScale = this.MinimumScale;
		if (this.pulseX)
		{
			// With startScale 1 and scaleScale 0.1, the axis swings between 1.1 and 0.9, each leg
			// taking pulseTime.
			targetScale.x = this.startScale.x + this.scaleScale;
		}
		if (this.pulseY)
		{
			targetScale.y = this.startScale.y + this.scaleScale;
		}
		if (this.pulseZ)
		{
			targetScale.z = this.startScale.z + this.scaleScale;
		}
		Go.to(base.transform, this.pulseTime, new GoTweenConfig().scale(targetScale).setEaseType(GoEaseType.SineInOut).onComplete(this.TweenDown));
	}

	private void TweenDown(AbstractGoTween tween)
	{
		Vector3 targetScale = this.MinimumScale;
		if (this.pulseX)
		{
			targetScale.x = this.startScale.x - this.scaleScale;
		}
		if (this.pulseY)
		{
			targetScale.y = this.startScale.y - this.scaleScale;
		}
		if (this.pulseZ)
		{
			targetScale.z = this.startScale.z - this.scaleScale;
		}
		Go.to(base.transform, this.pulseTime, new GoTweenConfig().scale(targetScale).setEaseType(GoEaseType.SineInOut).onComplete(this.TweenUp));
	}

	public void PauseScale()
	{
		// Killing every tween on the transform breaks the up/down chain before easing back to
		// startScale.
		Go.killAllTweensWithTarget(base.transform);
		Go.to(base.transform, this.pulseTime, new GoTweenConfig().scale(this.startScale).setEaseType(GoEaseType.SineInOut));
	}
}
