using System;
using UnityEngine;

/// <summary>
/// A powerup on the level; collecting it gives the player its effect for a while.
/// Skeleton: the members the game uses; the effects' data comes later.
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

#pragma warning disable 0067 // raised once powerups are written
	public static event Action<Powerup> OnPowerupCollected;
#pragma warning restore 0067

	[SerializeField]
	private ePowerupType powerupType = ePowerupType.None;

	public ePowerupType PowerupType { get { return powerupType; } }

	/// <summary>
	/// Seconds the powerup lasts (with the player's upgrades).
	/// </summary>
	public static float GetPowerupDuration(ePowerupType type)
	{
		return 0f;
	}

	/// <summary>
	/// Upgrade level bought for the powerup (0..5), below 0 for a type that has no upgrades.
	/// </summary>
	public static int GetPowerupLevel(ePowerupType type)
	{
		return 0;
	}

	public static Color GetPowerupColor(ePowerupType type)
	{
		return Color.white;
	}

	public static void SetPowerupSprite(tk2dBaseSprite sprite, ePowerupType type)
	{
	}
}
