using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json.Linq;
using UnityEngine;

/// <summary>
/// One level's data: the grid of tiles, what is on it, its time, its three objectives,
/// the powerups it offers, its enemies and any character it needs.
/// Read from the shipped JSON: a "map" of rows, one character a tile:
///   '#' or ' ' no tile, '.' tile, 'P' player start, '0'-'7' a bit of that colour (Bit.eColor),
///   'c' coin, 'f' fruit, 'l' letter, 'p' powerup spot, 'E' enemy spot,
///   'A'/'a' and 'B'/'b' teleporter pairs, 'S' trigger, 'M' movable tile, 'm' movable tile that starts out.
/// Every trigger toggles every movable tile of the level.
/// </summary>
[CreateAssetMenu(menuName = "priviRel/Level", fileName = "level#.asset")]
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
		[SerializeField]
		private Objective type;
		[SerializeField]
		private float data;

		public ObjectiveData(Objective type, float data)
		{
			this.type = type;
			this.data = data;
		}

		public Objective ObjectiveType { get { return type; } }
		public float Data { get { return data; } }

		public override string ToString()
		{
			return string.Format("{0} {1}", type, data);
		}
	}

	public enum eTileType
	{
		None,
		Floor,
		Teleporter,
		Trigger,
		Movable
	}

	public const string EnemiesPath = "Enemies/";

	[SerializeField]
	private string[] map = new string[0];
	[SerializeField]
	private float time = 30f;
	[SerializeField]
	private ObjectiveData[] objectives = new ObjectiveData[0];
	[SerializeField]
	private Powerup.ePowerupType[] powerups = new Powerup.ePowerupType[0];
	[SerializeField]
	private string[] enemies = new string[0];
	[SerializeField]
	private string characterID = "";

	// Parsed from the map
	private int width, height;
	private eTileType[] tileTypes;
	private int[] tiles;
	private int startPosition;
	private int[] bitPositions, coinPositions, fruitPositions, letterPositions, powerupSpots, enemySpots;
	private int[] triggerPositions;
	private Bit.eColor[] bitColours;
	private int[] teleporterLinks;
	private bool[] startsOut;

	#region Game API

	public bool HasTeleporters { get { Parse(); return Array.IndexOf(tileTypes, eTileType.Teleporter) >= 0; } }
	public bool HasTriggers { get { Parse(); return triggerPositions.Length > 0; } }

	public bool HasPaintObjective()
	{
		return Array.Exists(objectives, o => o.ObjectiveType == Objective.ColourIn);
	}

	public IEnumerable<Powerup.ePowerupType> AvailablePowerups { get { return powerups.Clone() as Powerup.ePowerupType[]; } }

	/// <summary>
	/// The enemy prefabs, one per enemy of the level (Resources "Enemies/&lt;kind&gt;"; kinds not registered are left out).
	/// </summary>
	public Enemy[] Enemies
	{
		get
		{
			var list = new List<Enemy>();
			foreach (var kind in enemies)
			{
				var prefab = Resources.Load<Enemy>(EnemiesPath + kind);
				if (prefab != null)
					list.Add(prefab);
			}
			return list.ToArray();
		}
	}

	/// <summary>
	/// Seconds on the fuse.
	/// </summary>
	public float Time { get { return time; } }

	public bool RequiresCharacter { get { return !string.IsNullOrEmpty(characterID); } }
	public string CharacterID { get { return characterID; } }

	public int Width { get { Parse(); return width; } }
	public int Height { get { Parse(); return height; } }
	public int TilesCount { get { Parse(); return tiles.Length; } }

	/// <summary>
	/// Indices (y * Width + x) of the tiles walkable when the level spawns.
	/// </summary>
	public int[] Tiles { get { Parse(); return tiles; } }

	public ObjectiveData GetObjectiveData(int index)
	{
		return objectives[index];
	}

	#endregion

	#region Level building (LevelController)

	public int StartPosition { get { Parse(); return startPosition; } }
	public int[] BitPositions { get { Parse(); return bitPositions; } }
	public Bit.eColor[] BitColours { get { Parse(); return bitColours; } }
	public int[] CoinPositions { get { Parse(); return coinPositions; } }
	public int[] FruitPositions { get { Parse(); return fruitPositions; } }
	public int[] LetterPositions { get { Parse(); return letterPositions; } }
	public int[] PowerupSpots { get { Parse(); return powerupSpots; } }
	public int[] EnemySpots { get { Parse(); return enemySpots; } }

	public eTileType GetTileType(int position)
	{
		Parse();
		return (position >= 0 && position < tileTypes.Length) ? tileTypes[position] : eTileType.None;
	}

	/// <summary>
	/// The teleporter a teleporter tile is paired with, -1 if none.
	/// </summary>
	public int GetTeleporterLink(int position)
	{
		Parse();
		return (position >= 0 && position < teleporterLinks.Length) ? teleporterLinks[position] : -1;
	}

	/// <summary>
	/// Pair index of a teleporter ('A' 0, 'B' 1, ...), -1 if none.
	/// </summary>
	public int GetTeleporterPair(int position)
	{
		Parse();
		if (GetTileType(position) != eTileType.Teleporter)
			return -1;
		return char.ToUpperInvariant(map[position / width][position % width]) - 'A';
	}

	/// <summary>
	/// True for a movable tile that moves out once the level has spawned.
	/// </summary>
	public bool StartsOut(int position)
	{
		Parse();
		return position >= 0 && position < startsOut.Length && startsOut[position];
	}

	private void Parse()
	{
		if (tileTypes != null)
			return;

		height = map.Length;
		width = 0;
		foreach (var row in map)
			width = Mathf.Max(width, row.Length);

		int count = width * height;
		tileTypes = new eTileType[count];
		teleporterLinks = new int[count];
		startsOut = new bool[count];
		startPosition = -1;

		var walkable = new List<int>();
		var bits = new List<int>();
		var colours = new List<Bit.eColor>();
		var coins = new List<int>();
		var fruits = new List<int>();
		var letters = new List<int>();
		var spots = new List<int>();
		var enemySpotList = new List<int>();
		var triggers = new List<int>();
		var teleporters = new Dictionary<char, List<int>>();

		for (int y = 0; y < height; y++)
		{
			for (int x = 0; x < width; x++)
			{
				int position = y * width + x;
				char c = x < map[y].Length ? map[y][x] : '#';
				teleporterLinks[position] = -1;

				if (c == '#' || c == ' ')
					continue;

				eTileType type = eTileType.Floor;
				switch (c)
				{
					case 'P': startPosition = position; break;
					case 'c': coins.Add(position); break;
					case 'f': fruits.Add(position); break;
					case 'l': letters.Add(position); break;
					case 'p': spots.Add(position); break;
					case 'E': enemySpotList.Add(position); break;
					case 'S': type = eTileType.Trigger; triggers.Add(position); break;
					case 'M': type = eTileType.Movable; break;
					case 'm': type = eTileType.Movable; startsOut[position] = true; break;
					case 'A': case 'a': case 'B': case 'b':
						type = eTileType.Teleporter;
						char pair = char.ToUpperInvariant(c);
						if (!teleporters.ContainsKey(pair))
							teleporters[pair] = new List<int>();
						teleporters[pair].Add(position);
						break;
					default:
						if (c >= '0' && c <= '7')
						{
							bits.Add(position);
							colours.Add((Bit.eColor)(c - '0'));
						}
						break;
				}

				tileTypes[position] = type;
				if (!startsOut[position])
					walkable.Add(position);
			}
		}

		foreach (var teleporterPair in teleporters.Values)
		{
			if (teleporterPair.Count != 2)
			{
				Debug.LogErrorFormat("Level {0}: a teleporter needs exactly one partner", name);
				continue;
			}
			teleporterLinks[teleporterPair[0]] = teleporterPair[1];
			teleporterLinks[teleporterPair[1]] = teleporterPair[0];
		}

		if (startPosition < 0 && walkable.Count > 0)
			startPosition = walkable[0];

		tiles = walkable.ToArray();
		bitPositions = bits.ToArray();
		bitColours = colours.ToArray();
		coinPositions = coins.ToArray();
		fruitPositions = fruits.ToArray();
		letterPositions = letters.ToArray();
		powerupSpots = spots.ToArray();
		enemySpots = enemySpotList.ToArray();
		triggerPositions = triggers.ToArray();
	}

	#endregion

	#region Loading

	/// <summary>
	/// A level from its JSON: { "time", "map", "objectives": [{ "type", "data" }], "powerups", "enemies", "characterID" }.
	/// </summary>
	public static Level FromJson(string json, string levelName)
	{
		var root = JObject.Parse(json);
		var level = CreateInstance<Level>();
		level.name = (string)root["name"] ?? levelName;
		level.time = (float?)root["time"] ?? 30f;

		var rows = new List<string>();
		foreach (var row in (JArray)root["map"] ?? new JArray())
			rows.Add((string)row);
		level.map = rows.ToArray();

		var objectiveList = new List<ObjectiveData>();
		foreach (var objective in (JArray)root["objectives"] ?? new JArray())
		{
			var type = (Objective)Enum.Parse(typeof(Objective), (string)objective["type"], true);
			objectiveList.Add(new ObjectiveData(type, (float?)objective["data"] ?? 0f));
		}
		level.objectives = objectiveList.ToArray();

		var powerupList = new List<Powerup.ePowerupType>();
		foreach (var powerup in (JArray)root["powerups"] ?? new JArray())
			powerupList.Add((Powerup.ePowerupType)Enum.Parse(typeof(Powerup.ePowerupType), (string)powerup, true));
		level.powerups = powerupList.ToArray();

		var enemyList = new List<string>();
		foreach (var enemy in (JArray)root["enemies"] ?? new JArray())
			enemyList.Add((string)enemy);
		level.enemies = enemyList.ToArray();

		level.characterID = (string)root["characterID"] ?? "";
		level.Parse();
		return level;
	}

	/// <summary>
	/// Every level (*.json) in a folder, in file name order.
	/// </summary>
	public static Level[] LoadAll(string folder)
	{
		if (!Directory.Exists(folder))
			return new Level[0];

		var files = Directory.GetFiles(folder, "*.json");
		Array.Sort(files, StringComparer.Ordinal);

		var levels = new Level[files.Length];
		for (int i = 0; i < files.Length; i++)
			levels[i] = FromJson(File.ReadAllText(files[i]), Path.GetFileNameWithoutExtension(files[i]));
		return levels;
	}

	#endregion
}
