/*
 * Makes the gacha button flash when a free roll is available or Currency is above 300. It
 * refreshes when enabled and when coins are bought. Update shows a countdown until the next free
 * roll.
 */
using UnityEngine;
using System;

public class GatchaButton : MonoBehaviour
{
    [SerializeField] tk2dTextMesh _timer;

    tk2dSpriteAnimator spriteAnimator;

    void RefreshGatchaButton()
    {
        if (UserDetails.playerdetails == null)
            return;

        if (spriteAnimator == null)
            return;

        // A free roll counts as available when its time has passed or any free rolls remain.
        bool playAnimation = UserDetails.playerdetails.freeGatchaTime <= DateTime.UtcNow || UserDetails.playerdetails.FreeGatchaRolls > 0;

        if (UserDetails.playerdetails.Currency > 300 || playAnimation)
        {
            spriteAnimator.Play("Flashing");
            return;
        }

        spriteAnimator.Play("Nothing");

    }

    private void Awake()
    {
        spriteAnimator = GetComponent<tk2dSpriteAnimator>();
        MenuManager.OnCoinsBought += RefreshGatchaButton;
    }

    private void OnDestroy()
    {
        MenuManager.OnCoinsBought -= RefreshGatchaButton;
    }

    private void OnEnable()
    {
        RefreshGatchaButton();
    }

    private void Update()
    {

        DateTime freeGatchaTime = UserDetails.playerdetails.freeGatchaTime;
        DateTime now = DateTime.UtcNow;

        bool canPerformFreeGatcha = freeGatchaTime <= now || UserDetails.playerdetails.FreeGatchaRolls > 0;

        _timer.gameObject.SetActive(!canPerformFreeGatcha);

        if (!canPerformFreeGatcha)
        {
            TimeSpan timeLeft = freeGatchaTime - now;
            // Hours excludes whole days, so 1 day, 2 h, 5 min and 9 s left shows as 02:05:09.
            _timer.text = String.Format("{0:00}:{1:00}:{2:00}", timeLeft.Hours, timeLeft.Minutes, timeLeft.Seconds);
        }
    }
}
