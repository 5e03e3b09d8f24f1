/*
 * Each frame, eases the camera's orthographic size toward its starting size, adding _arcadeOffset
 * while arcade mode is on.
 */
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class CameraArcadeScaler : MonoBehaviour
{
	[SerializeField] float _arcadeOffset = default;
	float _initialScale = default;
	Camera _camera = default;

	void Start()
	{
		_camera = GetComponent<Camera>();
		_initialScale = _camera.orthographicSize;
	}

	void Update()
	{
		var targetScale = _initialScale;
		if(UserDetails.ARCADEMODE == true)
		{
			targetScale += _arcadeOffset;
		}
		// At 60 fps the factor is about 0.17, so each frame closes roughly a sixth of the gap.
		_camera.orthographicSize = Mathf.LerpUnclamped(_camera.orthographicSize, targetScale, Time.deltaTime * 10);
	}
}
