/*
 * Ping-pongs a sprite's alpha between _minAlpha and _maxAlpha, each half-cycle taking _pulseTime
 * seconds; _fadeIn picks the starting direction and flips at every end.
 */
using UnityEngine;

public class FadePulse : MonoBehaviour
{
  [SerializeField] private tk2dSprite _sprite;

  [SerializeField] private float _pulseTime;
  [SerializeField, Range(0, 1)]private float _minAlpha;
  [SerializeField, Range(0, 1)]private float _maxAlpha;
  [SerializeField] private bool _fadeIn;

  private float _time;

  void Awake()
  {
    _time = 0;

    // With no sprite assigned or found on the object, the component disables itself so Update
    // never runs.
    if (_sprite == null)
    {
      _sprite = GetComponent<tk2dSprite>();
      if (_sprite == null)
      {
        Debug.LogError("FadePulse wasn't given a tk2dSprite to use - and could not find one.");
        enabled = false;
      }
    }
  }

  void Update()
  {
    _time += Time.deltaTime;
    // For example, with _pulseTime of 2 and _time of 1, lerp is 0.5 and the alpha is halfway
    // between the two limits.
    float lerp = Mathf.Clamp01(_time / _pulseTime);

    float targetAlpha = Mathf.Lerp(_fadeIn ? _minAlpha : _maxAlpha, _fadeIn ? _maxAlpha : _minAlpha, lerp);

    Color newColor = _sprite.color;
    newColor.a = targetAlpha;
    _sprite.color = newColor;

    if (lerp >= 1)
    {
      _fadeIn = !_fadeIn;
      // The reset discards any time past the end, so each half-cycle starts from exactly one
      // limit.
      _time = 0;
    }
  }
}
