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
        float realRatio = _cam.TargetResolution.x / (float)_cam.TargetResolution.y;
        float safeRatio = Screen.safeArea.width / (float)Screen.safeArea.height;

        if (safeRatio > realRatio)
        {
            float x = realRatio / (float)safeRatio;
            float pos = (1 - x) / 2;

            _cam.CameraSettings.rect = new Rect(pos, 0, x, 1);
        }
        else
        {
            float x = safeRatio / (float)realRatio;
            float pos = (1 - x) / 2;

            _cam.CameraSettings.rect = new Rect(0, pos, 1, x);
        }
    }
}
