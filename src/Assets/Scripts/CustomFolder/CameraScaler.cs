using UnityEngine;

[ExecuteInEditMode]
public class CameraScaler : MonoBehaviour
{
    [SerializeField]
    private float min, max, distance;

    private void Update()
    {
        /* Not sure how to check the actual aspect ratio,
         * so just going to hard code the check as 3:4, portrait mode.
         */
        const float targetAspect = 3f / 4f;

        float aspect = (float)Screen.width / Screen.height;
        // Scale moves toward max as the screen gets narrower than 3:4. For example, aspect 0.5
        // with distance 0.5 gives (0.75 - 0.5) / 0.5 = 0.5, halfway. distance must be nonzero.
        float delta = Mathf.Clamp(targetAspect - aspect, 0f, distance) / distance;

        delta = Mathf.Lerp(min, max, delta);
        transform.localScale = new Vector3(delta, delta, 1f);
    }
}
