using UnityEngine;

/// <summary>
/// Flies straight at the player, ignoring pathfinding.
/// </summary>
public class FlyingEnemy : Enemy {
	/// <summary>
	/// The direction the Enemy is going to try to face/aim as
	/// </summary>
	public override eDirection FacingDirection { get { return movingDirection; } }

	private eDirection movingDirection;

	protected override void Update() {
		// Decrement fright (vulnerable) timer
		vulnerableTimer -= Time.deltaTime;
		respawnTimer -= Time.deltaTime;

		// Don't update if the enemy can't move
		if (!CanMove) {
			return;
		}

		Player player = LevelController.Instance.Player;
		// Don't update if there is no player to chase
		if (player == null) {
			return;
		}

		Vector3 start = transform.position;
		Vector3 pos = Vector3.MoveTowards(start, player.transform.position, movementSpeed * Time.deltaTime);
		transform.position = pos;

		// If the enemy is already at the player, delta is zero, neither test is true, and the
		// direction becomes West.
		Vector3 delta = Vector3.Normalize(pos - start);
		float absX = Mathf.Abs(delta.x);
		float absZ = Mathf.Abs(delta.z);
		// The dominant axis decides the direction: x maps to South or North, and z maps to East or
		// West.
		if (absX > absZ) {
			movingDirection = delta.x < 0f ? eDirection.South : eDirection.North;
		} else {
			movingDirection = delta.z < 0f ? eDirection.East : eDirection.West;
		}
	}
}
