/*
 * Shows a "LEVEL n" or "BONUS n" banner when a level spawns, and hides it when the level despawns,
 * a round begins or the player moves. Event subscriptions are made in Awake and removed in
 * OnDestroy.
 */
using System;
using UnityEngine;

public class LevelCountDisplay : MonoBehaviour
{
    [SerializeField] private tk2dTextMesh text;

    public bool IsShown
    {
        get;
        private set;
    }

    public void Hide()
    {
        if ( !IsShown )
        {
            return;
        }

        IsShown = false;
        gameObject.SetActive( false );
    }
    public void Show()
    {
        if ( IsShown )
        {
            return;
        }

        var gameManager = GameManager.Instance;

        // IsShown stays false here, so a later Show call can still succeed.
        if ( gameManager == null || gameManager.CurrentLevel < 0 )
        {
            return;
        }

        IsShown = true;
        if (gameManager.sessionStats.isBonusLevel)
        {
            // CurrentLevel is zero-based: index 2 reads "BONUS 3".
            text.text = String.Format("BONUS {0}", gameManager.CurrentLevel + 1 );
        }
        else
        {
            text.text = String.Format( "LEVEL {0}", gameManager.CurrentLevel + 1);
        }
        gameObject.SetActive( true );
    }

    private void Awake()
    {
        gameObject.SetActive( false );
        LevelController.OnLevelSpawned            += Show;
        LevelController.OnLevelDespawning         += Hide;
        GameManager.OnRoundBegin                  += Hide;
    }

    private void OnDestroy()
    {
        LevelController.OnLevelSpawned            -= Show;
        LevelController.OnLevelDespawning         -= Hide;
        GameManager.OnRoundBegin                  -= Hide;
    }

    private void Update()
    {
        // Polled every frame. Hide returns at once when the banner is already hidden.
        if ( UserDetails.PlayerMoved )
        {
            Hide();
        }
    }
}
