using System;
using UnityEngine;

/// <summary>
/// One level's data: the grid of tiles, what is on it, its time, its three objectives,
/// the powerups it offers and any character it needs.
/// Skeleton: the members the game uses; the data comes later.
/// </summary>
public class Level : ScriptableObject
{
	public enum Objective
	{
		Word,
		Fruits,
		ColourIn,
		Time,
		CatchCoinThief,
		DestroyEnemies,
		CoinCollection
	}

	[Serializable]
	public struct ObjectiveData
	{
		public Objective ObjectiveType;
		public float Data;
	}

	public bool HasTeleporters { get { return false; } }
	public bool HasTriggers { get { return false; } }

	public Powerup.ePowerupType[] AvailablePowerups { get { return new Powerup.ePowerupType[0]; } }
	public Enemy[] Enemies { get { return new Enemy[0]; } }

	/// <summary>
	/// Seconds on the fuse.
	/// </summary>
	public float Time { get { return 0f; } }

	public bool RequiresCharacter { get { return false; } }
	public string CharacterID { get { return null; } }

	public int Width { get { return 0; } }
	public int Height { get { return 0; } }
	public int TilesCount { get { return 0; } }

	/// <summary>
	/// Indices (y * Width + x) of the walkable tiles.
	/// </summary>
	public int[] Tiles { get { return new int[0]; } }

	public bool HasPaintObjective()
	{
		return false;
	}

	public ObjectiveData GetObjectiveData(int index)
	{
		return default(ObjectiveData);
	}
}
