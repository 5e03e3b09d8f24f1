/*
 * Animates puzzle pieces sliding from their start spots to matching end transforms, with a sound
 * and screen shake as each lands. Once enough pieces are in, it slides the whole group off to the
 * right. Piece start positions are recorded in Awake. They are restored on every enable and
 * disable, together with the group's resting position and movedOffScreen.
 */
using System.Collections.Generic;
using UnityEngine;

public class PuzzleAnimation : MonoBehaviour
{
	[SerializeField]
	private AudioSource audiosource;

	[SerializeField]
	private List<Transform> PuzzlePieces = new List<Transform>();

	[SerializeField]
	private List<Transform> PuzzlePiecesEnd = new List<Transform>();

	[SerializeField]
	private List<Vector3> StartPositions = new List<Vector3>();

	[SerializeField]
	private List<int> activepieces = new List<int>(4) { 0, 1, 2, 3 };

	private bool movedOffScreen;

	private void Awake()
	{
		for (int i = 0; i < this.PuzzlePieces.Count; i++)
		{
			this.StartPositions.Add(this.PuzzlePieces[i].localPosition);
		}
		base.transform.localPosition = new Vector3(1f, -1f, 0f);
		base.enabled = false;
		this.movedOffScreen = false;
	}

	private void OnEnable()
	{
		this.movedOffScreen = false;
		for (int i = 0; i < this.PuzzlePieces.Count; i++)
		{
			this.PuzzlePieces[i].localPosition = this.StartPositions[i];
		}
		base.transform.localPosition = new Vector3(1f, -1f, 0f);
	}

	public void SetPiecesActive(List<int> active)
	{
		for (int i = 0; i < active.Count; i++)
		{
			// Each index in active moves the piece at that index to the end transform at the same
			// index over 0.2 seconds; pieces start 0.1 seconds apart in list order, so the fourth
			// waits 0.3.
			Go.to(this.PuzzlePieces[active[i]], 0.2f, new GoTweenConfig().localPosition(this.PuzzlePiecesEnd[active[i]].localPosition).setEaseType(GoEaseType.CircInOut).setDelay(i * 0.1f)
				.onComplete(this.EndTween));
		}
		// With eight or more entries the group leaves after count × 0.25 seconds, which is 2
		// seconds for eight.
		if (active.Count >= 8)
		{
			Timer.In(active.Count * 0.25f, TweenOffScreen, null);
		}
	}

	public void EndTween(AbstractGoTween tween)
	{
		if (UserDetails.AudioOn)
		{
			this.audiosource.Play();
		}
		ScreenShake.Shake(0.25f, 0.1f);
	}

	public void TweenOffScreen()
	{
		// movedOffScreen stops a repeat call from starting a second slide.
		if (!this.movedOffScreen)
		{
			this.movedOffScreen = true;
			Go.to(base.transform, 0.3f, new GoTweenConfig().localPosition(new Vector3(20f, -1f, 0f)).setEaseType(GoEaseType.CircInOut));
			// If the component is enabled here, disabling it runs OnDisable, which puts the pieces
			// and position back and clears movedOffScreen while the slide tween still drives the
			// transform.
			base.enabled = false;
		}
	}

	private void OnDisable()
	{
		base.transform.localPosition = new Vector3(1f, -1f, 0f);
		this.movedOffScreen = false;
		for (int i = 0; i < this.PuzzlePieces.Count; i++)
		{
			this.PuzzlePieces[i].localPosition = this.StartPositions[i];
		}
	}
}
