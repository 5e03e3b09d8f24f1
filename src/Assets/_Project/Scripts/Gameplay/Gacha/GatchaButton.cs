using UnityEngine;
using System;

public class GatchaButton : MonoBehaviour
{
    [SerializeField] tk2dTextMesh _timer;

    tk2dSpriteAnimator sprite;

    void RefreshGatchaButton()
    {
        if (UserDetails.playerdetails == null)
            return;

        if (sprite == null)
            return;

        bool playAnimation = UserDetails.playerdetails.freeGatchaTime <= DateTime.UtcNow || UserDetails.playerdetails.FreeGatchaRolls > 0;

        if (UserDetails.playerdetails.Currency > 300 || playAnimation)
        {
            sprite.Play("Flashing");
            return;
        }

        sprite.Play("Nothing");

    }

    private void Awake()
    {
        sprite = GetComponent<tk2dSpriteAnimator>();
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

        DateTime utc = UserDetails.playerdetails.freeGatchaTime;
        DateTime now = DateTime.UtcNow;

        bool canPerformFreeGatcha = utc <= now || UserDetails.playerdetails.FreeGatchaRolls > 0;

        _timer.gameObject.SetActive(!canPerformFreeGatcha);

        if (!canPerformFreeGatcha)
        {
            TimeSpan ts = utc - now;
            _timer.text = String.Format("{0:00}:{1:00}:{2:00}", ts.Hours, ts.Minutes, ts.Seconds);
        }
    }
}
