// The host's scene: the managers a Unity scene holds at its root.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using RentaLia.BI;
using UnityEngine;

namespace ShortFusedHost
{
	public partial class SceneBuilder
	{
		partial void BuildManagers()
		{
			var music = Obj("MusicManager");
			Add<AudioSource>(music);
			Add<MusicManager>(music);

			Add<CharacterManager>(Obj("CharacterManager"));

			// GameManager requires LevelController (RequireComponent adds it).
			var gameObject = Obj("GameManager");
			var game = Add<GameManager>(gameObject);
			Add<DebugEvents>(gameObject);
			var levelController = gameObject.GetComponent<LevelController>() ?? Add<LevelController>(gameObject);
			shared[typeof(LevelController)] = levelController;
			Set(game, "levelController", levelController);
			LoadLevels(game);
			Set(game, "audioSourceBitCombo", Add<AudioSource>(Obj("BitComboAudio", gameObject.transform)));

			Add<UserDetails>(Obj("UserDetails"));
			Add<AchievementsManager>(Obj("AchievementsManager"));
			Add<BackButtonController>(Obj("BackButtonController"));
			Add<AdsHelper>(Obj("AdsHelper"));
			Add<NTPChecker>(Obj("NTPChecker"));
			Add<MetricsFlusher>(Obj("MetricsFlusher"));
			Add<RateMe>(Obj("RateMe"));
		}

		// GameManager's levels, bonusLevels and arcadeLevels: the shipped level data (src/Data/Levels/quest|bonus|arcade,
		// copied next to the host), read by Level.LoadAll when Level has it (else empty; the Level area may set them).
		void LoadLevels(GameManager game)
		{
			string data = Path.Combine(AppContext.BaseDirectory, "Data", "Levels");
			var loadAll = typeof(Level).GetMethod("LoadAll", BindingFlags.Public | BindingFlags.Static, null, new[] { typeof(string) }, null);
			foreach (var pair in new[] { ("levels", "quest"), ("bonusLevels", "bonus"), ("arcadeLevels", "arcade") })
			{
				Level[] levels = null;
				string folder = Path.Combine(data, pair.Item2);
				if (loadAll != null && Directory.Exists(folder))
					levels = (loadAll.Invoke(null, new object[] { folder }) as System.Collections.IEnumerable)?.Cast<Level>().ToArray();
				Set(game, pair.Item1, levels ?? new Level[0]);
			}
		}
	}
}
