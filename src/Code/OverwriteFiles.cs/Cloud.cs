/*
 * Scrolls the object left in local space at movementSpeed units per second. Once x passes below
 * limits.x, it jumps to limits.y.
 */
using UnityEngine;

public class Cloud : MonoBehaviour
{
	[SerializeField] float movementSpeed = default;
	[SerializeField] Vector2 limits = default;

	void Update()
	{
		var localPosition = transform.localPosition;
		localPosition.x -= movementSpeed * Time.deltaTime;
		if(localPosition.x < limits.x)
		{
			localPosition.x = limits.y;
		}
		transform.localPosition = localPosition;
	}
}
