/*
 * On enable, sets the camera's orthographic size from its aspect ratio.
 */
using UnityEngine;

public class CameraAspectScaler : MonoBehaviour
{
	#region Fields
	[SerializeField] float minScale = 8f;
	[SerializeField] float maxScale = 9.7f;
	#endregion

	#region Event Functions
	void OnEnable()
	{
		var camera = GetComponent<Camera>();
		if(camera)
		{
			var aspect = camera.aspect;
			// The weight is 0 at 9:16 and 1 at 3:4, so aspect 0.65625 gives 0.5. Mathf.Lerp clamps
			// aspects outside this range.
			var weight = (aspect - (9f / 16f)) / ((3f / 4f) - (9f / 16f));
			camera.orthographicSize = Mathf.Lerp(maxScale, minScale, weight);
		}
	}
	#endregion
}
