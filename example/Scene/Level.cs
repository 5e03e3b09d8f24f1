// The host's scene: the shipped levels, themes and words, the prefabs LevelController spawns, and the in-game HUD.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using UnityEngine;

namespace ShortFusedHost
{
	public partial class SceneBuilder
	{
		// Player speed in tiles per second (the arcade adds its RemoteSettings increase on top).
		const float PlayerSpeed = 4f;

		static readonly Powerup.ePowerupType[] LevelPowerups =
		{
			Powerup.ePowerupType.Shield, Powerup.ePowerupType.Score, Powerup.ePowerupType.Timer,
			Powerup.ePowerupType.Rage, Powerup.ePowerupType.Speed,
		};

		partial void BuildLevel()
		{
			var game = Get<GameManager>();
			var controller = Get<LevelController>();
			string data = Path.Combine(AppContext.BaseDirectory, "Data");

			// GameManager's levels (Data/Levels/{quest,bonus,arcade}/NN.json, Level.LoadAll) are set in Managers.cs.
			LoadThemes(controller, Path.Combine(data, "Themes.json"));
			var words = Asset<WordCollection>("Words");
			JsonUtility.FromJsonOverwrite(File.ReadAllText(Path.Combine(data, "Words.json")), words);
			Set(controller, "words", words);

			BuildLevelPrefabs(controller);
			BuildGamePrefabs(game);
			BuildHud(game);
		}

		// ---- themes ----

		void LoadThemes(LevelController controller, string file)
		{
			using (var json = JsonDocument.Parse(File.ReadAllText(file)))
			{
				var themes = new List<Theme>();
				foreach (var entry in json.RootElement.GetProperty("themes").EnumerateArray())
				{
					string name = entry.GetProperty("name").GetString();
					var theme = new Theme();
					var background = Prefab("Background " + name);
					Add<MeshRenderer>(background);
					Set(theme, "backgroundPrefab", background);
					Set(theme, "backgroundColor", HexColour(entry.GetProperty("background").GetString()));
					Set(theme, "colours", Materials(entry));
					themes.Add(theme);
				}
				var collection = Asset<ThemeCollection>("Themes");
				Set(collection, "themes", themes.ToArray());
				Set(controller, "themes", collection);

				var catalogue = Asset<MaterialSetsCatalogue>("SpecialTileMaterials");
				catalogue.materialSets = json.RootElement.GetProperty("special").EnumerateArray()
					.Select(entry => new MaterialSetsCatalogue.MatPair { materials = Materials(entry) }).ToArray();
				Set(controller, "specialMaterials", catalogue);
			}
		}

		static Material[] Materials(JsonElement entry)
		{
			return entry.GetProperty("colours").EnumerateArray().Select(c => new Material(c.GetProperty("name").GetString())
			{
				color = HexColour(c.GetProperty("color").GetString()),
			}).ToArray();
		}

		static Color HexColour(string hex)
		{
			hex = hex.TrimStart('#');
			Func<int, float> channel = i => int.Parse(hex.Substring(i, 2), NumberStyles.HexNumber) / 255f;
			return new Color(channel(0), channel(2), channel(4), hex.Length >= 8 ? channel(6) : 1f);
		}

		// ---- the prefabs LevelController spawns ----

		void BuildLevelPrefabs(LevelController controller)
		{
			Set(controller, "tilePrefab", TilePrefab<LevelTile>("Tile", 0f));
			var teleporter = TilePrefab<LevelTeleporter>("Teleporter", 0.1f);
			Set(teleporter, "_enterParticles", Particles("TeleportEnterParticles"));
			Set(teleporter, "_exitParticles", Particles("TeleportExitParticles"));
			Set(controller, "teleporterPrefab", teleporter);
			Set(controller, "triggerPrefab", TilePrefab<LevelTrigger>("Trigger", 0.1f));
			Set(controller, "movableTilePrefab", TilePrefab<LevelMovableTile>("MovableTile", 0f));

			Set(controller, "playerPrefab", PlayerPrefab());

			var bit = CollectablePrefab<Bit>("Bit", "Bit_yellow");
			Set(bit, "indicator", Obj("Indicator", bit.transform));
			Set(controller, "bitPrefab", bit);
			var coin = CollectablePrefab<Coin>("Coin", "Coin");
			Add<CollectableRotate>(coin.transform.Find("Icon").gameObject);
			Set(coin.transform.Find("Icon").GetComponent<CollectableRotate>(), "speed", 90f);
			Set(controller, "coinPrefab", coin);
			Set(controller, "fruitPrefab", CollectablePrefab<Fruit>("Fruit", "Fruit_cherry"));

			var letter = CollectablePrefab<Letter>("Letter", null);
			var meshes = Enum.GetNames(typeof(Letter.eCharacter)).Select(c => new Mesh("Letter_" + c)).ToArray();
			Set(letter, "letterMeshes", meshes);
			Set(controller, "letterPrefab", letter);

			Set(controller, "powerupPrefabs", LevelPowerups.Select(LevelPowerupPrefab).ToArray());
		}

