using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The map of quest levels (enabled by GameManager.SpawnOverworld, disabled when a level spawns): a tile per level,
/// and after the last level of each world (ten levels, one theme) the tile of that world's bonus level.
/// Tapping a tile starts its level; bonus level N unlocks once quest level 10 * N is completed.
/// </summary>
public class Overworld : MonoBehaviour
{
	public const int levelsPerWorld = 10;

	public static event Action OnOverworldSpawned;

	[SerializeField]
	private OverworldLevel levelPrefab;
	[SerializeField]
	private OverworldBonusLevel bonusLevelPrefab;
	[SerializeField]
	private PopUpPanel gameStartPopUp;
	[SerializeField]
	private int columns = 5;
	[SerializeField]
	private Vector3 spacing = new Vector3(2f, 0f, -2f);

	private readonly List<OverworldLevel> levels = new List<OverworldLevel>();
	private readonly List<OverworldBonusLevel> bonusLevels = new List<OverworldBonusLevel>();

	public static bool IsBonusLevelUnlocked(int bonusLevel)
	{
		return UserDetails.playerdetails.HighestLevel >= (bonusLevel + 1) * levelsPerWorld;
	}

	private void OnEnable()
	{
		Refresh();
		if (OnOverworldSpawned != null)
		{
			OnOverworldSpawned();
		}
	}

	/// <summary>
	/// Shows the levels again (e.g. after the character changed).
	/// </summary>
	public void Refresh()
	{
		var details = UserDetails.playerdetails;
		for (int i = 0; i < GameManager.Instance.LevelCount; i++)
		{
			Tile(levels, levelPrefab, i, i + i / levelsPerWorld, "Level ", LevelTapped)
				.SetLevel(i, i <= details.HighestLevel, i == details.HighestLevel, details.levelStars[i]);
		}
		for (int i = 0; i < GameManager.Instance.BonusLevelCount; i++)
		{
			Tile(bonusLevels, bonusLevelPrefab, i, (i + 1) * (levelsPerWorld + 1) - 1, "Bonus ", BonusLevelTapped)
				.SetLevel(i, IsBonusLevelUnlocked(i), details.bonusLevelTimes[i]);
		}
	}

	private T Tile<T>(List<T> tiles, T prefab, int index, int slot, string name, Action<T> tapped) where T : Component
	{
		if (index < tiles.Count)
		{
			return tiles[index];
		}
		T tile = Instantiate(prefab, transform, false);
		tile.name = name + (index + 1);
		tile.transform.localPosition = new Vector3(slot % columns * spacing.x, spacing.y, slot / columns * spacing.z);
		tile.GetComponent<tk2dUIItem>().OnClick += () => tapped(tile);
		tiles.Add(tile);
		return tile;
	}

	private void LevelTapped(OverworldLevel tile)
	{
		if (!MenuManager.Instance.AllowInput)
		{
			return;
		}
		var character = tile.CharacterRequired;
		if (character != null && character.CharacterID != CharacterManager.Instance.CurrentCharacter.CharacterID)
		{
			MenuManager.Instance.CharacterSelectButtonPressedForSpecificCharacter(character);
		}
		else if (tile.IsUnlocked)
		{
			// As LevelComplete.NextButton starts the next level
			MenuManager.Instance.MenuState = MenuManager.State.PreGame_Display;
			Timer.In(1f, gameStartPopUp.OpenPanelPressed);
			GameManager.Instance.SpawnLevel(tile.Level, true);
		}
	}

	private void BonusLevelTapped(OverworldBonusLevel tile)
	{
		if (MenuManager.Instance.AllowInput && tile.IsUnlocked && tile.IsAvailable)
		{
			GameManager.Instance.SpawnBonusLevel(tile.Level, true);
			MenuManager.Instance.MenuState = MenuManager.State.PreGame_Display;
			Timer.In(1f, gameStartPopUp.OpenPanelPressed);
		}
	}
}
