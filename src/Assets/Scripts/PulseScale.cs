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
		Vector3 vector = this.MinimumScale;
		if (this.pulseX)
		{
			vector.x = this.startScale.x + this.scaleScale;
		}
		if (this.pulseY)
		{
			vector.y = this.startScale.y + this.scaleScale;
		}
		if (this.pulseZ)
		{
			vector.z = this.startScale.z + this.scaleScale;
		}
		Go.to(base.transform, this.pulseTime, new GoTweenConfig().scale(vector).setEaseType(GoEaseType.SineInOut).onComplete(this.TweenDown));
	}

	private void TweenDown(AbstractGoTween tween)
	{
		Vector3 vector = this.MinimumScale;
		if (this.pulseX)
		{
			vector.x = this.startScale.x - this.scaleScale;
		}
		if (this.pulseY)
		{
			vector.y = this.startScale.y - this.scaleScale;
		}
		if (this.pulseZ)
		{
			vector.z = this.startScale.z - this.scaleScale;
		}
		Go.to(base.transform, this.pulseTime, new GoTweenConfig().scale(vector).setEaseType(GoEaseType.SineInOut).onComplete(this.TweenUp));
	}

	public void PauseScale()
	{
		Go.killAllTweensWithTarget(base.transform);
		Go.to(base.transform, this.pulseTime, new GoTweenConfig().scale(this.startScale).setEaseType(GoEaseType.SineInOut));
	}
}
