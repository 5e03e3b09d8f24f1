/*
 * Picks the player's sprite animation and tint each frame from the sibling Player and the scene's
 * LevelTimer. LateUpdate derives the facing from FacingDirection, flipping for West and South and
 * using the back view for North and West. It then chooses, in priority order, the crazy, worried,
 * moving or idle animation. IsWorried and ShieldGlow share the renderer through two flags: each
 * starts an endless two-colour tween loop when its state begins, and kills the tweens and resets
 * to white when it ends.
 */
using UnityEngine;

[RequireComponent(typeof(Player))]
public class PlayerAnimations : MonoBehaviour
{
    [SerializeField]
    AtlasAnimator _animator;
    [SerializeField]
    SpriteRenderer _renderer;

    //settings
    public const float WORRY_ANIM_LENGTH = 5f;

    private Player player;
    private LevelTimer timer;

    [SerializeField]
    private Color shieldColor1;
    [SerializeField]
    private Color shieldColor2;

    /// <summary>
    /// These flags make each colour loop start only once; the worry glow is not started while the
    /// shield loop runs, and is not stopped by the worry check while a shield is glowing.
    /// </summary>
    bool DoingGlow = false;
    bool DoingShield = false;


    /// <summary>
    /// Worried while at most WORRY_ANIM_LENGTH seconds remain, the timer is not stable and no
    /// shield is glowing; e.g. with 4 s left, the first call starts the red pulse and every call
    /// returns true.
    /// </summary>
    bool IsWorried()
    {
       if (timer == null)
            return false;
        
        if (timer.GameTimer <= WORRY_ANIM_LENGTH && !timer.IsStable() && !DoingShield)
        {
            if (!DoingGlow)
            {
                DoingGlow = true;
                GlowRed(null);
            }
            return true;
        }
        else
        {
            if (DoingGlow && !DoingShield)
            {
                DoingGlow = false;
                Go.killAllTweensWithTarget(_renderer);
                _renderer.color = Color.white;
            }
        }

        return false;
    }

    /// <summary>
    /// Called only from the moving and idle branches, so while the player is crazy or worried a
    /// shield loop is neither started nor stopped.
    /// </summary>
    void ShieldGlow()
    {
        if (timer == null)
            return;
        if (player.IsShielded)
        {
            if (!DoingShield)
            {
                DoingShield = true;
                GlowShieldColor1(null);
            }
        }
        else
        {
            if (DoingShield)
            {
                DoingShield = false;
                Go.killAllTweensWithTarget(_renderer);
                _renderer.color = Color.white;
            }
        }
    }

    void GlowRed(AbstractGoTween tween)
    {
        // GlowRed and GlowWhite start each other on completion, giving a 0.8 s red pulse that runs
        // until its tweens are killed; the shield pair below loops the same way.
        Go.to(_renderer, 0.4f, new GoTweenConfig().colorProp("color", Color.red).setEaseType(GoEaseType.Linear).onComplete(GlowWhite));
    }

    void GlowWhite(AbstractGoTween tween)
    {
        Go.to(_renderer, 0.4f, new GoTweenConfig().colorProp("color", Color.white).setEaseType(GoEaseType.Linear).onComplete(GlowRed));
    }
    
    void GlowShieldColor1(AbstractGoTween tween)
    {
        Go.to(_renderer, 0.4f, new GoTweenConfig().colorProp("color", shieldColor1).setEaseType(GoEaseType.Linear).onComplete(GlowShieldColor2));
    }

    void GlowShieldColor2(AbstractGoTween tween)
    {
        Go.to(_renderer, 0.4f, new GoTweenConfig().colorProp("color", shieldColor2).setEaseType(GoEaseType.Linear).onComplete(GlowShieldColor1));
    }

    void Awake()
    {
        player = GetComponent<Player>();
        timer = FindObjectOfType<LevelTimer>();

        CharacterManager cm = CharacterManager.Instance;
        // Without a CharacterManager or a UserDetails instance the animator keeps its serialized
        // atlas.
        if (cm == null || UserDetails.Instance == null)
            return;

        _animator.Atlas = cm.CurrentCharacter.Atlas;
    }


    public const float SHIELD_ANIM_LENGTH = 5f;

    void LateUpdate()
    {
        eDirection dir = player.FacingDirection;

        _renderer.flipX = (dir == eDirection.West || dir == eDirection.South);

        bool back = (dir == eDirection.North || dir == eDirection.West);

        string animName = null;
        if (player.IsCrazy)
            animName = back ? "CrazyBack" : "CrazyFront";
        else if (IsWorried())
            animName = back ? "WorryBack" : "WorryFront";

        else if (player.IsMoving)
        {
            animName = back ? "BackMove" : "FrontMove";
            ShieldGlow();
        }

        else
        {
            animName = back ? "IdleBack" : "IdleFront";
            ShieldGlow();
        }

        _animator.Animation = AtlasAnimation.GetAnimation(animName);

    }
}
