using System;
using UnityEngine;

/// <summary>
/// Spawns and despawns a level (tiles, player, enemies, bits, coins, fruits, letters, powerups)
/// and tells the rest of the game through its static events. Sits on the GameManager object.
/// Skeleton: the members the game uses; the level building comes later.
/// </summary>
public class LevelController : MonoBehaviour
{
	public static LevelController Instance { get; private set; }

#pragma warning disable 0067 // raised once the level building is written
	public static event Action OnLevelDespawning;
	public static event Action OnLevelDespawned;
	public static event Action OnLevelSpawning;
	public static event Action OnLevelSpawned;

	public static event Action<Enemy[]> OnEnemiesSpawned;
	public static event Action<Bit[]> OnBitsSpawned;
	public static event Action<Coin[]> OnCoinsSpawned;
	public static event Action<Fruit[]> OnFruitsSpawned;
	public static event Action<Letter[]> OnLettersSpawned;
	public static event Action<Powerup[]> OnPowerupsSpawned;

	public static event Action OnAllEnemiesKilled;
	public static event Action OnAllBitsCollected;
	public static event Action OnAllCoinsCollected;
	public static event Action OnAllFruitsCollected;
	public static event Action OnAllLettersCollected;
	public static event Action OnAllPowerupsCollected;
#pragma warning restore 0067

	[SerializeField]
	private ThemeCollection themes = default;

	public Player Player { get; private set; }
	public Level CurrentLevel { get; private set; }
	public Theme CurrentTheme { get; private set; }
	public int NumEnemies { get { return 0; } }
	public ThemeCollection Themes { get { return themes; } }

	public void Spawn(Level level, int theme)
	{
	}

	public void SpawnBonus(Level level, int index)
	{
	}

	public void SpawnBackground(Level level, int theme)
	{
	}

	public void Despawn()
	{
	}

	public void SpawnPlayer()
	{
	}

	public void RespawnEnemies()
	{
	}

	public void KillEnemies()
	{
	}

	public void SpawnPowerups()
	{
	}

	public void SpawnPowerupDelayed(float delay)
	{
	}

	public void ClearPowerups()
	{
	}

	public void SpawnCoins()
	{
	}

	public Coin[] GetActiveCoins()
	{
		return new Coin[0];
	}

	public void FreePosition(int position)
	{
	}

	public void TouchTile(int position)
	{
	}

	public bool CheckAllTilesTouched()
	{
		return false;
	}

	/// <summary>
	/// Local position of a tile (tile index -> position).
	/// </summary>
	public Vector3 GetLevelPosition(int position)
	{
		return Vector3.zero;
	}

	/// <summary>
	/// Tile index at a local position.
	/// </summary>
	public int GetPosition(Vector3 localPosition)
	{
		return Pathfinding.emptyPosition;
	}

	private void Awake()
	{
		Instance = this;
	}

	private void OnDestroy()
	{
		if (Instance == this)
		{
			Instance = null;
		}
	}
}
