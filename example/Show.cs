// The host's `show`: the screen as text (menu state, coins, stars, visible texts, buttons, and the level map).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;

namespace ShortFusedHost
{
	public static class Show
	{
		public static string Screen()
		{
			var text = new StringBuilder();
			var menu = MenuManager.Instance;
			text.AppendLine("state: " + (menu != null ? menu.MenuState.ToString() : "(no MenuManager)"));
			var details = UserDetails.playerdetails;
			if (details != null)
				text.AppendLine("coins: " + details.Currency + "  stars: " + details.totalStars + "  detonators: " + details.amountOfDetonators);

			text.AppendLine("sound: music " + (UserDetails.MusicOn ? "on" : "off") + ", effects " + (UserDetails.AudioOn ? "on" : "off"));
			var objects = Engine.SceneObjects.Where(go => go != null && go.activeInHierarchy && OnScreen(go)).ToList();
			foreach (var go in objects)
			{
				var mesh = go.GetComponent<tk2dTextMesh>();
				if (mesh != null && !string.IsNullOrEmpty(mesh.text))
					text.AppendLine("[" + go.name + "] " + mesh.text.Replace("\n", " / "));
			}
			var buttons = objects.Where(ShortFusedHost.Game.Tappable).Select(go => go.name).Distinct();
			text.AppendLine("buttons: " + string.Join(", ", buttons));
			text.Append(RewardNotifications.Pending());
			text.Append(Map());
			return text.ToString();
		}

		// The game slides panels in and out sideways and parks them at |x| 28..55 (world units): those are off screen.
		public const float OffScreenX = 25f;

		public static bool OnScreen(GameObject go)
		{
			return Mathf.Abs(go.transform.position.x) < OffScreenX;
		}

		// The level in play (none for the main menu's backdrop, which gives the arcade high score instead): which level,
		// the score and the fuse, then the map, north up and east right (rows and columns from GetLevelPosition: north is
		// +x, east is -z): '#' no tile, '.' tile, ',' painted tile, T teleporter, S trigger, M movable tile (m while down),
		// P player, E enemy, 0-7 bit (its Bit.eColor), c coin, f fruit, l letter, p powerup.
		public static string Map()
		{
			try
			{
				var controller = LevelController.Instance;
				var level = controller != null ? controller.CurrentLevel : null;
				if (level == null)
					return "";
				var details = UserDetails.playerdetails;
				if (controller.IsBackground)
					return "arcade high score: " + details.ArcadeHighscore + "\n";

				var text = new StringBuilder();
				var game = GameManager.Instance;
				var stats = game.sessionStats;
				if (UserDetails.ARCADEMODE)
					text.AppendLine(string.Format("level: arcade {0} \"{1}\"  score: {2}  arcade high score: {3}",
						UserDetails.ArcadeLevel + 1, level.name, UserDetails.ArcadeScore, details.ArcadeHighscore));
				else
					text.AppendLine(string.Format("level: {0}{1} \"{2}\"  score: {3}",
						stats.isBonusLevel ? "bonus " : "", game.CurrentLevel + 1, level.name, stats.score));
				text.AppendLine(string.Format("fuse: {0} s", Mathf.RoundToInt(game.levelTimer.GameTimer)));

				int width = level.Width, height = level.Height, count = width * height;
				var cells = new char[count];
				for (int i = 0; i < count; i++)
					cells[i] = TileMark(controller.GetTile(i));
				Place(cells, controller, Engine.SceneObjects.Where(go => go != null && go.activeInHierarchy));

				var positions = Enumerable.Range(0, count).Select(i => controller.GetLevelPosition(i)).ToArray();
				var rows = positions.Select(p => Mathf.RoundToInt(p.x * 100)).Distinct().OrderByDescending(x => x).ToList();
				var cols = positions.Select(p => Mathf.RoundToInt(-p.z * 100)).Distinct().OrderBy(z => z).ToList();
				var grid = new char[rows.Count, cols.Count];
				for (int i = 0; i < count; i++)
					grid[rows.IndexOf(Mathf.RoundToInt(positions[i].x * 100)), cols.IndexOf(Mathf.RoundToInt(-positions[i].z * 100))] = cells[i];

				text.AppendLine("map (north up, east right):");
				for (int r = 0; r < rows.Count; r++)
				{
					for (int c = 0; c < cols.Count; c++)
						text.Append(grid[r, c]);
					text.AppendLine();
				}
				return text.ToString();
			}
			catch (Exception e) when (e is NotImplementedException || e is NullReferenceException || e is IndexOutOfRangeException)
			{
				return "map: (unavailable: " + e.GetType().Name + ")\n";
			}
		}

		static char TileMark(LevelTile tile)
		{
			if (tile == null)
				return '#';
			if (tile is LevelTeleporter)
				return 'T';
			if (tile is LevelTrigger)
				return 'S';
			if (tile is LevelMovableTile movable)
				return movable.IsOut ? 'm' : 'M';
			return tile.HasBeenTouched ? ',' : '.';
		}

		// What stands on a tile hides the tile; the player and enemies hide what they stand on.
		static void Place(char[] cells, LevelController controller, IEnumerable<GameObject> objects)
		{
			var marks = new char[cells.Length];
			var ranks = new int[cells.Length];
			foreach (var go in objects)
			{
				char mark;
				int rank, position;
				if (go.GetComponent<Player>() is Player player) { mark = 'P'; rank = 3; position = player.LevelPosition; }
				else if (go.GetComponent<Enemy>() is Enemy enemy && !enemy.IsRespawning) { mark = 'E'; rank = 2; position = controller.GetPosition(go.transform.localPosition); }
				else if (go.GetComponent<Bit>() is Bit bit) { mark = (char)('0' + (int)bit.Color); rank = 1; position = bit.LevelPosition; }
				else if (go.GetComponent<Coin>() is Coin coin) { mark = 'c'; rank = 1; position = coin.LevelPosition; }
				else if (go.GetComponent<Fruit>() is Fruit fruit) { mark = 'f'; rank = 1; position = fruit.LevelPosition; }
				else if (go.GetComponent<Letter>() is Letter letter) { mark = 'l'; rank = 1; position = letter.LevelPosition; }
				else if (go.GetComponent<Powerup>() is Powerup powerup) { mark = 'p'; rank = 1; position = powerup.LevelPosition; }
				else
					continue;
				if (go.transform.parent != controller.transform || position < 0 || position >= cells.Length || rank <= ranks[position])
					continue;
				marks[position] = mark;
				ranks[position] = rank;
			}
			for (int i = 0; i < cells.Length; i++)
				if (ranks[i] > 0)
					cells[i] = marks[i];
		}
	}
}
