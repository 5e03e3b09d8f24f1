/*
 * Plays an endless tutorial that shows four power-ups in turn (shield, rage, timer and score),
 * each staged with Go tweens, tk2d sprite animations and objects switched on and off. ShowTutorial
 * is a coroutine that starts every segment with ResetTutorial. ResetTutorial kills the tweens left
 * running on the character, its sprite, the enemy and the two hands, then restores positions,
 * colours and visibility. This keeps one segment's leftovers out of the next. All fields are scene
 * references set in the inspector, and both methods assume none of them is null.
 */
using UnityEngine;
using System.Collections;

public class TutorialPowerups : ITutorial
{
    [SerializeField]
    private Transform character;

    [SerializeField]
    private tk2dSpriteAnimator characterAnimator;

    [SerializeField]
    private tk2dSprite characterPowerup;

    [SerializeField]
    private Transform enemy;

    [SerializeField]
    private tk2dSpriteAnimator enemyAnimator;

    [SerializeField]
    private Transform powerup;

    [Header("Shield")]
    [SerializeField]
    private GameObject shield;

    [SerializeField]
    private Transform shieldHand;

    [Header("Timer")]
    [SerializeField]
    private TutorialTimerWidget timerWidget;

    [SerializeField]
    private Transform timerHand;

    [Header("Score")]
    [SerializeField]
    private GameObject coin1;

    [SerializeField]
    private GameObject coin2;

    [SerializeField]
    private PopUpText popupTextPerfab;

