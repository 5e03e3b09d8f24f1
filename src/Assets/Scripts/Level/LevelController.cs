using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Spawns and despawns a level (tiles, player, enemies, bits, coins, fruits, letters, powerups)
/// and tells the rest of the game through its static events. Sits on the GameManager object;
/// everything it spawns is a child of its transform, at GetLevelPosition of its tile.
/// </summary>
public class LevelController : MonoBehaviour
{
	private static LevelController instance;
	public static LevelController Instance
	{
		get
		{
			if (instance != null)
			{
				return instance;
			}
			instance = FindObjectOfType<LevelController>();
			return instance;
		}
	}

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

	// Distance between tile centres
	public const float tileSize = 1f;

	// Theme colours: the tile, and the paint a touched tile gets
	public const int tileColour = 0;
	public const int paintColour = 1;

	// MaterialSetsCatalogue sets: teleporter pairs A and B (on, off), triggers (up, down), movable tiles
	public const int teleporterMaterials = 0;
	public const int triggerMaterials = 2;
	public const int movableMaterials = 3;

	// Movable tiles that start out drop once the tiles have landed
	public const float movableDropDelay = LevelTile.transitionDuration + LevelTile.transitionRandomDelay;

	[Header("Looks")]
	[SerializeField]
	private ThemeCollection themes = default;
	[SerializeField]
	private MaterialSetsCatalogue specialMaterials = default;
	[SerializeField]
	private WordCollection words = default;

	[Header("Prefabs")]
	[SerializeField]
	private LevelTile tilePrefab = default;
	[SerializeField]
	private LevelTeleporter teleporterPrefab = default;
	[SerializeField]
	private LevelTrigger triggerPrefab = default;
	[SerializeField]
	private LevelMovableTile movableTilePrefab = default;
	[SerializeField]
	private Player playerPrefab = default;
	[SerializeField]
	private Bit bitPrefab = default;
	[SerializeField]
	private Coin coinPrefab = default;
	[SerializeField]
	private Fruit fruitPrefab = default;
	[SerializeField]
	private Letter letterPrefab = default;
	// One prefab per powerup type
	[SerializeField]
	private Powerup[] powerupPrefabs = new Powerup[0];

	[Header("Character bonuses")]
	[SerializeField]
	private int moreCoinsExtra = 3;

	private Level currentLevel;
	private Theme currentTheme;
	private bool background;
	private bool despawning;

	private LevelTile[] tiles = new LevelTile[0];
	private readonly List<Bit> bits = new List<Bit>();
	private readonly List<Coin> coins = new List<Coin>();
	private readonly List<Fruit> fruits = new List<Fruit>();
	private readonly List<Letter> letters = new List<Letter>();
	private readonly List<Powerup> powerups = new List<Powerup>();
	private readonly List<Enemy> enemies = new List<Enemy>();
	private readonly HashSet<Enemy> killedEnemies = new HashSet<Enemy>();
	private readonly HashSet<int> occupied = new HashSet<int>();

	private Coroutine delayedPowerups;

	public Player Player { get; private set; }
	public Level CurrentLevel { get { return currentLevel; } }
	public Theme CurrentTheme { get { return currentTheme; } }
	public ThemeCollection Themes { get { return themes; } }

	public int NumEnemies
	{
		get
		{
			int count = 0;
			foreach (var enemy in enemies)
			{
				if (enemy != null && !enemy.IsRespawning)
				{
					count++;
				}
			}
			return count;
		}
	}

	/// <summary>
	/// True while the main menu's backdrop (tiles only) is spawned.
	/// </summary>
	public bool IsBackground { get { return background; } }

	#region Spawning

	public void Spawn(Level level, int theme)
	{
		SpawnLevel(level, theme, false);
	}

	public void SpawnBonus(Level level, int theme)
	{
		SpawnLevel(level, theme, false);
	}

	/// <summary>
	/// The main menu's backdrop: the level's tiles, nothing on them.
	/// </summary>
	public void SpawnBackground(Level level, int theme)
	{
		SpawnLevel(level, theme, true);
	}

