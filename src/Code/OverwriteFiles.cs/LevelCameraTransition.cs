/*
 * Zooms the background camera when the menu state changes. Entering active gameplay zooms in from
 * _maxOrtho to _minOrtho over half a second, and entering the overworld zooms out over a quarter
 * second. Each request stops running coroutines first, so only one transition runs at a time.
 */
using System.Collections;
using UnityEngine;

public class LevelCameraTransition : MonoBehaviour {
    [SerializeField] Camera _backgroundCamera = default;
    [SerializeField] float _maxOrtho          = 9.7f;
    [SerializeField] float _minOrtho          = 5.0f;

    void Start()
    {
        _backgroundCamera.orthographicSize = _maxOrtho;

        MenuManager.OnMenuStateChanged += (MenuManager.State state) =>
        {
            switch(state)
            {
                case MenuManager.State.InGame_Active:   TryTransitionIn();  break;
                case MenuManager.State.Overworld:       TryTransitionOut(); break;
            }
        };
    }

    /// <summary>
    /// Any transition already running is cut off, and the new one interpolates from its fixed start
    /// value rather than the current size.
    /// </summary>
    void TryTransitionIn() { StopAllCoroutines(); StartCoroutine(TransitionCamera(_maxOrtho, _minOrtho, 0.5f)); }
    void TryTransitionOut() { StopAllCoroutines(); StartCoroutine(TransitionCamera(_minOrtho, _maxOrtho, 0.25f)); }

    IEnumerator TransitionCamera(float start, float end, float transition)
    {
        // Early out if not needed
        if (Mathf.Abs(end - _backgroundCamera.orthographicSize) < Mathf.Epsilon) { yield break; }

        // Wait a frame to stop the transition from pushing showing Overworld being deactivated 
        yield return null;

        var time = 0.0f;
        // Uses scaled deltaTime, so the zoom stalls while Time.timeScale is zero.
        while (time < transition)
        {
            time += Time.deltaTime;

            // The clamp keeps the last step from overshooting when time passes transition.
            var t = Mathf.Clamp01(time / transition);
            _backgroundCamera.orthographicSize = Mathf.Lerp(start, end, t);

            yield return null;
        }
        // Sets the exact end value after the loop, in case the last frame's step fell short of it.
        _backgroundCamera.orthographicSize = end;
    }
}