    /// <summary>
    /// Loops until its runner stops it. One pass takes 13.5 s: shield 3.5 s, rage 1 + 0.5 + 1.5 = 3
    /// s, timer 1 + 2.5 = 3.5 s, and score 0.5 + 1 + 0.4 + 1.6 = 3.5 s.
    /// </summary>
    protected override IEnumerator ShowTutorial()
    {
        while (true)
        {
            ResetTutorial();
            // ResetTutorial puts the character at local z = 3, so each segment opens with the same
            // 3-second move to z = -3.
            Go.to(character, 3f, new GoTweenConfig().localPosition(new Vector3(0f, 0f, -3f)).setEaseType(GoEaseType.QuadInOut));
            // Iterations of -1 with ping-pong pulse the sprite's alpha toward 0.5 every 0.4 s with
            // no end. Only the kill on the sprite in ResetTutorial stops it.
            Go.to(characterAnimator.Sprite, 0.4f, new GoTweenConfig().colorProp("color", new Color(1f, 1f, 1f, 0.5f)).setEaseType(GoEaseType.QuadInOut).setIterations(-1, GoLoopType.PingPong));
            characterPowerup.gameObject.SetActive(true);
            Powerup.SetPowerupSprite(characterPowerup, Powerup.ePowerupType.Shield);
            enemy.gameObject.SetActive(true);
            enemyAnimator.Play("FrontMove");
            shield.SetActive(true);
            // The hand starts at x = -2.25 and bobs to -1.25 and back, which points at the shield.
            shieldHand.localPosition = new Vector3(-2.25f, 0f, 0f);
            Go.to(shieldHand, 0.5f, new GoTweenConfig().localPosition(new Vector3(-1.25f, 0f, 0f)).setEaseType(GoEaseType.QuadInOut).setIterations(-1, GoLoopType.PingPong));
            yield return new WaitForSeconds(3.5f);
            
            ResetTutorial();
            Go.to(character, 3f, new GoTweenConfig().localPosition(new Vector3(0f, 0f, -3f)).setEaseType(GoEaseType.QuadInOut));
            powerup.gameObject.SetActive(true);
            Powerup.SetPowerupSprite(powerup.GetComponentInChildren<tk2dSprite>(), Powerup.ePowerupType.Rage);
            enemy.gameObject.SetActive(true);
            // The enemy is brought forward to z = -1, and its colour is set to white in place of
            // the amber tint ResetTutorial gives it.
            enemy.localPosition = new Vector3(0f, 0f, -1f);
            enemyAnimator.Sprite.color = Color.white;
            enemyAnimator.Play("FrontVulnerable");
            yield return new WaitForSeconds(1f);
            // After one second the character turns rage-coloured: it pulses red, plays the crazy
            // animation and takes over the power-up icon, while the pickup on the ground is
            // hidden.
            Go.to(characterAnimator.Sprite, 0.4f, new GoTweenConfig().colorProp("color", Color.red).setEaseType(GoEaseType.QuadInOut).setIterations(-1, GoLoopType.PingPong));
            characterAnimator.Play("CrazyFront");
            characterPowerup.gameObject.SetActive(true);
            Powerup.SetPowerupSprite(characterPowerup, Powerup.ePowerupType.Rage);
            powerup.gameObject.SetActive(false);
            yield return new WaitForSeconds(0.5f);
            // The tweens are chained: the enemy grows to 1.5 in 0.4 s, shrinks to 0 in 0.2 s, then
            // is hidden. The whole chain takes 0.6 s and fits inside the 1.5 s wait. If it is cut
            // short, ResetTutorial restores the scale and visibility.
            Go.to(enemy, 0.4f, new GoTweenConfig().scale(1.5f).setEaseType(GoEaseType.BackIn).onComplete(_ =>
            {
                Go.to(enemy, 0.2f, new GoTweenConfig().scale(0f).setEaseType(GoEaseType.BackIn).onComplete(__ =>
                {
                    enemy.gameObject.SetActive(false);
                }));
            }));
            yield return new WaitForSeconds(1.5f);

            ResetTutorial();
            Go.to(character, 3f, new GoTweenConfig().localPosition(new Vector3(0f, 0f, -3f)).setEaseType(GoEaseType.QuadInOut));
            powerup.gameObject.SetActive(true);
            Powerup.SetPowerupSprite(powerup.GetComponentInChildren<tk2dSprite>(), Powerup.ePowerupType.Timer);
            timerWidget.gameObject.SetActive(true);
            // The countdown starts at 3 s and runs. Picking up the power-up one second later
            // pauses it, so about 2 s stays on display for the rest of the segment.
            timerWidget.TotalTime = timerWidget.CurrentTime = 3f;
            timerWidget.Paused = false;
            // The hand bobs between y = -1.5 and y = -2 until ResetTutorial kills its tween.
            timerHand.localPosition = new Vector3(0f, -1.5f, -1f);
            Go.to(timerHand, 0.5f, new GoTweenConfig().localPosition(new Vector3(0f, -2f, -1f)).setEaseType(GoEaseType.QuadInOut).setIterations(-1, GoLoopType.PingPong));
            yield return new WaitForSeconds(1f);
            characterPowerup.gameObject.SetActive(true);
            Powerup.SetPowerupSprite(characterPowerup, Powerup.ePowerupType.Timer);
            powerup.gameObject.SetActive(false);
            timerWidget.Paused = true;
            yield return new WaitForSeconds(2.5f);
            
            ResetTutorial();
            Go.to(character, 3f, new GoTweenConfig().localPosition(new Vector3(0f, 0f, -3f)).setEaseType(GoEaseType.QuadInOut));
            powerup.gameObject.SetActive(true);
            // This overrides the local z = 1 that ResetTutorial gives the pickup in the other
            // segments.
            powerup.transform.localPosition = Vector3.zero;
            Powerup.SetPowerupSprite(powerup.GetComponentInChildren<tk2dSprite>(), Powerup.ePowerupType.Score);
            coin1.SetActive(true);
            coin2.SetActive(true);
            yield return new WaitForSeconds(0.5f);
            coin1.SetActive(false);
            // The popup is created with no parent and keeps its world position. It is moved to the
            // named layer and placed one unit above the coin.
            PopUpText popUpText = Instantiate(popupTextPerfab, null, true);
            popUpText.gameObject.layer = LayerMask.NameToLayer("Tutorial5");
            popUpText.transform.position = coin1.transform.position + new Vector3(0f, 1f, 0f);
            popUpText.transform.localScale = new Vector3(1.2f, 1.2f, 1.2f);
            popUpText.SetText("+1");
            yield return new WaitForSeconds(1f);
            characterPowerup.gameObject.SetActive(true);
            Powerup.SetPowerupSprite(characterPowerup, Powerup.ePowerupType.Score);
            powerup.gameObject.SetActive(false);
            yield return new WaitForSeconds(0.4f);
            coin2.SetActive(false);
            // After the score power-up is held, the second coin shows "+2" at scale 1.8, against
            // "+1" at 1.2 before it.
            PopUpText popUpText2 = Instantiate(popupTextPerfab, null, true);
            popUpText2.gameObject.layer = LayerMask.NameToLayer("Tutorial5");
            popUpText2.transform.position = coin2.transform.position + new Vector3(0f, 1f, 0f);
            popUpText2.transform.localScale = new Vector3(1.8f, 1.8f, 1.8f);
            popUpText2.SetText("+2");
            yield return new WaitForSeconds(1.6f);
        }       
    }

    /// <summary>
    /// Tweens are killed before each position or colour is set. Otherwise a running tween would
    /// overwrite the reset values on its next update.
    /// </summary>
    protected override void ResetTutorial()
    {
        Go.killAllTweensWithTarget(character.transform);
        Go.killAllTweensWithTarget(characterAnimator.Sprite);
        character.localPosition = new Vector3(0f, 0f, 3f);
        characterAnimator.Play("FrontMove");
        characterAnimator.Sprite.color = Color.white;
        characterPowerup.gameObject.SetActive(false);

        Go.killAllTweensWithTarget(enemy);
        enemy.gameObject.SetActive(false);
        enemy.localScale = Vector3.one;
        enemy.localPosition = Vector3.zero;
        // This is the enemy's default tint. The rage segment replaces it with white while the
        // enemy is vulnerable.
        enemyAnimator.Sprite.color = new Color32(255, 210, 6, 255);
        enemyAnimator.Play("FrontMove");

        powerup.gameObject.SetActive(false);
        powerup.transform.localPosition = new Vector3(0f, 0f, 1f);

        shield.SetActive(false);
        Go.killAllTweensWithTarget(shieldHand);

        timerWidget.gameObject.SetActive(false);
        Go.killAllTweensWithTarget(timerHand);

        coin1.SetActive(false);
        coin2.SetActive(false);
    }
}