	private void SpawnLevel(Level level, int theme, bool isBackground)
	{
		Despawn();
		if (level == null)
		{
			return;
		}

		currentLevel = level;
		currentTheme = (themes != null && themes.Count > 0) ? themes[Mathf.Abs(theme)] : null;
		background = isBackground;

		if (OnLevelSpawning != null)
		{
			OnLevelSpawning();
		}

		SpawnTiles();

		if (!isBackground)
		{
			SpawnPlayer();
			SpawnBits();
			SpawnLevelCoins();
			SpawnFruits();
			SpawnLetters();
			SpawnEnemies();
			SpawnPowerups();
		}

		if (OnLevelSpawned != null)
		{
			OnLevelSpawned();
		}
	}

	public void Despawn()
	{
		if (currentLevel == null)
		{
			return;
		}

		if (OnLevelDespawning != null)
		{
			OnLevelDespawning();
		}

		StopAllCoroutines();
		delayedPowerups = null;
		despawning = true;

		DespawnPlayer();
		DestroyEnemies();
		DespawnAll(bits);
		DespawnAll(coins);
		DespawnAll(fruits);
		DespawnAll(letters);
		DespawnAll(powerups);
		DespawnTiles();

		despawning = false;
		occupied.Clear();
		currentLevel = null;
		background = false;

		if (OnLevelDespawned != null)
		{
			OnLevelDespawned();
		}
	}

	private void SpawnTiles()
	{
		int count = currentLevel.Width * currentLevel.Height;
		tiles = new LevelTile[count];

		var teleporters = new List<LevelTeleporter>();
		var triggers = new List<LevelTrigger>();
		var movables = new List<LevelMovableTile>();
		var dropping = new List<LevelMovableTile>();

		for (int position = 0; position < count; position++)
		{
			LevelTile tile;
			switch (currentLevel.GetTileType(position))
			{
				case Level.eTileType.Floor:
					tile = Instantiate(tilePrefab, transform, false);
					SetMaterial(tile, currentTheme != null ? currentTheme[tileColour] : null);
					break;

				case Level.eTileType.Teleporter:
					var teleporter = Instantiate(teleporterPrefab, transform, false);
					var teleporterSet = SpecialMaterials(teleporterMaterials + currentLevel.GetTeleporterPair(position));
					if (teleporterSet != null && teleporterSet.Length >= 2)
					{
						teleporter.SetMaterials(teleporterSet[0], teleporterSet[1]);
					}
					teleporters.Add(teleporter);
					tile = teleporter;
					break;

				case Level.eTileType.Trigger:
					var trigger = Instantiate(triggerPrefab, transform, false);
					var triggerSet = SpecialMaterials(triggerMaterials);
					if (triggerSet != null && triggerSet.Length >= 2)
					{
						trigger.SetMaterials(triggerSet[0], triggerSet[1]);
					}
					triggers.Add(trigger);
					tile = trigger;
					break;

				case Level.eTileType.Movable:
					var movable = Instantiate(movableTilePrefab, transform, false);
					var movableSet = SpecialMaterials(movableMaterials);
					if (movableSet != null && movableSet.Length >= 1)
					{
						movable.SetMaterial(movableSet[0]);
					}
					movables.Add(movable);
					if (currentLevel.StartsOut(position))
					{
						dropping.Add(movable);
					}
					tile = movable;
					break;

				default:
					continue;
			}

			tile.name = string.Format("{0} {1}", tile.GetType().Name, position);
			tile.transform.localPosition = GetLevelPosition(position);
			tile.LevelPosition = position;
			tiles[position] = tile;
			tile.Spawn();
		}

		foreach (var teleporter in teleporters)
		{
			var other = GetTile(currentLevel.GetTeleporterLink(teleporter.LevelPosition)) as LevelTeleporter;
			if (other != null)
			{
				teleporter.LinkToTeleporter(other);
			}
		}

		foreach (var trigger in triggers)
		{
			foreach (var movable in movables)
			{
				trigger.OnSwitchToggle += movable.OnSwitchToggle;
			}
		}

		if (dropping.Count > 0)
		{
			StartCoroutine(DropMovableTiles(dropping));
		}
	}

	private IEnumerator DropMovableTiles(List<LevelMovableTile> dropping)
	{
		yield return new WaitForSeconds(movableDropDelay);
		foreach (var movable in dropping)
		{
			if (movable != null && !movable.IsOut)
			{
				movable.OnSwitchToggle();
			}
		}
	}

