/*
 * Collectable that raises the static OnCoinCollected event, on pickup before base collection runs,
 * or through FireCollectionEvent without any pickup.
 */
using System;
using UnityEngine;

public class Coin : Collectable
{
    public static event Action<Coin> OnCoinCollected;

    public static void FireCollectionEvent(Coin coin)
    {
        if (OnCoinCollected != null)
            OnCoinCollected(coin);
    }

    protected override void OnCollected()
    {
        if (OnCoinCollected != null)
            OnCoinCollected(this);

        base.OnCollected();
    }
}
