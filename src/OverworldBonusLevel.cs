/*
 * Drives a bonus-level tile on the overworld. SetLevel picks a locked, waiting or available look.
 * While an unlocked level's unlock time is still in the future, the component stays enabled so
 * Update polls the UTC clock each frame and shows the time left. Once that time passes, it raises
 * the tile, shows the star and disables itself.
 */
using UnityEngine;
using System;

public class OverworldBonusLevel : MonoBehaviour
{
	public static readonly Vector3 tileScaleLocked = new Vector3(1f, 0.1f, 1f);
	public static readonly Vector3 tileScaleUnlocked = new Vector3(1f, 1f, 1f);
	public static readonly Vector3 starOffsetLocked = new Vector3(-0.4f, 0.15f, -0.4f);
	public static readonly Vector3 starOffsetUnlocked = new Vector3(-0.4f, 0.6f, -0.4f);

	[SerializeField]
	private Renderer tile;
	[SerializeField]
	private tk2dTextMesh timer;
	[SerializeField]
	private Transform star;

	[Header("Materials")]
	[SerializeField]
	private Material locked;
	[SerializeField]
	private Material unlocked;

	public bool IsAvailable { get; private set; }
	public bool IsUnlocked { get; private set; }
	public int Level { get; private set; }

	private DateTime unlockTime;

	public void SetLevel(int level, bool isUnlocked, DateTime unlockTime)
	{
		Level = level;
		this.IsUnlocked = isUnlocked;
		this.unlockTime = unlockTime;

		if (IsUnlocked)
		{
			// Being unlocked is not enough; the level becomes available only once its UTC unlock
			// time has passed.
			IsAvailable = unlockTime <= DateTime.UtcNow;

			star.gameObject.SetActive(IsAvailable);
			star.localPosition = starOffsetUnlocked;

			tile.transform.parent.localScale = IsAvailable ? tileScaleUnlocked : tileScaleLocked;
			tile.material = unlocked;

			timer.gameObject.SetActive(!IsAvailable);

			// Keeping the component enabled is what makes Unity call Update to count down, and an
			// available level needs no polling.
			enabled = !IsAvailable;
			if (!IsAvailable)
			{
				// Run once now so the timer text is filled before the first frame.
				Update();
			}
		}
		else
		{
			enabled = false;

			star.gameObject.SetActive(true);
			star.localPosition = starOffsetLocked;

			tile.transform.parent.localScale = tileScaleLocked;
			tile.material = locked;

			timer.gameObject.SetActive(false);
		}
	}

	private void Update()
	{
		IsAvailable = unlockTime <= DateTime.UtcNow;
		if (IsAvailable)
		{
			enabled = false;

			star.gameObject.SetActive(true);
			star.localPosition = starOffsetUnlocked;

			tile.transform.parent.localScale = tileScaleUnlocked;

			timer.gameObject.SetActive(false);
		}
		else
		{
			// Shows only the hours and minutes components, so 1h 5m 30s left gives "01:05".
			var remaining = unlockTime - DateTime.UtcNow;
			timer.text = string.Format("{0:00}:{1:00}", remaining.Hours, remaining.Minutes);
		}
	}
}
