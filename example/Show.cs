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
				text.AppendLine("coins: " + details.Currency + "  stars: " + details.totalStars);

			var objects = Engine.SceneObjects.Where(go => go != null && go.activeInHierarchy).ToList();
			foreach (var go in objects)
			{
				var mesh = go.GetComponent<tk2dTextMesh>();
				if (mesh != null && !string.IsNullOrEmpty(mesh.text))
					text.AppendLine("[" + go.name + "] " + mesh.text.Replace("\n", " / "));
			}
			var buttons = objects.Where(go => go.GetComponent<tk2dUIItem>() is tk2dUIItem item && item.enabled).Select(go => go.name).Distinct();
			text.AppendLine("buttons: " + string.Join(", ", buttons));
			text.Append(Map());
			return text.ToString();
		}

		// The spawned level, north up and east right: '.' tile, '#' no tile, P player, E enemy, b bit, c coin,
		// f fruit, l letter, p powerup, T teleporter.
		public static string Map()
		{
			try
			{
				var controller = LevelController.Instance;
				var level = controller != null ? controller.CurrentLevel : null;
				if (level == null)
					return "";
				int width = level.Width, height = level.Height, count = width * height;
				var cells = new char[count];
				for (int i = 0; i < count; i++)
					cells[i] = '#';
				foreach (var tile in level.Tiles)
					if (tile >= 0 && tile < count)
						cells[tile] = '.';

				Place(cells, controller, Engine.SceneObjects.Where(go => go != null && go.activeInHierarchy));

				// Rows and columns from GetLevelPosition: north is +x, east is -z.
				var positions = Enumerable.Range(0, count).Select(i => controller.GetLevelPosition(i)).ToArray();
				var rows = positions.Select(p => Mathf.RoundToInt(p.x * 100)).Distinct().OrderByDescending(x => x).ToList();
				var cols = positions.Select(p => Mathf.RoundToInt(-p.z * 100)).Distinct().OrderBy(z => z).ToList();
				var grid = new char[rows.Count, cols.Count];
				for (int r = 0; r < rows.Count; r++)
					for (int c = 0; c < cols.Count; c++)
						grid[r, c] = ' ';
				for (int i = 0; i < count; i++)
					grid[rows.IndexOf(Mathf.RoundToInt(positions[i].x * 100)), cols.IndexOf(Mathf.RoundToInt(-positions[i].z * 100))] = cells[i];

				var text = new StringBuilder("map (north up, east right):\n");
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

		static readonly string Priority = "bcflpTEP";

		static void Place(char[] cells, LevelController controller, IEnumerable<GameObject> objects)
		{
			foreach (var go in objects)
			{
				char mark;
				int position;
				if (go.GetComponent<Player>() is Player player) { mark = 'P'; position = player.LevelPosition; }
				else if (go.GetComponent<Enemy>() != null) { mark = 'E'; position = controller.GetPosition(go.transform.localPosition); }
				else if (go.GetComponent<Bit>() is Bit bit) { mark = 'b'; position = bit.LevelPosition; }
				else if (go.GetComponent<Coin>() is Coin coin) { mark = 'c'; position = coin.LevelPosition; }
				else if (go.GetComponent<Fruit>() is Fruit fruit) { mark = 'f'; position = fruit.LevelPosition; }
				else if (go.GetComponent<Letter>() is Letter letter) { mark = 'l'; position = letter.LevelPosition; }
				else if (go.GetComponent<Collectable>() is Collectable powerup) { mark = 'p'; position = powerup.LevelPosition; }
				else if (go.GetComponent<LevelTeleporter>() is LevelTeleporter teleporter) { mark = 'T'; position = teleporter.LevelPosition; }
				else
					continue;
				if (position >= 0 && position < cells.Length && Priority.IndexOf(mark) > Priority.IndexOf(cells[position]))
					cells[position] = mark;
			}
		}
	}
}
