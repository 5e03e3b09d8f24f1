using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Enemy that hoards coins instead of chasing the player. It is never vulnerable, and a player
/// touching it kills it, which releases the hoarded coins as collections.
/// </summary>
public class CoinThief : Enemy {
	/// <summary>
	/// Only this many nearest accessible coins are path-tested per update, which bounds pathfinding
	/// calls.
	/// </summary>
	private const int MaxPathCheck = 3;
	private readonly List<Coin> _knownCoins = new List<Coin>();
	private readonly List<Coin> _collectedCoins = new List<Coin>();
	private readonly List<Coin> _accessibleCoins = new List<Coin>();

	[SerializeField]
	private float _maxMovementSpeed = 2f;
	[SerializeField]
	private float _speedIncrements = .125f;

	public override bool IsVulnerable => false;

	protected override void UpdatePath() { // Calculate new path
		int[] newPath = null;
		if (_accessibleCoins.Count != 0) {
			newPath = CreatePathToClosestCoin();
		}
		if (newPath == null || newPath.Length == 0) {
			newPath = CreateDirectionalWanderPath();
		}
		SetPath(newPath);
		forceRefreshPath = false; // reset refresh bool after usage
	}
	protected override void OnMapStateChange(int tilePosition, bool state) {
		// Accessibility depends on the map, so every map change rebuilds the coin lists.
		CalculateCoinCategories();
		base.OnMapStateChange(tilePosition, state);
	}
	protected override void Awake() {
		base.Awake();
		// Recalculate coins when coins spawned / collected
		LevelController.OnCoinsSpawned += OnGlobalCoinsSpawned;
		Coin.OnCoinCollected += OnGlobalCoinCollected;

		CalculateCoinCategories();
	}

	protected override void OnDestroy() {
		base.OnDestroy();

		LevelController.OnCoinsSpawned -= OnGlobalCoinsSpawned;
		Coin.OnCoinCollected -= OnGlobalCoinCollected;
	}
	private void CalculateCoinCategories() {
		_knownCoins.Clear();
		_knownCoins.AddRange(LevelController.Instance.GetActiveCoins());

		_accessibleCoins.Clear();
		FilterCoinsByAccessibility(_knownCoins, _accessibleCoins);
	}

	protected override void OnTriggerEnter(Collider collider) {
		Coin coin = collider.GetComponent<Coin>();
		if (coin != null) {
			CollectCoin(coin);
			return;
		}
		if (!IsRespawning) {
			Player player = collider.GetComponent<Player>();
			if (player != null) {
				// Touching the player kills the thief, but not while it is respawning.
				Kill();
			}
		}
	}

	public override void Kill() {
		base.Kill();

		// Each hoarded coin is reported as collected and then despawned, so listeners count it as
		// collected only on the thief's death.
		for (var i = 0; i < _collectedCoins.Count; i++) {
			var coin = _collectedCoins[i];
			Coin.FireCollectionEvent(coin);
			coin.Despawn();
		}

		_collectedCoins.Clear();
	}

	private void CollectCoin(Coin coin) {
		// Make sure collider events don't fire
		coin.gameObject.SetActive(false);
		// Hold on to collection of coins since theses coins are
		// removed from the level
		_collectedCoins.Add(coin);

		_knownCoins.Remove(coin);
		_accessibleCoins.Remove(coin);

		// Free position so spawnable coins can spawn here
		LevelController.Instance.FreePosition(coin.LevelPosition);

		// Increases speed each collected coin
		// After it reaches _maxMovementSpeed it doesn't go any higher
		movementSpeed = Mathf.Clamp(movementSpeed + _speedIncrements, movementSpeed, _maxMovementSpeed);

		// Taking the last known coin triggers a fresh coin spawn.
		if (_knownCoins.Count == 0) {
			LevelController.Instance.SpawnCoins();
		}
	}
	private int[] CreatePathToClosestCoin() {
		// If empty do nothing
		if (_accessibleCoins.Count == 0) {
			return new int[0];
		}

		SortCoinsByDistance();

		return GetRouteToClosestCoin(_accessibleCoins);
	}
	private void SortCoinsByDistance() {
		// If less than max path check then there is no need to sort
		if (_accessibleCoins.Count <= MaxPathCheck) {
			return;
		}

		Vector3 position = transform.localPosition;
		_accessibleCoins.Sort((a, b) => {
			// Squared distance gives the same ordering without a square root.
			float distA = Vector3.SqrMagnitude(a.transform.localPosition - position);
			float distB = Vector3.SqrMagnitude(b.transform.localPosition - position);
			return distA.CompareTo(distB);
		});
	}
	private int[] GetRouteToClosestCoin(List<Coin> coins) {
		int[] route = null;
		// Picks the shortest non-empty path. Returns null if every path is empty, and UpdatePath
		// then falls back to wandering.
		int count = Mathf.Min(coins.Count, MaxPathCheck);
		for (int i = 0; i < count; i++) {
			Coin coin = coins[i];
			int[] path = Pathfinding.Instance.PathToPositionAgainstPlayer(LevelPosition, coin.LevelPosition);
			if (path.Length > 0 && (route == null || path.Length < route.Length)) {
				route = path;
			}
		}
		return route;
	}
	private void FilterCoinsByAccessibility(List<Coin> allCoins, List<Coin> availableCoins) {
		for (int i = 0; i < allCoins.Count; i++) {
			Coin coin = allCoins[i];
			// Skips inactive coins, including the ones this thief hid on pickup.
			if (!coin.gameObject.activeInHierarchy) {
				continue;
			}
			// if path is empty means coin position is inaccessible
			int[] path = Pathfinding.Instance.PathToPosition(LevelPosition, coin.LevelPosition);
			if (path != Pathfinding.emptyPath) {
				availableCoins.Add(coin);
			}
		}
	}
	private void OnGlobalCoinsSpawned(Coin[] coins) {
		CalculateCoinCategories();
	}
	private void OnGlobalCoinCollected(Coin coin) {
		CalculateCoinCategories();
	}
}
