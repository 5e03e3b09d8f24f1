/*
 * Represents one character slot in the selection carousel. UpdateSprite picks the art (a fixed
 * front frame, the random-pick sprite, or the character's atlas) and the tint: white when unlocked
 * or random, dark grey when locked, black when coming soon. LateUpdate eases the slot toward its
 * selected or resting layout.
 */
using UnityEngine;

public class CharacterSelectionCharacter : MonoBehaviour
{
    public static readonly Vector3 selectedScale = new Vector3(8f, 8f, 1f),
                                   defaultScale = new Vector3(4f, 4f, 1f);

    [SerializeField]
    private SpriteRenderer _renderer;
    [SerializeField]
    private AtlasAnimator _animator;
    [SerializeField]
    private Sprite _randomCharacterSprite;

    /// <summary>
    /// Captured in OnEnable, so the resting spot is wherever the slot sits when it is enabled.
    /// </summary>
    private Vector3 _initialPosition;

    public bool IsSelected;
    public bool IsComingSoon { get; set; }
    public bool IsRandom { get; set; }
    public CharacterManager.Character Character { get; set; }

    public void UpdateSprite()
    {
        if (IsComingSoon)
        {
            _animator.Sprite = "front1";
        }
        else if (IsRandom)
        {
            _renderer.sprite = _randomCharacterSprite;
        }
        else
        {
            if (Character != null)
            {
                _animator.Atlas = Character.Atlas;
            }
            _animator.Sprite = "front4";
        }

        if (Character == null)
        {
            _renderer.color = IsRandom ? Color.white : new Color(0.15f, 0.15f, 0.15f, 1f);
        }
        else {
            _renderer.color = Character.Unlocked ? Color.white : new Color(0.15f, 0.15f, 0.15f, 1f);
        }

        if (IsComingSoon)
            _renderer.color = Color.black;
    }

    void OnEnable()
    {
        _initialPosition = transform.localPosition;
        transform.localScale = defaultScale;
    }
    void LateUpdate()
    {
        // Ten times the unscaled delta keeps the easing running when Time.timeScale is 0. At 60
        // fps each frame covers about a sixth of the remaining distance.
        float deltaTime = Time.unscaledDeltaTime * 10f;

        if (IsSelected)
        {
            // Negating the parent's local position cancels the parent's offset at once, with no
            // easing. Sorting order 1 draws the selected slot above the others.
            transform.localPosition = -transform.parent.localPosition;
            transform.localScale = Vector3.Lerp(transform.localScale, selectedScale, deltaTime);
            _renderer.sortingOrder = 1;
        }
        else
        {
            transform.localPosition = Vector3.Lerp(transform.localPosition, _initialPosition, deltaTime);
            transform.localScale = Vector3.Lerp(transform.localScale, defaultScale, deltaTime);
            _renderer.sortingOrder = 0;
        }
    }
}