	private void DespawnTiles()
	{
		foreach (var tile in tiles)
		{
			if (tile == null)
			{
				continue;
			}
			// Rising tiles must not teleport or toggle anything any more
			var collider = tile.GetComponent<Collider>();
			if (collider != null)
			{
				collider.enabled = false;
			}
			tile.Despawn();
		}
		tiles = new LevelTile[0];
	}

	public void SpawnPlayer()
	{
		if (currentLevel == null || background || playerPrefab == null)
		{
			return;
		}

		DespawnPlayer();

		int start = currentLevel.StartPosition;
		var player = Instantiate(playerPrefab, transform, false);
		player.name = "Player";
		player.transform.localPosition = GetLevelPosition(start);
		player.LevelPosition = start;
		Player = player;
		player.Spawn();
	}

	private void DespawnPlayer()
	{
		var player = Player;
		Player = null;
		if (player != null)
		{
			if (Player.OnPlayerDespawn != null)
			{
				Player.OnPlayerDespawn(player);
			}
			Destroy(player.gameObject);
		}
	}

	private T SpawnCollectable<T>(T prefab, int position) where T : Collectable
	{
		var collectable = Instantiate(prefab, transform, false);
		collectable.name = string.Format("{0} {1}", typeof(T).Name, position);
		collectable.transform.localPosition = GetLevelPosition(position);
		collectable.LevelPosition = position;
		occupied.Add(position);
		collectable.Spawn();
		return collectable;
	}

	private void SpawnBits()
	{
		var positions = currentLevel.BitPositions;
		var colours = currentLevel.BitColours;
		for (int i = 0; i < positions.Length; i++)
		{
			var bit = SpawnCollectable(bitPrefab, positions[i]);
			bit.Color = colours[i];
			var sprite = bit.GetIcon().GetComponent<tk2dSprite>();
			if (sprite != null)
			{
				Bit.SetBitSprite(sprite, bit.Color);
			}
			bit.SetCollectable(true);
			bits.Add(bit);
		}

		if (OnBitsSpawned != null)
		{
			OnBitsSpawned(bits.ToArray());
		}
	}

	private void SpawnLevelCoins()
	{
		var spawned = new List<Coin>();
		foreach (var position in currentLevel.CoinPositions)
		{
			spawned.Add(SpawnCoin(position));
		}

		var characters = CharacterManager.Instance;
		if (characters != null && characters.CurrentBonus == CharacterManager.CharacterBonus.MoreCoins)
		{
			foreach (var position in FreePositions(moreCoinsExtra, null))
			{
				spawned.Add(SpawnCoin(position));
			}
		}

		if (OnCoinsSpawned != null)
		{
			OnCoinsSpawned(spawned.ToArray());
		}
	}

	private Coin SpawnCoin(int position)
	{
		var coin = SpawnCollectable(coinPrefab, position);
		coins.Add(coin);
		return coin;
	}

	/// <summary>
	/// Coins again, on free tiles (the level's coin tiles first): a coin thief has taken every coin.
	/// </summary>
	public void SpawnCoins()
	{
		if (currentLevel == null || background)
		{
			return;
		}

		int count = Mathf.Max(1, currentLevel.CoinPositions.Length);
		var spawned = new List<Coin>();
		foreach (var position in FreePositions(count, currentLevel.CoinPositions))
		{
			spawned.Add(SpawnCoin(position));
		}

		if (OnCoinsSpawned != null)
		{
			OnCoinsSpawned(spawned.ToArray());
		}
	}

	/// <summary>
	/// The coins on the level (not those a coin thief is carrying).
	/// </summary>
	public Coin[] GetActiveCoins()
	{
		var active = new List<Coin>();
		foreach (var coin in coins)
		{
			if (coin != null && coin.gameObject.activeInHierarchy)
			{
				active.Add(coin);
			}
		}
		return active.ToArray();
	}

	/// <summary>
	/// Lets coins spawn on the tile again.
	/// </summary>
	public void FreePosition(int position)
	{
		occupied.Remove(position);
	}

