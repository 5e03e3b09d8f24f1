/*
 * Bobs the object vertically on a sine wave, applying only each frame's change so other movement
 * is kept.
 */
using UnityEngine;

public class CollectableBob : MonoBehaviour
{
    [SerializeField]
    private float speed;
    [SerializeField]
    private float amount;

    private float previous;

    private void Update()
    {
        float current = Mathf.Sin(Time.time * speed) * amount;
        transform.Translate(0.0f, current - previous, 0.0f, Space.World);

        previous = current;
    }
}
