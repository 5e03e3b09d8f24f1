/*
 * Plays a purchase burst for one powerup type: particles and an explosion sound fire at once while
 * that type's sprite pops in, holds, and shrinks away.
 */
using UnityEngine;

public class PowerupUpgradePurchasedEffect : MonoBehaviour
{
    [SerializeField]
    private ParticleSystem _particles;
    [SerializeField]
    private tk2dBaseSprite _sprite;

    public void Play(Powerup.ePowerupType powerupType)
    {
        Powerup.SetPowerupSprite(_sprite, powerupType);

        _particles.Play();
        MusicManager.Instance.PlayEnemyExplosion();

        _sprite.gameObject.SetActive(true);
        // The sprite grows from zero to full size with a bounce over one second, waits one second,
        // shrinks back over half a second, then is hidden.
        _sprite.transform.localScale = new Vector3(0.0f, 0.0f, 1.0f);

        // Killing earlier tweens lets a second purchase restart the pop instead of two tweens
        // driving the scale at once.
        Go.killAllTweensWithTarget(_sprite.transform);
        Go.to(_sprite.transform, 1.0f, new GoTweenConfig().scale(Vector3.one).setEaseType(GoEaseType.BounceOut).onComplete(
            (tweenIn) => {
                Go.to(_sprite.transform, 0.5f, new GoTweenConfig().setDelay(1.0f).scale(0.0f).setEaseType(GoEaseType.BackIn).onComplete(
                    (tweenOut) => {
                        _sprite.gameObject.SetActive(false);
                    }));
            }));
    }
}