	/// <summary>
	/// Up to count free floor tiles (nothing on them, not the player's): preferred ones first, then random ones.
	/// </summary>
	private List<int> FreePositions(int count, int[] preferred)
	{
		var result = new List<int>();
		int playerPosition = Player != null ? Player.LevelPosition : -1;
		Func<int, bool> free = position => !occupied.Contains(position) && position != playerPosition
			&& !result.Contains(position) && currentLevel.GetTileType(position) == Level.eTileType.Floor;

		if (preferred != null)
		{
			foreach (var position in preferred)
			{
				if (result.Count < count && free(position))
				{
					result.Add(position);
				}
			}
		}

		var others = new List<int>();
		foreach (var position in currentLevel.Tiles)
		{
			if (free(position))
			{
				others.Add(position);
			}
		}
		while (result.Count < count && others.Count > 0)
		{
			int index = UnityEngine.Random.Range(0, others.Count);
			result.Add(others[index]);
			others.RemoveAt(index);
		}
		return result;
	}

	private void SpawnFruits()
	{
		var positions = currentLevel.FruitPositions;
		var types = (Fruit.eFruitType[])Enum.GetValues(typeof(Fruit.eFruitType));
		types.Shuffle();
		for (int i = 0; i < positions.Length; i++)
		{
			var fruit = SpawnCollectable(fruitPrefab, positions[i]);
			fruit.FruitType = types[i % types.Length];
			fruits.Add(fruit);
		}

		if (OnFruitsSpawned != null)
		{
			OnFruitsSpawned(fruits.ToArray());
		}
	}

	private void SpawnLetters()
	{
		var positions = currentLevel.LetterPositions;
		string word = WordFor(positions.Length);
		for (int i = 0; i < positions.Length; i++)
		{
			var letter = SpawnCollectable(letterPrefab, positions[i]);
			letter.Character = (Letter.eCharacter)(word[i] - 'A');
			letters.Add(letter);
		}

		if (OnLettersSpawned != null)
		{
			OnLettersSpawned(letters.ToArray());
		}
	}

	private string WordFor(int length)
	{
		if (length == 0)
		{
			return "";
		}

		string word = words != null ? words.GetWordWithLetters(length) : null;
		if (word == null)
		{
			var letters = new char[length];
			for (int i = 0; i < length; i++)
			{
				letters[i] = (char)('A' + UnityEngine.Random.Range(0, 26));
			}
			word = new string(letters);
		}
		return word.ToUpperInvariant();
	}

	#endregion

	#region Enemies

	private void SpawnEnemies()
	{
		enemies.Clear();
		killedEnemies.Clear();

		var spots = currentLevel.EnemySpots;
		int index = 0;
		foreach (var prefab in currentLevel.Enemies)
		{
			int spot = spots.Length > 0 ? spots[index % spots.Length] : FarthestTile(currentLevel.StartPosition);
			index++;

			// At its spot before its Awake, then under the level
			var enemy = Instantiate(prefab, transform.position + GetLevelPosition(spot), Quaternion.identity);
			enemy.transform.parent = transform;
			enemy.transform.localPosition = GetLevelPosition(spot);
			enemies.Add(enemy);
		}

		if (OnEnemiesSpawned != null)
		{
			OnEnemiesSpawned(enemies.ToArray());
		}
	}

	private int FarthestTile(int from)
	{
		int farthest = from;
		float distance = -1f;
		var origin = GetLevelPosition(from);
		foreach (var position in currentLevel.Tiles)
		{
			float d = Vector3.SqrMagnitude(GetLevelPosition(position) - origin);
			if (d > distance)
			{
				distance = d;
				farthest = position;
			}
		}
		return farthest;
	}

	private void DestroyEnemies()
	{
		foreach (var enemy in enemies)
		{
			if (enemy != null)
			{
				Destroy(enemy.gameObject);
			}
		}
		enemies.Clear();
		killedEnemies.Clear();
	}

	/// <summary>
	/// The level's enemies back at their spots (continue after dying).
	/// </summary>
	public void RespawnEnemies()
	{
		if (currentLevel == null || background)
		{
			return;
		}

		DestroyEnemies();
		SpawnEnemies();
	}

	/// <summary>
	/// Kills every enemy (the detonator).
	/// </summary>
	public void KillEnemies()
	{
		foreach (var enemy in enemies.ToArray())
		{
			if (enemy != null)
			{
				enemy.Kill();
			}
		}
	}

	private void OnEnemyKilled(Enemy enemy)
	{
		if (despawning || !enemies.Contains(enemy))
		{
			return;
		}

		killedEnemies.Add(enemy);
		foreach (var other in enemies)
		{
			if (other != null && !killedEnemies.Contains(other))
			{
				return;
			}
		}

		if (OnAllEnemiesKilled != null)
		{
			OnAllEnemiesKilled();
		}
	}

