/*
 * Animates a transform's scale with Go tweens to make a score pulse. OnEnable records the rest
 * scale, and each tween starts the next through onComplete: ScaleUp grows to ScaleToSize and
 * ScaleDown returns to the rest scale, while ScaleUpPause holds for 0.5 seconds in between. With
 * AutoPulse set, ScaleDown and RepeatedScaleUp call each other, so the pulse loops until the
 * tweens are killed. PulseOut and PulseIn also switch an optional colour cycle on and off.
 * OnDisable and ResetScale kill the transform's tweens and restore the rest scale.
 */
using UnityEngine;

public class ScorePulse : MonoBehaviour
{
    public Transform ScoreToScale;
    public Vector3 ScaleToSize = new Vector3(2, 2, 2);
    public float Speed = .05f;
    private Vector3 originalScale;
    bool Pulsing;
    public bool AutoPulse;
    public ColourCycle colourCycle;
    Color startColor;

	private void OnEnable ()
	{
        // This is read on every enable. OnDisable restores the rest scale first, so a pulse cut
        // short by disabling is never captured as the new rest scale.
        originalScale = ScoreToScale.localScale;
        if (AutoPulse)
        {
            ScaleUp();
        }
    }

    public void StartScale()
    {
        // Pulsing is only cleared in OnDisable, so StartScale grows the score once per enable and
        // later calls do nothing.
        if (!Pulsing)
        {
            Pulsing = true;
            Go.to(ScoreToScale, 0.75f, new GoTweenConfig().scale(ScaleToSize).setEaseType(GoEaseType.ExpoOut));
        }
    }

    public void PulseScale(bool withPause = false)
    {
        if (!withPause)
        {
            ScaleUp();
            return;
        }
        ScaleUpPause();
    }

    public void ScaleUp()
    {
        Go.to(ScoreToScale, Speed, new GoTweenConfig().scale(ScaleToSize).setEaseType(GoEaseType.ExpoOut).onComplete(ScaleDown));
    }
    public void ScaleUpPause()
    {
        Go.to(ScoreToScale, Speed, new GoTweenConfig().scale(ScaleToSize).setEaseType(GoEaseType.ExpoOut).onComplete(PauseScale));
    }
    public void PauseScale(AbstractGoTween tween)
    {
        // This tweens from ScaleToSize to the same size, so it works as a 0.5 second hold before
        // the shrink.
        Go.to(ScoreToScale, 0.5f,  new GoTweenConfig().scale(ScaleToSize).setEaseType(GoEaseType.ExpoOut).onComplete(ScaleDown));
    }


    public void ScaleDown(AbstractGoTween tween)
    {
        Go.to(ScoreToScale, Speed, AutoPulse? new GoTweenConfig().scale(originalScale).setEaseType(GoEaseType.ExpoOut).onComplete(RepeatedScaleUp) :
            new GoTweenConfig().scale(originalScale).setEaseType(GoEaseType.ExpoOut));
    }

    public void RepeatedScaleUp(AbstractGoTween tween)
    {
        Go.to(ScoreToScale, Speed, AutoPulse ? new GoTweenConfig().scale(ScaleToSize).setEaseType(GoEaseType.ExpoOut).onComplete(ScaleDown) :
            new GoTweenConfig().scale(ScaleToSize).setEaseType(GoEaseType.ExpoOut));
    }

    public void PulseOut(float pulsescale = 1.3f)
    {
        if(colourCycle)
        {
            colourCycle.enabled = true;
        }

        Go.to(ScoreToScale, Speed, new GoTweenConfig().scale(pulsescale).setEaseType(GoEaseType.ExpoOut));
    }
    public void PulseOutAndReturn(float pulsescale = 1.3f)
    {
        if (colourCycle)
        {
            colourCycle.enabled = true;
        }
        Go.to(ScoreToScale, Speed, new GoTweenConfig().scale(pulsescale).setEaseType(GoEaseType.ExpoOut).onComplete(ScaleDown));

    }
    public void PulseIn()
    {
        Go.to(ScoreToScale, Speed, new GoTweenConfig().scale(originalScale).setEaseType(GoEaseType.ExpoOut));
        if (colourCycle)
        {
            colourCycle.enabled = false;
            colourCycle.SetColourManually(Color.white);
        }
    }
    public void ResetScale()
    {
        Go.killAllTweensWithTarget(ScoreToScale);
        ScoreToScale.localScale = originalScale;
    }
    private void OnDisable()
    {
        Pulsing = false;
        Go.killAllTweensWithTarget(ScoreToScale);
        ScoreToScale.localScale = originalScale;
    }
}
