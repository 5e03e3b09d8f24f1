/*
 * Shows a row of fruit slots that mirrors the fruits spawned in a level. OnFruitsSpawned records
 * each spawned fruit's type in fruitOrder, activates one slot per fruit and calls Show. Show
 * slides the slots up to y 0, and Hide, run on round end, slides them down to transitionOffset.
 * Collecting a fruit changes the sprite of the first slot with the same type and pulses its scale.
 * Collecting all of them pulses every active slot in random order and awards coins as each pulse
 * peaks. Awake subscribes to the static events and OnDestroy unsubscribes.
 */
using System;
using System.Linq;
using UnityEngine;
using Random = UnityEngine.Random;

public class FruitCollection : MonoBehaviour
{
    public const float transitionDuration = 0.4f;
    public const float transitionTimeOffset = 0.125f;
    public const float transitionOffset = -8;

    public const float scaleDuration = 0.3f;
    public const float scaleDelay = 0.05f;
    public const float scaleSize = 2f;
    
    public const float successDuration = 0.25f;
    public const float successTimeOffset = 0.25f;
    public const float successSize = 2f;

    [SerializeField] private tk2dSprite[] fruits;
    [SerializeField] private AudioClip fruitRewardAudioClip;

    [SerializeField] private int coinsToRewardPerFruitOnFullSet = 2;

    public bool IsShown { get; private set; }

    /// <summary>
    /// Loops over every slot, active or not. It clears running tweens and resets the scale so an
    /// interrupted pulse cannot leave a slot enlarged while it drops.
    /// </summary>
    public void Hide()
    {
        if ( !IsShown )
            return;

        IsShown = false;

        for ( int i = 0; i < fruits.Length; i++ )
        {
            var fruitTransform = fruits[i].transform;
            var offset = fruitTransform.localPosition;
            offset.y = transitionOffset;

            Go.killAllTweensWithTarget( fruitTransform );

            fruits[i].transform.localScale = Vector3.one;

            Go.to(
                fruitTransform, transitionDuration,
                new GoTweenConfig().localPosition( offset ).setEaseType( GoEaseType.BackIn ) );
        }
    }

    /// <summary>
    /// The IsShown guard means OnFruitsSpawned still updates the sprites while the row is shown,
    /// but the slide-in does not play again.
    /// </summary>
    public void Show()
    {
        if ( IsShown )
            return;

        IsShown = true;

        // Only slots that have both a sprite and a recorded fruit move. Each slot waits i * 0.125
        // s, so the third slot (i = 2) starts after 0.25 s.
        for ( int i = 0, n = Mathf.Min( fruitOrder.Length, fruits.Length ); i < n; i++ )
        {
            var fruitTransform = fruits[i].transform;
            var offset = fruitTransform.localPosition;
            offset.y = 0f;

            fruits[i].transform.localScale = Vector3.one;

            Go.killAllTweensWithTarget( fruitTransform );

            Go.to(
                fruitTransform, transitionDuration,
                new GoTweenConfig().localPosition( offset ).setEaseType( GoEaseType.BackOut )
                   .setDelay( i * transitionTimeOffset ) );
        }
    }

    /// <summary>
    /// With three slots, the pulses start at 0, 0.25 and 0.5 s. Each grows to scale 2 over 0.25 s,
    /// and its onComplete adds coinsToRewardPerFruitOnFullSet coins, 6 coins in total at the
    /// default of 2, before shrinking back to 1.
    /// </summary>
    private void OnAllFruitsCollected()
    {
        if ( !IsShown )
            return;

        var indices = new int[Mathf.Min( fruitOrder.Length, fruits.Length )];

        for ( int i = 0; i < indices.Length; i++ )
            indices[i] = i;

        // Shuffling the index order makes the slots pulse in random order instead of left to
        // right.
        indices.Shuffle();

        if ( UserDetails.AudioOn && fruitRewardAudioClip )
            AudioSource.PlayClipAtPoint( fruitRewardAudioClip, Vector3.zero );

        for ( int i = 0; i < indices.Length; i++ )
        {
            var fruitTransform = fruits[indices[i]].transform;

            Go.to(
                fruitTransform, successDuration,
                new GoTweenConfig().scale( scaleSize ).setEaseType( GoEaseType.BackOut )
                   .setDelay( i * successDuration ).onComplete( tween =>
                    {
                        UserDetails.Instance.AddCoins( coinsToRewardPerFruitOnFullSet, true );

                        Go.to(
                            fruitTransform, successDuration,
                            new GoTweenConfig().scale( 1f ).setEaseType( GoEaseType.BackOut )
                               .setDelay( scaleDelay ) );
                    } ) );
        }
    }

