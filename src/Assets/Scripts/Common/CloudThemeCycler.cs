/*
 * Flashes every cloud sprite through random colours for half a second each time a Bit is
 * collected, then resets them to white.
 */
using UnityEngine;

public class CloudThemeCycler : MonoBehaviour
{
    [SerializeField]
    private Color[] _colors;

    private tk2dSprite[] _cloudSprites;
    private float _time;

    private const float flashChangeInterval = 0.08f;
    private float _flashChangeTime = 0.1f;

    private void Awake()
    {
        Bit.OnBitCollected += OnBitCollected;

        _cloudSprites = GetComponentsInChildren<tk2dSprite>();
    }

    private void OnDestroy()
    {
        Bit.OnBitCollected -= OnBitCollected;
    }

    private void OnBitCollected(Bit bit)
    {
        _time = 0.5f;
        // Setting this to zero makes the very next Update recolour the clouds at once, instead of
        // waiting one interval.
        _flashChangeTime = 0;
    }

    private void Update()
    {
        if (_time <= 0) return;
        _time -= Time.deltaTime;
        _flashChangeTime -= Time.deltaTime;

        if (_flashChangeTime < 0)
        {
            foreach (var cloudSprite in _cloudSprites) cloudSprite.color = _colors.Random();
            _flashChangeTime = flashChangeInterval;
        }

        // This runs after any recolour in the same frame, so the last frame of the flash always
        // ends on white.
        if (_time <= 0)
        {
            foreach (var cloudSprite in _cloudSprites) cloudSprite.color = Color.white;

        }
    }
}
