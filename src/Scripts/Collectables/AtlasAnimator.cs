/*
 * Plays a looping frame animation by swapping sprites, looked up by name in a SpriteAtlas, onto a
 * SpriteRenderer. Setting Atlas copies the atlas sprites into a reusable array, trims their names,
 * and re-resolves the current sprite name against the new atlas. Setting Animation restarts the
 * clock and shows the first frame name, and LateUpdate advances the clock to choose the frame each
 * tick. Start applies the serialized defaults only where nothing was set beforehand, and
 * OnValidate reapplies them during play.
 */
using System.Diagnostics.CodeAnalysis;
using UnityEngine;
using UnityEngine.U2D;

public class AtlasAnimator : MonoBehaviour
{
    [SerializeField] private SpriteRenderer _spriteRenderer;
    [SerializeField] private SpriteAtlas _defaultAtlas;
    [SerializeField] private AtlasAnimation _defaultAnimation;

    private SpriteAtlas _atlas;
    private int _spriteCount;
    private Sprite[] _sprites;
    private string _sprite;

    private AtlasAnimation _animation;
    private float _time;

    public SpriteAtlas Atlas
    {
        get { return _atlas; }
        set
        {
            if (_atlas == value || value == null)
                return;

            _atlas = value;
            // The array only grows and is reused when large enough, so loops are bounded by
            // _spriteCount, the count GetSprites returns, not by the array length.
            if (_sprites == null || _sprites.Length < _atlas.spriteCount)
                _sprites = new Sprite[_atlas.spriteCount];

            _spriteCount = _atlas.GetSprites(_sprites);
            // Each copied name loses its last seven characters, e.g. "coin_0(Clone)" becomes
            // "coin_0", so frame names match.
            for (int i = 0; i < _spriteCount; ++i)
                _sprites[i].name = _sprites[i].name.Remove(_sprites[i].name.Length - 7); // remove (clone) based on length

            RefreshSprite();
        }
    }

    public string Sprite
    {
        get { return _sprite; }
        set
        {
            if (_sprite == value)
                return;

            _sprite = value;
            Sprite sprite = null;
            // This is a linear search by name; with no match the renderer's sprite is set to null.
            for (int i = 0; i < _spriteCount; ++i)
                if (_sprites[i].name == _sprite)
                {
                    sprite = _sprites[i];
                    break;
                }

            if (_spriteRenderer != null)
                _spriteRenderer.sprite = sprite;
            else
                Debug.LogError("Atlas Animators SpriteRenderers sprite is unassigned.");

        }
    }

    public AtlasAnimation Animation
    {
        get { return _animation; }
        set
        {
            if (_animation == value)
                return;

            _animation = value;
            _time = 0.0f;
            // The first frame is shown at once, before any LateUpdate tick.
            Sprite = _animation == null ? null : _animation.Frames[0];
        }
    }

    public void RefreshSprite()
    {
        string sprite = _sprite;
        // Clearing _sprite defeats the equality check in the setter, forcing a fresh lookup
        // against the current atlas.
        _sprite = null;
        Sprite = sprite;
    }

    private void Start()
    {
        if (_atlas == null)
            Atlas = _defaultAtlas;

        if (_animation == null)
            Animation = _defaultAnimation;

        RefreshSprite();
    }

    private void LateUpdate()
    {
        if (_animation == null)
            return;

        _time += Time.deltaTime;

        var frames = _animation.Frames;
        // The frame index wraps: with _time 1.3, FrameRate 10 and 4 frames, floor(13) % 4 gives
        // frame 1.
        var index = Mathf.FloorToInt(_time * _animation.FrameRate) % frames.Length;

        Sprite = frames[index];
    }

    private void OnValidate()
    {
        // Inspector edits only reapply the defaults while playing on an active, enabled object.
        if (!Application.isPlaying || !isActiveAndEnabled)
            return;

        Atlas = _defaultAtlas;
        Animation = _defaultAnimation;
    }
}