	private void OnEnemySpawned(Enemy enemy)
	{
		killedEnemies.Remove(enemy);
	}

	#endregion

	#region Powerups

	/// <summary>
	/// A powerup on each of the level's powerup spots that has none, of the level's powerup types
	/// (only Rage or only Speed with those character bonuses).
	/// </summary>
	public void SpawnPowerups()
	{
		if (currentLevel == null || background)
		{
			return;
		}

		var types = new List<Powerup.ePowerupType>(currentLevel.AvailablePowerups);
		types.Remove(Powerup.ePowerupType.None);
		types.Remove(Powerup.ePowerupType.Detonate);

		var characters = CharacterManager.Instance;
		if (characters != null && types.Count > 0)
		{
			if (characters.CurrentBonus == CharacterManager.CharacterBonus.RageOnly)
			{
				types = new List<Powerup.ePowerupType> { Powerup.ePowerupType.Rage };
			}
			else if (characters.CurrentBonus == CharacterManager.CharacterBonus.SpeedOnly)
			{
				types = new List<Powerup.ePowerupType> { Powerup.ePowerupType.Speed };
			}
		}

		var spawned = new List<Powerup>();
		var spots = currentLevel.PowerupSpots;
		for (int i = 0; i < spots.Length && types.Count > 0; i++)
		{
			if (occupied.Contains(spots[i]))
			{
				continue;
			}
			var prefab = PowerupPrefab(types[i % types.Count]);
			if (prefab == null)
			{
				continue;
			}
			var powerup = SpawnCollectable(prefab, spots[i]);
			powerups.Add(powerup);
			spawned.Add(powerup);
		}

		if (OnPowerupsSpawned != null)
		{
			OnPowerupsSpawned(spawned.ToArray());
		}
	}

	private Powerup PowerupPrefab(Powerup.ePowerupType type)
	{
		foreach (var prefab in powerupPrefabs)
		{
			if (prefab != null && prefab.PowerupType == type)
			{
				return prefab;
			}
		}
		return null;
	}

	public void SpawnPowerupDelayed(float delay)
	{
		if (currentLevel == null || background)
		{
			return;
		}

		if (delayedPowerups != null)
		{
			StopCoroutine(delayedPowerups);
		}
		delayedPowerups = StartCoroutine(SpawnPowerupsAfter(delay));
	}

	private IEnumerator SpawnPowerupsAfter(float delay)
	{
		yield return new WaitForSeconds(delay);
		delayedPowerups = null;
		SpawnPowerups();
	}

	/// <summary>
	/// Takes every powerup off the level (and any waiting to spawn).
	/// </summary>
	public void ClearPowerups()
	{
		if (delayedPowerups != null)
		{
			StopCoroutine(delayedPowerups);
			delayedPowerups = null;
		}

		despawning = true;
		foreach (var powerup in powerups)
		{
			if (powerup != null)
			{
				occupied.Remove(powerup.LevelPosition);
			}
		}
		DespawnAll(powerups);
		despawning = false;
	}

	#endregion

	#region Collecting

	private void DespawnAll<T>(List<T> list) where T : Collectable
	{
		var items = list.ToArray();
		list.Clear();
		foreach (var item in items)
		{
			if (item != null)
			{
				item.Despawn();
			}
		}
	}

	// Every collectable ends in Despawn: collected by the player, or handed back by a coin thief.
	private void OnCollectableDespawn(Collectable collectable)
	{
		if (despawning || collectable == null)
		{
			return;
		}

		if (Collected(bits, collectable))
		{
			if (bits.Count == 0 && OnAllBitsCollected != null)
			{
				OnAllBitsCollected();
			}
		}
		else if (Collected(coins, collectable))
		{
			if (coins.Count == 0 && OnAllCoinsCollected != null)
			{
				OnAllCoinsCollected();
			}
		}
		else if (Collected(fruits, collectable))
		{
			if (fruits.Count == 0 && OnAllFruitsCollected != null)
			{
				OnAllFruitsCollected();
			}
		}
		else if (Collected(letters, collectable))
		{
			if (letters.Count == 0 && OnAllLettersCollected != null)
			{
				OnAllLettersCollected();
			}
		}
		else if (Collected(powerups, collectable))
		{
			if (powerups.Count == 0 && OnAllPowerupsCollected != null)
			{
				OnAllPowerupsCollected();
			}
		}
	}

