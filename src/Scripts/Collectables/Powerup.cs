using System;
using UnityEngine;

/// <summary>
/// A powerup on the level; collecting it gives the player its effect for a while (Shield, Score x2,
/// Timer pause, Rage, Speed), longer for each upgrade level bought.
/// </summary>
public class Powerup : Collectable
{
	public enum ePowerupType
	{
		None,
		Score,
		Timer,
		Rage,
		Speed,
		Shield,
		Detonate
	}

	public static event Action<Powerup> OnPowerupCollected;

	// Seconds a powerup lasts without upgrades, and what each upgrade level adds
	public const float baseDuration = 5f;
	public const float durationPerLevel = 1f;

	[SerializeField]
	private ePowerupType powerupType = ePowerupType.None;

	public ePowerupType PowerupType { get { return powerupType; } }

	protected override void OnCollected()
	{
		if (OnPowerupCollected != null)
			OnPowerupCollected(this);

		base.OnCollected();
	}

	/// <summary>
	/// Seconds the powerup lasts (with the player's upgrades).
	/// </summary>
	public static float GetPowerupDuration(ePowerupType type)
	{
		if (type == ePowerupType.None || type == ePowerupType.Detonate)
			return 0f;

		return baseDuration + durationPerLevel * Mathf.Max(0, GetPowerupLevel(type));
	}

	/// <summary>
	/// Upgrade level bought for the powerup (0..5), -1 for a type that has no upgrades.
	/// </summary>
	public static int GetPowerupLevel(ePowerupType type)
	{
		var details = UserDetails.playerdetails;
		switch (type)
		{
			case ePowerupType.Score: return details.PowerupScoreLevel;
			case ePowerupType.Timer: return details.PowerupTimerLevel;
			case ePowerupType.Rage: return details.PowerupRageLevel;
			case ePowerupType.Speed: return details.PowerupSpeedLevel;
			case ePowerupType.Shield: return details.PowerupShieldLevel;
			default: return -1;
		}
	}

	public static Color GetPowerupColor(ePowerupType type)
	{
		switch (type)
		{
			case ePowerupType.Score: return new Color32(255, 210, 6, 255);
			case ePowerupType.Timer: return new Color32(140, 224, 72, 255);
			case ePowerupType.Rage: return new Color32(255, 45, 45, 255);
			case ePowerupType.Speed: return new Color32(255, 87, 31, 255);
			case ePowerupType.Shield: return new Color32(60, 170, 255, 255);
			default: return Color.white;
		}
	}

	public static void SetPowerupSprite(tk2dBaseSprite sprite, ePowerupType type)
	{
		sprite.SetSprite("Powerup_" + type);
	}
}
