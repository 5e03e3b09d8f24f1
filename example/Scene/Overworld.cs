// The host's scene: the overworld (its level and bonus level tile prefabs) and the level-complete screen.
using System.Linq;
using UnityEngine;

namespace ShortFusedHost
{
	public partial class SceneBuilder
	{
		partial void BuildOverworld()
		{
			var screen = Find("Overworld");
			var overworld = Add<Overworld>(screen);
			overworld.enabled = false;  // GameManager.SpawnOverworld enables it
			Set(Get<GameManager>(), "overworld", overworld);
			Set(overworld, "levelPrefab", TilePrefab<OverworldLevel>("OverworldLevel", (tile, t) =>
			{
				Set(tile, "text", Text("Number", t));
				Set(tile, "banner", Obj("Banner", t));
				Set(tile, "_characterAnimator", AtlasSprite("Character", t));
				Set(tile, "starCost", Text("StarCost", t));
				Set(tile, "stars", Enumerable.Range(0, 3).Select(i => Sprite("Star" + i, t, "StarBackdrop_Icon")).ToArray());
				Set(tile, "flashing", new Material("TileFlashing"));
			}));
			Set(overworld, "bonusLevelPrefab", TilePrefab<OverworldBonusLevel>("OverworldBonusLevel", (tile, t) =>
			{
				Set(tile, "timer", Text("Timer", t));
				Set(tile, "star", Sprite("BonusStar", t, "Star_Icon").transform);
			}));
			Set(overworld, "gameStartPopUp", Find("GameStartPopup").GetComponent<PopUpPanel>());
			var home = Button("OverworldHomeButton", screen.transform, () => MenuManager.Instance.MenuButtonPressed());
			Add<BackButtonHandler>(home.gameObject);
			// The home button is locked for a moment after the overworld opens (LockBackButton).
			var homeLock = Add<LockBackButton>(home.gameObject);
			Set(homeLock, "_time", 0.5f);
			Set(homeLock, "_uiItem", home);
			Set(homeLock, "_baseSprite", Add<tk2dSprite>(home.gameObject));
			Set(homeLock, "_iconSprite", Sprite("HomeIcon", home.transform, "Home_Icon"));
			BuildLevelComplete(Get<LevelComplete>());
		}

		// A map tile: its button, the tile mesh under the object the tile scripts scale, materials, and the host's state line.
		T TilePrefab<T>(string name, System.Action<T, Transform> fill) where T : Component
		{
			var go = Prefab(name);
			Add<Collider>(go);
			Add<tk2dUIItem>(go);
			var tile = Add<T>(go);
			Set(tile, "tile", Add<MeshRenderer>(Obj("TileMesh", Obj("Tile", go.transform).transform)));
			Set(tile, "locked", new Material("TileLocked"));
			Set(tile, "unlocked", new Material("TileUnlocked"));
			fill(tile, go.transform);
			Set(Add<OverworldTileState>(go), "text", Text("State", go.transform));
			return tile;
		}

