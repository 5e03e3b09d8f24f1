/*
 * Collectable whose fruit type selects its icon sprite. Setting FruitType stores the value and
 * applies the matching non-greyscale sprite to the icon's tk2dSprite. On pickup it raises the
 * static OnFruitCollected event before the base collection destroys the object. SetFruitSprite is
 * static, so other code can show fruit sprites on any tk2dSprite, optionally greyscale.
 */
using System;
using UnityEngine;

public class Fruit : Collectable
{
    public enum eFruitType
    {
        Cherry,
        Apple,
        Banana,
        Strawberry,
        Kiwi,
        Orange,
        Lemon,
        Pear
    }

    private eFruitType _fruitType;
    public eFruitType FruitType
    {
        get { return _fruitType; }
        // The assignment happens inside the call, so the field already holds the new type when the
        // sprite is set.
        set { SetFruitSprite(icon.GetComponent<tk2dSprite>(), _fruitType = value, false); }
    }

    public static event Action<Fruit> OnFruitCollected;

    protected override void OnCollected()
    {
        if (OnFruitCollected != null)
            OnFruitCollected(this);

        base.OnCollected();
    }

    public static void SetFruitSprite(tk2dSprite sprite, eFruitType fruitType, bool greyScale)
    {
        string spriteString;
        switch (fruitType)
        {
            case eFruitType.Apple:
                spriteString = "Fruit_apple";
                break;
            case eFruitType.Banana:
                spriteString = "Fruit_banana";
                break;
            case eFruitType.Cherry:
                spriteString = "Fruit_cherry";
                break;
            case eFruitType.Kiwi:
                spriteString = "Fruit_kiwi";
                break;
            case eFruitType.Lemon:
                spriteString = "Fruit_lemon";
                break;
            case eFruitType.Orange:
                spriteString = "Fruit_orange";
                break;
            case eFruitType.Pear:
                spriteString = "Fruit_pear";
                break;
            case eFruitType.Strawberry:
                spriteString = "Fruit_strawberry";
                break;
            // An unknown type logs an error and leaves the sprite unchanged.
            default:
                Debug.LogError("Incorrect Fruit Type");
                return;
        }
        // Greyscale adds a suffix, e.g. Kiwi gives "Fruit_kiwi_greyscale".
        if (greyScale)
            spriteString = spriteString + "_greyscale";

        sprite.SetSprite(spriteString);
    }
}
