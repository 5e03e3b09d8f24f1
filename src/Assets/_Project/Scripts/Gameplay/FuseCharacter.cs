/*
 * Plays the current character's animation and mirrors the spawned player. Each LateUpdate picks
 * CrazyFront, then WorryFront, then FrontMove, then IdleFront, in that priority. IsWorried also
 * starts or stops a red and white colour loop on the renderer. Player spawn and despawn events set
 * or clear the player, and despawning also clears the glow and shows HappyFront.
 */
using UnityEngine;

public class FuseCharacter : MonoBehaviour
{
    [SerializeField] private AtlasAnimator _animator;
    [SerializeField] private SpriteRenderer _renderer;
    [SerializeField] private LevelTimer timer;
    Player player;

    private bool DoingGlow = false;

    /// <summary>
    /// Has a side effect: DoingGlow makes sure the colour loop starts only once when the timer is
    /// at or below WORRY_ANIM_LENGTH and not stable, and it is stopped, with the colour reset to
    /// white, once that no longer holds. Because of the else-if in LateUpdate, this runs only while
    /// the player is not crazy.
    /// </summary>
    private bool IsWorried()
    {
        if(timer == null)
        {
            return false;
        }

        if(timer.GameTimer <= PlayerAnimations.WORRY_ANIM_LENGTH && !timer.IsStable())
        {
            
            if(!DoingGlow)
            {
                DoingGlow = true;
                GlowRed(null);
            }

            return true;
        }

        if(DoingGlow)
        {
            DoingGlow = false;
            Go.killAllTweensWithTarget(_renderer);
            _renderer.color = Color.white;
        }

        return false;
    }

    /// <summary>
    /// GlowRed and GlowWhite start each other on completion, 0.4 s each, so one cycle takes 0.8 s.
    /// It repeats until the tweens on _renderer are killed.
    /// </summary>
    private void GlowRed(AbstractGoTween tween)
    {
        Go.to(_renderer,0.4f,new GoTweenConfig()
                                              .colorProp("color",Color.red, false)
                                              .setEaseType(GoEaseType.QuadInOut)
                                              .onComplete(GlowWhite)
                );
    }
    private void GlowWhite(AbstractGoTween tween)
    {
        Go.to(_renderer,0.4f,new GoTweenConfig()
                                              .colorProp("color",Color.white, false)
                                              .setEaseType(GoEaseType.QuadInOut)
                                              .onComplete(GlowRed));
    }
    private void OnPlayerDespawn( Player player )
    {
        this.player = null;
        DoingGlow = false;
        Go.killAllTweensWithTarget(_renderer);
        _renderer.color = Color.white;
        _animator.Animation = AtlasAnimation.GetAnimation("HappyFront");
    }
    
    
    private void OnPlayerSpawned( Player player ) => this.player = player;


    private void Awake()
    {
        Player.OnPlayerDespawn += OnPlayerDespawn;
        Player.OnPlayerSpawned += OnPlayerSpawned;
        
    }
    
    private void OnDestroy()
    {
        Player.OnPlayerDespawn -= OnPlayerDespawn;
        Player.OnPlayerSpawned -= OnPlayerSpawned;
    }

    /// <summary>
    /// With no CharacterManager instance, the atlas and animation that are already set stay as they
    /// are.
    /// </summary>
    private void OnEnable()
    {
        CharacterManager characterManager = CharacterManager.Instance;
        
        if ( characterManager == null )
            return;

        _animator.Atlas = characterManager.CurrentCharacter.Atlas;
        _animator.Animation = AtlasAnimation.GetAnimation( "HappyFront" );
        _renderer.flipX = true;
    }

    private void LateUpdate()
    {
        // With no player, the last animation set stays, for example HappyFront after a despawn.
        if ( player == null )
            return;

        string animationName = null;


        if(player.IsCrazy)
        {
            animationName = "CrazyFront";
        }else if(IsWorried())
        {
            animationName = "WorryFront";
        }else if ( player.IsMoving )
        {
            animationName = "FrontMove";
        }
        else
        {
            animationName = "IdleFront";
        }

        _animator.Animation = AtlasAnimation.GetAnimation( animationName );
    }
}
