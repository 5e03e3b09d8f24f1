/*
 * Shows a line of floating text that rises one unit over 1.5 seconds, then kills its tweens and
 * destroys its own GameObject when the rise completes.
 */
using System;
using UnityEngine;

public class PopUpText : MonoBehaviour
{
	public tk2dTextMesh thisText;

	public void SetText(string text)
	{
		thisText.text = text;
		Go.to(base.transform, 1.5f, new GoTweenConfig().localPosition(base.transform.localPosition + new Vector3(0f, 1f, 0f), false).setEaseType(GoEaseType.QuadIn).onComplete(KillText));
	}

	public void KillText(AbstractGoTween tween)
	{
		Go.killAllTweensWithTarget(base.transform);
		UnityEngine.Object.Destroy(base.gameObject);
	}
}
