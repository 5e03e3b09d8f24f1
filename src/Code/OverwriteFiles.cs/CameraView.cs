/*
 * On enable, rotates to the Euler angle and then backs off distance units along the new forward,
 * so the object faces lookAt.
 */
using UnityEngine;

public class CameraView : MonoBehaviour
{
	#region Fields
	[SerializeField] Vector3 lookAt = default;
	[SerializeField] float distance = default;
	[SerializeField] Vector3 angle = default;
	#endregion

	#region Event Functions
	void OnEnable()
	{
		transform.rotation = Quaternion.Euler(angle);
		transform.position = lookAt - transform.forward * distance;
	}
	#endregion
}
