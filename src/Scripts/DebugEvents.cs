/*
 * Attaches logging handlers in Awake to the static events of GameManager, LevelController, Player,
 * Enemy, Collectable and the collectable subtypes. Each firing goes to the Unity console through
 * Log, stamped with real time and frame number, so the order of spawn, collection and kill events
 * can be read back. Array events log their length and object events log the object's name.
 */
using UnityEngine;

public class DebugEvents : MonoBehaviour {
	/// <summary>
	/// Stamps real seconds since startup, which ignore time scale, and the frame count; e.g.
	/// Log("OnEnemiesSpawned({0})", 4) at 12.5 s on frame 600 prints "[12.5 (600)]
	/// OnEnemiesSpawned(4)".
	/// </summary>
	private void Log(string format, params object[] args) {
		Debug.LogFormat("[{0} ({1})] {2}", Time.realtimeSinceStartup, Time.frameCount, string.Format(format, args));
	}

	/// <summary>
	/// These anonymous delegates are not stored, so they cannot be detached later with -=. Each
	/// DebugEvents instance adds its own set, so two instances log every event twice.
	/// </summary>
	void Awake() {
		// GameManager
		GameManager.OnGameBegin += delegate {
			Log("OnGameBegin");
		};
		GameManager.OnRoundBegin += delegate {
			Log("OnRoundBegin");
		};

		// LevelController
		LevelController.OnLevelDespawning += delegate {
			Log("OnLevelDespawning");
		};
		LevelController.OnLevelDespawned += delegate {
			Log("OnLevelDespawned");
		};
		LevelController.OnLevelSpawning += delegate {
			Log("OnLevelSpawning");
		};
		LevelController.OnLevelSpawned += delegate {
			Log("OnLevelSpawned");
		};
		// Reads enemies.Length directly, so a null array raised by this event would throw inside
		// the handler.
		LevelController.OnEnemiesSpawned += delegate (Enemy[] enemies) {
			Log("OnEnemiesSpawned({0})", enemies.Length);
		};
		LevelController.OnBitsSpawned += delegate (Bit[] bits) {
			Log("OnBitsSpawned({0})", bits.Length);
		};
		LevelController.OnCoinsSpawned += delegate (Coin[] coins) {
			Log("OnCoinsSpawned({0})", coins.Length);
		};
		LevelController.OnFruitsSpawned += delegate (Fruit[] fruits) {
			Log("OnFruitsSpawned({0})", fruits.Length);
		};
		LevelController.OnLettersSpawned += delegate (Letter[] letters) {
			Log("OnLettersSpawned({0})", letters.Length);
		};
		LevelController.OnPowerupsSpawned += delegate(Powerup[] powerups) {
			Log("OnPowerupsSpawned({0})", powerups.Length);
		};
		LevelController.OnAllEnemiesKilled += delegate {
			Log("OnAllEnemiesKilled");
		};
		LevelController.OnAllBitsCollected += delegate {
			Log("OnAllBitsCollected");
		};
		LevelController.OnAllCoinsCollected += delegate {
			Log("OnAllCoinsCollected");
		};
		LevelController.OnAllFruitsCollected += delegate {
			Log("OnAllFruitsCollected");
		};
		LevelController.OnAllLettersCollected += delegate {
			Log("OnAllLettersCollected");
		};
		LevelController.OnAllPowerupsCollected += delegate {
			Log("OnAllPowerupsCollected");
		};

		// Player
		Player.OnPlayerDespawn += delegate (Player player) {
			Log("OnPlayerDespawn({0})", player.name);
		};
		Player.OnPlayerSpawned += delegate (Player player) {
			Log("OnPlayerSpawned({0})", player.name);
		};
		Player.OnPlayerKilled += delegate (Player player) {
			Log("OnPlayerKilled({0})", player.name);
		};
		Player.OnPlayerReceivedInput += delegate (Player player) {
			Log("OnPlayerReceivedInput({0})", player.name);
		};

		// Enemy
		Enemy.OnEnemyDespawn += delegate (Enemy enemy) {
			Log("OnEnemyDespawn({0})", enemy.name);
		};
		Enemy.OnEnemySpawned += delegate (Enemy enemy) {
			Log("OnEnemySpawned({0})", enemy.name);
		};
		Enemy.OnEnemyKilled += delegate (Enemy enemy) {
			Log("OnEnemyKilled({0})", enemy.name);
		};

		// Collectable
		Collectable.OnCollectableCollected += delegate (Collectable collectable) {
			Log("OnCollectableCollected({0})", collectable.name);
		};
		Collectable.OnCollectableDespawn += delegate (Collectable collectable) {
			Log("OnCollectableDespawn({0})", collectable.name);
		};
		Collectable.OnCollectableSpawned += delegate (Collectable collectable) {
			Log("OnCollectableSpawned({0})", collectable.name);
		};

		// Bit
		Bit.OnBitCollected += delegate (Bit bit) {
			Log("OnBitCollected({0})", bit.name);
		};
		// Coin
		Coin.OnCoinCollected += delegate (Coin coin) {
			Log("OnCoinCollected({0})", coin.name);
		};
		// Fruit
		Fruit.OnFruitCollected += delegate (Fruit fruit) {
			Log("OnFruitCollected({0})", fruit.name);
		};
		// Letter
		Letter.OnLetterCollected += delegate (Letter letter) {
			Log("OnLetterCollected({0})", letter.name);
		};
		// Powerup
		Powerup.OnPowerupCollected += delegate (Powerup powerup) {
			Log("OnPowerupCollected({0})", powerup.name);
		};
	}
}
