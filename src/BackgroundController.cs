/*
 * Builds one background per theme in a row and slides that row so the current theme is in view.
 * Regular themes come first, then coming-soon themes. It also tints the world camera and a
 * gradient renderer by where the row sits between two themes. OnEnable creates the row and
 * subscribes to the spawn events, and OnDisable destroys the row and unsubscribes. The spawn
 * events set a new target after a short realtime delay. Update eases toward that target and
 * derives the colour from the resulting world position.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

public class BackgroundController : MonoBehaviour
{
    [Header("Virtual Camera")]
    [SerializeField] Camera _worldCamera               = default;
    [SerializeField] Vector3 _offset                   = default;
    [SerializeField] Vector3 _spacing                  = default;
    [SerializeField] Vector3 _centreNudge              = default;

    [Header("Colour Change Properties")]
    [SerializeField] float backgroundThemeThreshold    = 0.4f;
    [SerializeField] Renderer _backgroundGradient      = default;
    [SerializeField] float backgroundGradientOffset    = default;
    [SerializeField] float backgroundAlphaMin          = 0.4f;
    [SerializeField] float backgroundAlphaMax          = 1.0f;

    [SerializeField] ThemeCollection _comingSoonThemes = default; 

    private LevelController _levelController;
    private Transform[]     _backgrounds;
    private Vector3         _targetPosition;
    private int             _indexOffset = 0;

    private Color                _backgroundColor;
    private MaterialPropertyBlock _propertyBlock;

    #region Event Functions
    /// <summary>
    /// Handles both OnLevelSpawning and OnLevelSpawned. In arcade mode the row stays put unless the
    /// main menu is showing.
    /// </summary>
    void OnLevelSpawned()
    {
        if (UserDetails.ARCADEMODE == true && MenuManager.Instance.MenuState != MenuManager.State.Menu_Main) { return; }

        var currentIndex = _levelController.Themes.IndexOf(_levelController.CurrentTheme);
        // Falls back to the first background when the current theme is missing from the list
        // (IndexOf gives -1) or has no background.
        if (currentIndex < 0 || currentIndex >= _backgrounds.Length)
        {
            currentIndex = 0;
        }

        var themeOffset = _backgrounds[currentIndex].localPosition;
        themeOffset.y = 0;
        var parentPosition = transform.parent.position;
        // The y offset is zeroed, so the row shifts only horizontally and in depth. With an
        // unrotated, unscaled parent, this lands the chosen background at _centreNudge plus its
        // own height.
        var targetPosition = -parentPosition - themeOffset + _centreNudge;

        StartCoroutine(DelayedSetTarget(targetPosition));
    }

    void OnOverworldSpawned()
    {
        StartCoroutine(DelayedSetTarget(Vector3.zero));
    }

    /// <summary>
    /// Waits in realtime, so the delay still ends while Time.timeScale is zero.
    /// </summary>
    IEnumerator DelayedSetTarget(Vector3 targetPosition, float delay = 0.1f)
    {
        yield return new WaitForSecondsRealtime(delay);
        _targetPosition = targetPosition;
    }

    /// <summary>
    /// Destroying the instances here keeps the next OnEnable from stacking a second row.
    /// </summary>
    void OnDisable()
    {
        if (_backgrounds != null)
        {
            for (int i = 0; i < _backgrounds.Length; ++i)
            {
                Destroy(_backgrounds[i].gameObject);
            }

            _backgrounds = null;
        }

        LevelController.OnLevelSpawning -= OnLevelSpawned;
        LevelController.OnLevelSpawned -= OnLevelSpawned;
        Overworld.OnOverworldSpawned -= OnOverworldSpawned;
    }

    void OnEnable()
    {
        _levelController = LevelController.Instance;
        _propertyBlock = new MaterialPropertyBlock();

        var themes = _levelController.Themes;
        _indexOffset = 0;

        // Regular themes take indices 0 to Count-1, and coming-soon themes follow on from Count.
        _backgrounds = new Transform[themes.Count + _comingSoonThemes.Count];
        for (int i = 0; i < _backgrounds.Length; ++i)
        {
            var theme = (i < themes.Count) ? themes[i] : _comingSoonThemes[i - themes.Count];
            var element = Instantiate(theme.BackgroundPrefab, transform, false).transform;
            // For example, zero offset and spacing (20,0,0) put index 2 at (40,0,0).
            element.localPosition = _offset + _spacing * i;
            _backgrounds[i] = element;
        }

        LevelController.OnLevelSpawning += OnLevelSpawned;
        LevelController.OnLevelSpawned += OnLevelSpawned;
        Overworld.OnOverworldSpawned += OnOverworldSpawned;

        // With no MenuManager, or in the overworld, the target is left as it was and nothing
        // snaps.
        if (MenuManager.Instance == null || MenuManager.Instance.MenuState == MenuManager.State.Overworld) { return; }

        var details = UserDetails.playerdetails;
        var lastPlayedLevel = details.LastLevelPlayed < 0 ? details.HighestLevel : details.LastLevelPlayed;
        // A negative LastLevelPlayed falls back to HighestLevel. Each ten levels move one
        // background, so level 27 gives index 2, and the modulo wraps past the last background.
        var index = (lastPlayedLevel / 10) % _backgrounds.Length;

        var themeOffset = _backgrounds[index].localPosition;
        themeOffset.y = 0;
        var parentPosition = transform.parent.position;
        _targetPosition = -parentPosition - themeOffset + _centreNudge;
        // Snaps at once, so enabling shows the theme without a slide.
        transform.localPosition = _targetPosition;
    }
    #endregion

    void Update()
    {
        // A factor of 10*unscaledDeltaTime closes a fixed share of the gap each frame, even when
        // the game is paused.
        transform.localPosition = Vector3.Lerp(transform.localPosition, _targetPosition, Time.unscaledDeltaTime * 10);
        // Snaps once the squared distance drops below 0.001 (about 0.03 units), so the ease
        // actually finishes.
        if (Vector3.SqrMagnitude(_targetPosition - transform.localPosition) < 0.001f)
        {
            transform.localPosition = _targetPosition;
        }

        var mag = transform.parent.localPosition.magnitude;
        var spacingMag = _spacing.magnitude;
        var positionMag = transform.position.magnitude;
        // Gives a fractional theme index from distance to the world origin. For example,
        // positionMag 55, offset 5 and spacing length 20 give 2.5, so index is 2 and adjacentIndex
        // is 3.
        var levelMag = (positionMag - backgroundGradientOffset) / spacingMag;
        var index = Mathf.Max(0, Mathf.FloorToInt(levelMag));
        var adjacentIndex = Mathf.Max(0, Mathf.CeilToInt(levelMag));

        // Treshhold
        var lerpThreshhold = 1.0f - backgroundThemeThreshold;
        var mod = levelMag % 1.0f;
        var t = 0.0f;
        // With a threshold of 0.4, t stays 0 until mod passes 0.6, then ramps to 1. For example,
        // mod 0.8 gives t = 0.5.
        if (mod > lerpThreshhold) { t = (mod - lerpThreshhold) / backgroundThemeThreshold; }

        // Alpha
        var alpha = backgroundAlphaMax;
        // Alpha dips from max to min as mod goes from 0 to the threshold point, then climbs back.
        // With the defaults, mod 0.3 gives 0.7 and mod 0.8 also gives 0.7.
        if(mod < lerpThreshhold) { alpha = Mathf.LerpUnclamped(backgroundAlphaMax, backgroundAlphaMin, mod / lerpThreshhold); }
        else                     { alpha = Mathf.LerpUnclamped(backgroundAlphaMin, backgroundAlphaMax, (mod - lerpThreshhold) / backgroundThemeThreshold); }

        // Background
        var themes = _levelController.Themes;
        // Indices past the regular themes are taken from the coming-soon list.
        var currentTheme = (index < themes.Count) ? themes[index] : _comingSoonThemes[index - themes.Count];
        var adjacentTheme = (adjacentIndex < themes.Count) ? themes[adjacentIndex] : _comingSoonThemes[adjacentIndex - themes.Count];

        var targetColour = Color.LerpUnclamped(currentTheme.BackgroundColor, adjacentTheme.BackgroundColor, t);
        targetColour.a = alpha;
        // Smoothing by 5*unscaledDeltaTime keeps the colour from jumping when the index changes.
        _backgroundColor = Color.Lerp(_backgroundColor, targetColour, Time.unscaledDeltaTime * 5);
        _worldCamera.backgroundColor = _backgroundColor;
        
        // Gradient
        _propertyBlock.SetColor("_Color", _backgroundColor);
        // The property block sets _Color for this renderer only, leaving its shared material
        // unchanged.
        _backgroundGradient.SetPropertyBlock(_propertyBlock);
    }
}
