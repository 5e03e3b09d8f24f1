/*
 * Fits the tk2d camera's viewport into the screen's safe area while keeping the target aspect
 * ratio. It pillarboxes or letterboxes by centring a reduced viewport rect.
 */
using UnityEngine;

public class CameraSafeAreaAdjustment : MonoBehaviour
{

    private tk2dCamera _cam;

    private void Start()
    {
        _cam = GetComponent<tk2dCamera>();
    }

    private void Adjust()
    {
        float realRatio = _cam.TargetResolution.x / _cam.TargetResolution.y;
        float safeRatio = Screen.safeArea.width / Screen.safeArea.height;

        // Example: a 1920x1080 target (1.778) in a 2200x1080 safe area (2.037) gives size 0.873
        // and margin 0.064, so the result is a centred vertical strip.
        if (safeRatio > realRatio)
        {
            float size = realRatio / safeRatio;
            float margin = (1 - size) / 2;

            _cam.CameraSettings.rect = new Rect(margin, 0, size, 1);
        }
        else
        {
            float size = safeRatio / realRatio;
            float margin = (1 - size) / 2;

            _cam.CameraSettings.rect = new Rect(0, margin, 1, size);
        }
    }
}