	private bool Collected<T>(List<T> list, Collectable collectable) where T : Collectable
	{
		var item = collectable as T;
		if (item == null || !list.Remove(item))
		{
			return false;
		}
		occupied.Remove(collectable.LevelPosition);
		return true;
	}

	private void OnPlayerKilled(Player player)
	{
		if (player == Player && Player.OnPlayerDespawn != null)
		{
			Player.OnPlayerDespawn(player);
		}
	}

	#endregion

	#region Tiles

	public LevelTile GetTile(int position)
	{
		return (position >= 0 && position < tiles.Length) ? tiles[position] : null;
	}

	/// <summary>
	/// The player has stepped on the tile: it is touched, and a floor tile takes the theme's paint.
	/// </summary>
	public void TouchTile(int position)
	{
		var tile = GetTile(position);
		if (tile == null)
		{
			return;
		}

		tile.HasBeenTouched = true;
		if (IsPaintable(tile) && currentTheme != null)
		{
			SetMaterial(tile, currentTheme[paintColour]);
		}
	}

	/// <summary>
	/// True when every floor tile has been painted.
	/// </summary>
	public bool CheckAllTilesTouched()
	{
		bool any = false;
		foreach (var tile in tiles)
		{
			if (tile == null || !IsPaintable(tile))
			{
				continue;
			}
			if (!tile.HasBeenTouched)
			{
				return false;
			}
			any = true;
		}
		return any;
	}

	private static bool IsPaintable(LevelTile tile)
	{
		return tile.GetType() == typeof(LevelTile);
	}

	private static void SetMaterial(LevelTile tile, Material material)
	{
		var renderer = tile.GetMeshRenderer();
		if (renderer != null && material != null)
		{
			renderer.material = material;
		}
	}

	private Material[] SpecialMaterials(int set)
	{
		if (specialMaterials == null || specialMaterials.materialSets == null || set < 0 || set >= specialMaterials.materialSets.Length)
		{
			return null;
		}
		return specialMaterials.materialSets[set].materials;
	}

	/// <summary>
	/// Local position of a tile (tile index -> position): row y runs north to south along -x,
	/// column x west to east along -z (Pathfinding.DirectionVector), the level centred on the origin.
	/// </summary>
	public Vector3 GetLevelPosition(int position)
	{
		if (currentLevel == null || position < 0)
		{
			return Vector3.zero;
		}

		int width = currentLevel.Width, height = currentLevel.Height;
		int x = position % width, y = position / width;
		return new Vector3(((height - 1) * 0.5f - y) * tileSize, 0f, ((width - 1) * 0.5f - x) * tileSize);
	}

	/// <summary>
	/// Tile index at a local position (the nearest tile of the grid).
	/// </summary>
	public int GetPosition(Vector3 localPosition)
	{
		if (currentLevel == null)
		{
			return Pathfinding.emptyPosition;
		}

		int width = currentLevel.Width, height = currentLevel.Height;
		int x = Mathf.Clamp(Mathf.RoundToInt((width - 1) * 0.5f - localPosition.z / tileSize), 0, width - 1);
		int y = Mathf.Clamp(Mathf.RoundToInt((height - 1) * 0.5f - localPosition.x / tileSize), 0, height - 1);
		return y * width + x;
	}

	#endregion

	#region MonoBehaviour

	private void Awake()
	{
		instance = this;
		Collectable.OnCollectableDespawn += OnCollectableDespawn;
		Enemy.OnEnemyKilled += OnEnemyKilled;
		Enemy.OnEnemySpawned += OnEnemySpawned;
		Player.OnPlayerKilled += OnPlayerKilled;
	}

	private void OnDestroy()
	{
		Collectable.OnCollectableDespawn -= OnCollectableDespawn;
		Enemy.OnEnemyKilled -= OnEnemyKilled;
		Enemy.OnEnemySpawned -= OnEnemySpawned;
		Player.OnPlayerKilled -= OnPlayerKilled;
		if (instance == this)
		{
			instance = null;
		}
	}

	#endregion
}
