/*
 * Spins the object about the world Y axis, speed degrees per second.
 */
using UnityEngine;

public class CollectableRotate : MonoBehaviour
{
    [SerializeField]
    private float speed;

    private void Update()
    {
        transform.Rotate(0.0f, Time.deltaTime * speed, 0.0f, Space.World);
    }
}
