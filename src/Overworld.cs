using System;
using UnityEngine;

/// <summary>
/// The map of quest levels (enabled by GameManager.SpawnOverworld, disabled when a level spawns).
/// Skeleton: the members the game uses; the map comes later.
/// </summary>
public class Overworld : MonoBehaviour
{
#pragma warning disable 0067 // raised once the overworld is written
	public static event Action OnOverworldSpawned;
#pragma warning restore 0067

	/// <summary>
	/// Shows the levels again (e.g. after the character changed).
	/// </summary>
	public void Refresh()
	{
	}
}
