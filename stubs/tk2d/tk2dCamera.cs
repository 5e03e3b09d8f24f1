// Stand-in for 2D Toolkit camera (tk2dCamera, tk2dCameraSettings): the target resolution, viewport rect and visible extents.
using UnityEngine;

public class tk2dCameraSettings
{
	public Rect rect = new Rect(0f, 0f, 1f, 1f);
}

public class tk2dCamera : MonoBehaviour
{
	// Target resolution in pixels and world units per pixel (tk2d's default 1/100), settable by whoever builds the camera.
	public Vector2 TargetResolution = new Vector2(1080f, 1920f);
	public float UnitsPerPixel = 0.01f;

	private readonly tk2dCameraSettings _settings = new tk2dCameraSettings();

	public tk2dCameraSettings CameraSettings
	{
		get { return _settings; }
	}

	// The visible area in world units, centred on the camera.
	public Rect ScreenExtents
	{
		get
		{
			float width = TargetResolution.x * UnitsPerPixel;
			float height = TargetResolution.y * UnitsPerPixel;
			return new Rect(-width / 2f, -height / 2f, width, height);
		}
	}
}