    /// <summary>
    /// Holds the spawned fruit types by slot index. It is filled only by OnFruitsSpawned, and
    /// OnFruitCollected and OnAllFruitsCollected read it.
    /// </summary>
    private Fruit.eFruitType[] fruitOrder;

    private void OnFruitsSpawned( Fruit[] fruitsSpawned )
    {
        fruitOrder = new Fruit.eFruitType[fruitsSpawned.Length];

        for ( int i = 0; i < fruitsSpawned.Length; i++ )
            fruitOrder[i] = fruitsSpawned[i].FruitType;

        for ( int i = 0; i < fruits.Length; i++ )
        {
            fruits[i].gameObject.SetActive( i < fruitOrder.Length );

            if ( i < fruitOrder.Length )
                Fruit.SetFruitSprite( fruits[i], fruitOrder[i], true );

            fruits[i].transform.localScale = Vector3.one;
        }

        Show();
    }

    /// <summary>
    /// Only the first slot whose type matches is updated, because of the break, and it passes false
    /// to SetFruitSprite where spawning passes true.
    /// </summary>
    private void OnFruitCollected( Fruit fruit )
    {
        for ( int i = 0, n = Mathf.Min( fruitOrder.Length, fruits.Length ); i < n; i++ )
        {
            if ( fruitOrder[i] != fruit.FruitType )
                continue;

            var type = fruitOrder[i];
            var fruitTransform = fruits[i].transform;

            Fruit.SetFruitSprite( fruits[i], type, false );

            // The shrink back to 1 starts from onComplete, so the slot reaches scaleSize before it
            // returns after scaleDelay.
            Go.to(
                fruitTransform, scaleDuration,
                new GoTweenConfig().scale( scaleSize ).setEaseType( GoEaseType.BackOut ).onComplete(
                    tween =>
                    {
                        Go.to(
                            fruitTransform, scaleDuration,
                            new GoTweenConfig().scale( 1f ).setEaseType( GoEaseType.BackOut )
                               .setDelay( scaleDelay ) );
                    } ) );

            break;
        }
    }
    
    /// <summary>
    /// Starting each slot below at transitionOffset and inactive makes the first Show slide it up
    /// from there.
    /// </summary>
    private void Awake()
    {
        
        for ( int i = 0; i < fruits.Length; i++ )
        {
            var fruitTransform = fruits[i].transform;
            var offset = fruitTransform.localPosition;
            offset.y = transitionOffset;

            fruitTransform.localPosition = offset;
            fruitTransform.gameObject.SetActive( false );
        }

        Fruit.OnFruitCollected += OnFruitCollected;
        LevelController.OnFruitsSpawned += OnFruitsSpawned;
        LevelController.OnAllFruitsCollected += OnAllFruitsCollected;
        
        GameManager.OnRoundEnd += Hide;
    }

    private void OnDestroy()
    {
        for ( int i = 0; i < fruits.Length; i++ )
            Go.killAllTweensWithTarget( fruits[i].transform );

        Fruit.OnFruitCollected -= OnFruitCollected;
        LevelController.OnFruitsSpawned -= OnFruitsSpawned;
        LevelController.OnAllFruitsCollected -= OnAllFruitsCollected;

        GameManager.OnRoundEnd -= Hide;
    }
}
