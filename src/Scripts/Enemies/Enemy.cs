using System;
using UnityEngine;

/// <summary>
/// A level enemy (CoinThief and FlyingEnemy derive from it): moves tile to tile while the round runs,
/// a wanderer roaming, a seeker chasing the player. Touching the player kills it, unless the player
/// rages while the enemy is vulnerable (since the Rage was collected): then the enemy dies, and comes
/// back on its spawn tile after respawnDelay.
/// </summary>
[RequireComponent(typeof(Collider))]
public class Enemy : MonoBehaviour, ILevelPosition
{
	public static event Action<Enemy> OnEnemyKilled;
	public static event Action<Enemy> OnEnemySpawned;
	public static event Action<Enemy> OnEnemyDespawn;

	/// <summary>
	/// True: chases the player; false: wanders.
	/// </summary>
	public bool seeker;

	[SerializeField]
	protected float movementSpeed = 2f;
	[SerializeField]
	private float respawnDelay = 3f;
	[SerializeField]
	private Transform sprite;

	protected bool forceRefreshPath;
	protected float vulnerableTimer;
	protected float respawnTimer;

	private PathingAgent agent;
	private eDirection wanderDirection = eDirection.None;
	private int spawnPosition;
	private int target = Pathfinding.emptyPosition;
	private bool roundRunning;
	private bool killed;

	public int LevelPosition { get; set; }

	public virtual eDirection FacingDirection { get { return agent.Direction; } }
	public virtual bool IsVulnerable { get { return vulnerableTimer > 0f && !killed; } }

	public bool CanMove { get { return roundRunning && !killed && LevelController.Instance.Player != null; } }
	public bool IsRespawning { get { return killed; } }

	public virtual void Kill()
	{
		if (killed)
			return;

		killed = true;
		respawnTimer = respawnDelay;
		vulnerableTimer = 0f;
		agent.ClearPath();
		SetShown(false);

		MusicManager mm = MusicManager.Instance;
		if (mm != null)
			mm.PlayEnemyExplosion();

		if (OnEnemyKilled != null)
			OnEnemyKilled(this);
	}

	private void Respawn()
	{
		killed = false;
		LevelPosition = spawnPosition;
		transform.localPosition = LevelController.Instance.GetLevelPosition(spawnPosition);
		wanderDirection = eDirection.None;
		forceRefreshPath = true;
		SetShown(true);

		if (OnEnemySpawned != null)
			OnEnemySpawned(this);
	}

	private void SetShown(bool shown)
	{
		GetComponent<Collider>().enabled = shown;
		if (sprite != null)
			sprite.gameObject.SetActive(shown);
	}

	protected void SetPath(int[] path)
	{
		// On the way from the path's first tile to its second already: straight on to the second
		LevelController level = LevelController.Instance;
		bool onTheWay = path.Length > 1 && Vector3.Distance(transform.localPosition, level.GetLevelPosition(path[1]))
			<= Vector3.Distance(level.GetLevelPosition(path[0]), level.GetLevelPosition(path[1])) + 0.001f;
		agent.SetPath(path, onTheWay ? 1 : 0);
	}

	/// <summary>
	/// A straight run from here in a random open direction, not back the way it came unless it must.
	/// </summary>
	protected int[] CreateDirectionalWanderPath()
	{
		var directions = Pathfinding.Instance.GetAvailableDirections(LevelPosition);
		if (directions.Count > 1)
			directions.RemoveAll(d => d.IsOpposite(wanderDirection));
		if (directions.Count == 0)
			return Pathfinding.emptyPath;

		wanderDirection = directions[UnityEngine.Random.Range(0, directions.Count)];
		return Pathfinding.Instance.PathInDirection(LevelPosition, wanderDirection);
	}

	protected virtual void UpdatePath()
	{
		int[] path = null;
		Player player = LevelController.Instance.Player;
		if (seeker && player != null)
		{
			target = player.LevelPosition;
			path = Pathfinding.Instance.PathToPosition(LevelPosition, target);
		}
		SetPath(path != null && path.Length > 1 ? path : CreateDirectionalWanderPath());
		forceRefreshPath = false;
	}

	protected virtual void OnMapStateChange(int tilePosition, bool state)
	{
		forceRefreshPath = true;
	}

	private void OnPowerupCollected(Powerup powerup)
	{
		if (powerup.PowerupType == Powerup.ePowerupType.Rage && !killed)
			vulnerableTimer = Powerup.GetPowerupDuration(Powerup.ePowerupType.Rage);
	}

	private void OnRoundBegin()
	{
		roundRunning = true;
	}

	private void OnRoundEnd()
	{
		roundRunning = false;
	}

	protected virtual void Awake()
	{
		agent = new PathingAgent(this, transform);

		// Made at its spot (world position), before the level takes it as a child
		LevelController level = LevelController.Instance;
		spawnPosition = LevelPosition = level.GetPosition(transform.position - level.transform.position);

		GameManager.OnRoundBegin += OnRoundBegin;
		GameManager.OnRoundEnd += OnRoundEnd;
		Powerup.OnPowerupCollected += OnPowerupCollected;
		Pathfinding.Instance.OnPathStateChange += OnMapStateChange;

		if (OnEnemySpawned != null)
			OnEnemySpawned(this);
	}

	protected virtual void Update()
	{
		vulnerableTimer -= Time.deltaTime;
		respawnTimer -= Time.deltaTime;

		if (!CanMove)
			return;

		if (seeker && LevelController.Instance.Player.LevelPosition != target)
			forceRefreshPath = true;
		if (forceRefreshPath || !agent.HasPath())
			UpdatePath();

		agent.ProcessMovement(movementSpeed * Time.deltaTime);
	}

	private void LateUpdate()
	{
		if (killed && respawnTimer <= 0f)
			Respawn();
	}

	protected virtual void OnDestroy()
	{
		GameManager.OnRoundBegin -= OnRoundBegin;
		GameManager.OnRoundEnd -= OnRoundEnd;
		Powerup.OnPowerupCollected -= OnPowerupCollected;
		Pathfinding.Instance.OnPathStateChange -= OnMapStateChange;

		if (OnEnemyDespawn != null)
			OnEnemyDespawn(this);
	}

	protected virtual void OnTriggerEnter(Collider collider)
	{
		Player player = collider.GetComponent<Player>();
		if (player == null || killed || !player.CanMove)
			return;

		if (player.IsCrazy && IsVulnerable)
			Kill();
		else
			player.Kill(false);
	}

	GameObject ILevelPosition.gameObject { get { return this.gameObject; } }
}