		// LevelComplete: quest (level, objectives, stars, puzzle), bonus results, arcade results, and the buttons of each.
		void BuildLevelComplete(LevelComplete screen)
		{
			var t = screen.transform;
			Set(screen, "levelText", Text("LevelCompleteLevel", t));
			Set(screen, "completeText", Text("LevelCompleteResult", t));
			Set(screen, "gameOverText", Text("LevelCompleteTitle", t));

			var normal = Obj("NormalDisplay", t).transform;
			Set(screen, "NormalDisplay", normal.gameObject);
			Set(screen, "starGameObject", Obj("StarDisplay", normal));
			Set(screen, "NoStarsDisplay", Obj("NoStarsDisplay", normal));
			Set(screen, "objectiveText", Enumerable.Range(1, 3).Select(i => Text("Objective" + i, normal)).ToArray());
			Set(screen, "objectives", Enumerable.Range(1, 3).Select(i => Sprite("ObjectiveIcon" + i, normal, "Cross_Icon")).ToArray());
			Set(screen, "stars", Enumerable.Range(1, 3).Select(i =>
			{
				var star = Text("Star" + i, normal, "* star " + i);
				star.gameObject.SetActive(false);
				return star.gameObject;
			}).ToArray());
			var puzzle = Add<PuzzleAnimation>(Obj("Puzzle", normal));
			Set(puzzle, "audiosource", Add<AudioSource>(puzzle.gameObject));
			Set(puzzle, "PuzzlePieces", Enumerable.Range(0, 8).Select(i => Obj("Piece" + i, puzzle.transform).transform).ToList());
			Set(puzzle, "PuzzlePiecesEnd", Enumerable.Range(0, 8).Select(i => Obj("PieceEnd" + i, puzzle.transform).transform).ToList());
			Set(screen, "puzzleAnim", puzzle);

			var bonus = Obj("BonusDisplay", t).transform;
			Set(screen, "BonusDisplay", bonus.gameObject);
			Set(screen, "coinsText", Text("BonusCoins", bonus));
			Set(screen, "fruitText", Text("BonusFruit", bonus));
			Set(screen, "wordText", Text("BonusWord", bonus));
			Set(screen, "DoubleCoinsButton", Button("DoubleCoinsButton", bonus, () => screen.DoubleCoins()).gameObject);
			Set(screen, "ClaimedButton", Text("Claimed", bonus, "Claimed").gameObject);

			var arcade = Obj("ArcadeDisplay", t).transform;
			Set(screen, "ArcadeDisplay", arcade.gameObject);
			Set(screen, "arcadecoins", Text("ArcadeCoins", arcade));
			Set(screen, "arcadefruit", Text("ArcadeFruit", arcade));
			Set(screen, "arcadeletters", Text("ArcadeLetters", arcade));

			var completeButtons = Buttons(screen, "completeButtons", "Replay", "Back", "Home");
			var next = Button("NextButton", completeButtons, () => screen.NextButton());
			Add<ColourCycle>(next.gameObject);
			Add<tk2dSlicedSprite>(next.gameObject);
			Set(screen, "nextButton", next);
			Buttons(screen, "failedButtons", "Replay", "Back", "Home");
			Buttons(screen, "bonusButtons", "Back", "Home");
			var arcadeButtons = Buttons(screen, "arcadeButtons", "Replay", "Home");
			Button("CharacterSelectButton", arcadeButtons, () => screen.LevelCompleteCharacterSelect());
		}

		// One of the screen's button groups (hidden until LevelComplete activates it): <Name>Button calls LevelComplete.<Name>Button;
		// the back button presses Back (else Home).
		Transform Buttons(LevelComplete screen, string field, params string[] names)
		{
			var group = Obj(field, screen.transform);
			group.SetActive(false);
			foreach (var name in names)
			{
				var item = Button(name + "Button", group.transform, () => typeof(LevelComplete).GetMethod(name + "Button").Invoke(screen, null));
				if (name == (names.Contains("Back") ? "Back" : "Home"))
					Add<BackButtonHandler>(item.gameObject);
			}
			Set(screen, field, group);
			return group.transform;
		}
	}

	// Host side of a map tile's look: its state as a line of text (the tile's height, flashing and star sprites drawn as words).
	public class OverworldTileState : MonoBehaviour
	{
		public tk2dTextMesh text;

		void LateUpdate()
		{
			string state;
			if (GetComponent<OverworldLevel>() is OverworldLevel level)
			{
				var stars = string.Concat(Enumerable.Range(0, 3).Select(i => transform.Find("Star" + i).GetComponent<tk2dSprite>().CurrentSprite.name == "Star_Icon" ? "*" : "-"));
				state = level.IsUnlocked ? (level.IsCurrent ? "current" : "open") + ", stars " + stars : "locked";
				if (level.CharacterRequired != null)
					state += ", needs " + level.CharacterRequired.Name;
			}
			else
			{
				var bonus = GetComponent<OverworldBonusLevel>();
				state = !bonus.IsUnlocked ? "locked" : bonus.IsAvailable ? "available" : "played, opens again in " + transform.Find("Timer").GetComponent<tk2dTextMesh>().text;
			}
			text.text = name + ": " + state;
		}
	}
}