		T TilePrefab<T>(string name, float triggerRadius) where T : LevelTile
		{
			var go = Prefab(name);
			Add<MeshFilter>(go);
			Add<MeshRenderer>(go);
			if (triggerRadius > 0f)
				Add<Collider>(go).radius = triggerRadius;
			return Add<T>(go);
		}

		// A particle effect prefab (with the child system Bit.SetBitParticleSystem colours) that removes itself once played.
		ParticleSystem Particles(string name)
		{
			var go = Prefab(name);
			var system = Add<ParticleSystem>(go);
			Add<ParticleSystem>(Obj("Sparks", go.transform));
			Add<DestroyWhenPlayed>(go);
			return system;
		}

		Player PlayerPrefab()
		{
			var go = Prefab("Player");
			var player = Add<Player>(go);
			Add<Collider>(go).radius = 0.3f;
			var sprite = AtlasSprite("Sprite", go.transform);
			var shadow = Sprite("Shadow", go.transform, "Shadow");
			var powerup = Sprite("PowerupIcon", go.transform, "Powerup_Shield");
			powerup.gameObject.SetActive(false);
			Set(player, "movementSpeed", PlayerSpeed);
			Set(player, "sprite", sprite.transform);
			Set(player, "shadow", shadow.transform);
			Set(player, "powerup", powerup);
			Set(player, "onKillParticleEffect", Particles("PlayerExplosion"));
			Set(player, "onKillAudioClip", new AudioClip { name = "Explosion" });
			Set(player, "dropIntoStageAudio", new AudioClip { name = "DropIntoStage" });

			var animations = Add<PlayerAnimations>(go);
			Set(animations, "_animator", sprite);
			Set(animations, "_renderer", sprite.GetComponent<SpriteRenderer>());
			Set(animations, "shieldColor1", new Color(0.4f, 0.8f, 1f));
			Set(animations, "shieldColor2", Color.white);

			var fuse = Add<PlayerFuse>(Obj("Fuse", go.transform));
			Set(fuse, "fuseSegments", 8);
			Set(fuse, "maxDistance", 0.12f);
			Set(fuse, "fuseMinPercent", 0.2f);
			Set(fuse, "segmentOffset", new Vector3(0f, 0.8f, 0f));
			Set(fuse, "flameOffset", new Vector3(0f, 0.05f, 0f));
			var segment = Prefab("FuseSegment");
			Sprite("Rope", segment.transform, "Fuse_Segment");
			Set(fuse, "fuseSegmentPrefab", segment.transform);
			var flame = Prefab("FuseSpark");
			Sprite("Spark", flame.transform, "Fuse_Flame");
			Set(fuse, "fuseFlamePrefab", flame.transform);
			return player;
		}

		// A collectable: its Collider (RequireComponent), an icon and a shadow, a collect effect and sound.
		T CollectablePrefab<T>(string name, string iconSprite) where T : Collectable
		{
			var go = Prefab(name);
			var collectable = Add<T>(go);
			var collider = go.GetComponent<Collider>() ?? Add<Collider>(go);
			collider.radius = 0.2f;
			Transform icon;
			if (iconSprite != null)
				icon = Sprite("Icon", go.transform, iconSprite).transform;
			else
			{
				icon = Obj("Icon", go.transform).transform;
				Add<MeshFilter>(icon.gameObject);
				Add<MeshRenderer>(icon.gameObject);
			}
			var bob = Add<CollectableBob>(icon.gameObject);
			Set(bob, "speed", 3f);
			Set(bob, "amount", 0.05f);
			Set(collectable, "icon", icon);
			Set(collectable, "shadow", Sprite("Shadow", go.transform, "Shadow").transform);
			Set(collectable, "onCollectParticleEffect", Particles(name + "Particles"));
			Set(collectable, "onCollectAudioClip", new AudioClip { name = name + "Collected" });
			return collectable;
		}

		// One prefab per type (LevelController picks the prefab of the type a spot gets).
		Powerup LevelPowerupPrefab(Powerup.ePowerupType type)
		{
			var powerup = CollectablePrefab<Powerup>("Powerup" + type, "Powerup_" + type);
			Powerup.SetPowerupSprite(powerup.transform.Find("Icon").GetComponent<tk2dSprite>(), type);
			// The prefab's type, as the scene file holds it (Powerup's serialized field, or a settable PowerupType).
			var field = FindField(typeof(Powerup), "powerupType");
			if (field != null)
				field.SetValue(powerup, type);
			else
				typeof(Powerup).GetProperty("PowerupType").SetValue(powerup, type);
			return powerup;
		}

