using UnityEngine;

/// <summary>
/// Something that stands on a tile of the level (tile index = y * Width + x).
/// </summary>
public interface ILevelPosition
{
	int LevelPosition { get; set; }

	GameObject gameObject { get; }
}
