using System;
using UnityEngine;

/// <summary>
/// A level enemy: a wanderer, or a seeker that chases the player (CoinThief and FlyingEnemy derive from it).
/// Skeleton: the members the game uses; the movement comes later.
/// </summary>
public class Enemy : MonoBehaviour, ILevelPosition
{
#pragma warning disable 0067 // raised once enemies are written
	public static event Action<Enemy> OnEnemyKilled;
	public static event Action<Enemy> OnEnemySpawned;
	public static event Action<Enemy> OnEnemyDespawn;
#pragma warning restore 0067

	/// <summary>
	/// True: chases the player; false: wanders.
	/// </summary>
	public bool seeker;

	[SerializeField]
	protected float movementSpeed = 1f;

	protected bool forceRefreshPath;
	protected float vulnerableTimer;
	protected float respawnTimer;

	public int LevelPosition { get; set; }

	public virtual eDirection FacingDirection { get { return eDirection.None; } }
	public virtual bool IsVulnerable { get { return false; } }

	public bool CanMove { get { return false; } }
	public bool IsRespawning { get { return false; } }

	public virtual void Kill()
	{
	}

	protected void SetPath(int[] path)
	{
	}

	protected int[] CreateDirectionalWanderPath()
	{
		return Pathfinding.emptyPath;
	}

	protected virtual void UpdatePath()
	{
	}

	protected virtual void OnMapStateChange(int tilePosition, bool state)
	{
	}

	protected virtual void Awake()
	{
	}

	protected virtual void Update()
	{
	}

	protected virtual void OnDestroy()
	{
	}

	protected virtual void OnTriggerEnter(Collider collider)
	{
	}

	GameObject ILevelPosition.gameObject { get { return this.gameObject; } }
}