		// ---- GameManager's prefabs ----

		void BuildGamePrefabs(GameManager game)
		{
			Set(game, "scoreTextPrefab", PopUpTextPrefab("ScoreText"));
			Set(game, "bonusTimePrefab", PopUpTextPrefab("BonusTimeText"));
			var detonate = Particles("DetonateParticles");
			Set(Add<ExplosionColours>(detonate.gameObject), "particles", detonate);
			Set(game, "detonateParticles", detonate);
			foreach (var clip in new[] { "audioBitCombo", "audioBitComboMax", "audioTimeBonus", "audioLevelTransition", "audioError", "ShieldPowerUpClip" })
				Set(game, clip, new AudioClip { name = clip });
		}

		PopUpText PopUpTextPrefab(string name)
		{
			var go = Prefab(name);
			var popup = Add<PopUpText>(go);
			popup.thisText = Add<tk2dTextMesh>(go);
			return popup;
		}

		// ---- the in-game HUD ----

		void BuildHud(GameManager game)
		{
			var inGame = Find("InGame").transform;
			var passive = Find("InGamePassive").transform;

			// The fuse (LevelTimer, its 48 sections and seconds are the Menus area's): the character at its end.
			var timer = Get<LevelTimer>();
			var fuseCharacter = Add<FuseCharacter>(Obj("FuseCharacter", timer.transform));
			var fuseSprite = AtlasSprite("Sprite", fuseCharacter.transform);
			Set(fuseCharacter, "_animator", fuseSprite);
			Set(fuseCharacter, "_renderer", fuseSprite.GetComponent<SpriteRenderer>());
			Set(fuseCharacter, "timer", timer);

			var warning = Add<WarningIndicator>(Obj("WarningIndicator", inGame));
			warning.IndicationArrow = Add<MeshRenderer>(Obj("IndicationArrow", warning.transform));
			warning.ExclamationMark = Add<MeshRenderer>(Obj("ExclamationMark", warning.transform));
			warning.timer = timer;

			// What the level asks for: bits, fruit, the word; the level number.
			var hud = Obj("LevelHud", passive);
			var bits = Add<BitCollection>(Obj("BitCollection", hud.transform));
			Set(bits, "bits", Enumerable.Range(0, 8).Select(i => Sprite("BitSlot" + i, bits.transform, "Bit_yellow_Grey")).ToArray());
			Set(bits, "particleEffect", Particles("BitCollectionParticles"));
			var hideOnBonus = Add<HideOnBonus>(hud);
			hideOnBonus.ObjectToHide = bits.gameObject;

			var fruits = Add<FruitCollection>(Obj("FruitCollection", hud.transform));
			Set(fruits, "fruits", Enumerable.Range(0, 8).Select(i => Sprite("FruitSlot" + i, fruits.transform, "Fruit_cherry_greyscale")).ToArray());
			Set(fruits, "fruitRewardAudioClip", new AudioClip { name = "FruitReward" });

			var word = Add<WordCollectionUI>(Obj("WordCollection", hud.transform));
			Set(word, "spacing", 1.2f);
			Set(word, "gameManager", game);
			Set(word, "letters", Enumerable.Range(0, 6).Select(i =>
			{
				var letter = Text("WordLetter" + i, word.transform);
				Add<ColourCycle>(letter.gameObject).Text = letter;
				return letter;
			}).ToArray());
			Set(word, "letterRewardAudioClip", new AudioClip { name = "LetterReward" });

			var levelCount = Add<LevelCountDisplay>(Obj("LevelCount", passive));
			Set(levelCount, "text", Text("LevelCountText", levelCount.transform));

			// The swipe hint (the powerup bar is the Enemies area's).
			var hand = Add<SwipingHand>(Obj("SwipingHand", inGame));
			Add<MeshRenderer>(hand.gameObject);
			Set(hand, "relativeStartPosition", new Vector3(-0.5f, 1f, 0.5f));
			Set(hand, "relativeEndPosition", new Vector3(0.5f, 1f, -0.5f));

			// The game-over screen's Replay opens the game-start popup too.
			var start = Find("GameStartPopup");
			var levelComplete = Get<LevelComplete>();
			if (start != null && levelComplete != null)
				Set(levelComplete, "GameStartPopUp", start.GetComponent<PopUpPanel>());
		}
	}

	// Host side of a particle prefab's stop action (Destroy): the clone goes once its effect has played.
	public class DestroyWhenPlayed : MonoBehaviour
	{
		public float lifetime = 2f;
		float age;

		void Update()
		{
			age += Time.deltaTime;
			if (age >= lifetime)
				Destroy(gameObject);
		}
	}
}
