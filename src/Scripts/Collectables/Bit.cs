/*
 * A collectable with one of eight colours, which picks its sprite name and the start colours of
 * its particle burst. SetCollectable switches the bit between a faded, non-collidable look and a
 * full one, and when made collectable it starts an endless pulse in which ScaleDown and ScaleUp
 * each start the other on completion. On pickup it shakes the screen and raises the static
 * OnBitCollected event before handing over to the base collection, which destroys the object. The
 * static helpers also serve callers that only hold a tk2dSprite or ParticleSystem.
 */
using System;
using UnityEngine;

public class Bit : Collectable
{
    public enum eColor
    {
        Blue,
        Green,
        Purple,
        Orange,
        Red,
        Yellow,
        Pink,
        Turquoise
    }

    /// <summary>
    /// Each half of the pulse takes this long, so one full grow-and-shrink cycle lasts 0.6 seconds.
    /// </summary>
    public const float scaleDuration = 0.3f;
    /// <summary>
    /// Peak icon scale during the pulse; the rest scale is 1.0.
    /// </summary>
    public const float scaleSize = 1.25f;

    [SerializeField]
    private GameObject indicator;

    /// <summary>
    /// Only stored here; SpawnParticleEffect reads it to tint the burst.
    /// </summary>
    private eColor _color;

    /// <summary>
    /// Static, so a handler subscribed once hears every Bit collected.
    /// </summary>
    public static event Action<Bit> OnBitCollected;

    public eColor Color
    {
        get { return _color; }
        set { _color = value; }
    }

    /// <summary>
    /// The icon and shadow tints are skipped when those sprites are missing. Non-collectable bits
    /// get icon alpha 0.4 and shadow alpha 0.18 instead of 1.0 and 0.4, and their collider is
    /// disabled so the trigger cannot fire.
    /// </summary>
    public void SetCollectable(bool collectable)
    {
        var iconSprite = icon.GetComponent<tk2dSprite>();
        var shadowSprite = shadow.GetComponent<tk2dSprite>();
        var collider = GetComponent<Collider>();

        if (iconSprite)
            iconSprite.color = collectable ? UnityEngine.Color.white : new UnityEngine.Color(1.0f, 1.0f, 1.0f, 0.4f);

        if (shadowSprite)
            shadowSprite.color = collectable ? new UnityEngine.Color(0.1f, 0.08f, 0.10f, 0.4f) : new UnityEngine.Color(0.1f, 0.08f, 0.10f, 0.18f);

        if (collider)
            collider.enabled = collectable;

        // The indicator shows only on a first play-through and only while the bit can be
        // collected.
        indicator.SetActive(UserDetails.isFirstPlayThrough && collectable);

        if (collectable)
        {
            // This tween sets no properties, so it acts as a 0.5 second wait before the pulse loop
            // starts; the base OnDestroy kills the tweens.
            Go.to(icon, 0.5f, new GoTweenConfig().onComplete(ScaleDown));
        }
    }

    protected override ParticleSystem SpawnParticleEffect()
    {
        var particleSystem = base.SpawnParticleEffect();
        // The base class instantiates and positions the effect, and it is recoloured here before
        // being returned.
        SetBitParticleSystem(particleSystem, Color);

        return particleSystem;
    }

    protected override void OnCollected()
    {
        ScreenShake.Shake(.25f, 0.1f);

        if (OnBitCollected != null)
            OnBitCollected(this);

        // The base runs last because it ends in Despawn, which destroys this object.
        base.OnCollected();
    }

    private void ScaleUp(AbstractGoTween tween)
    {
        Go.to(
            icon, scaleDuration,
            new GoTweenConfig()
                .scale(scaleSize, false)
                .setEaseType(GoEaseType.CircInOut)
                .onComplete(ScaleDown)
            );
    }

    private void ScaleDown(AbstractGoTween tween)
    {
        Go.to(
            icon, scaleDuration,
            new GoTweenConfig()
                .scale(1.0f, false)
                .setEaseType(GoEaseType.CircInOut)
                .onComplete(ScaleUp)
            );
    }

    public GameObject GetIcon()
    {
        return icon.gameObject;
    }

    /// <summary>
    /// The sprite name is the colour name, with Turquoise mapped to "bluegreen", and greyscale
    /// variants add "_Grey", e.g. Red with greyscale gives "Bit_red_Grey". Values outside the enum
    /// fall back to yellow.
    /// </summary>
    public static void SetBitSprite(tk2dSprite sprite, eColor color, bool greyscale = false)
    {
        if (!greyscale)
        {
            switch (color)
            {
                case eColor.Blue: sprite.SetSprite("Bit_blue"); break;
                case eColor.Green: sprite.SetSprite("Bit_green"); break;
                case eColor.Orange: sprite.SetSprite("Bit_orange"); break;
                case eColor.Pink: sprite.SetSprite("Bit_pink"); break;
                case eColor.Purple: sprite.SetSprite("Bit_purple"); break;
                case eColor.Red: sprite.SetSprite("Bit_red"); break;
                case eColor.Turquoise: sprite.SetSprite("Bit_bluegreen"); break;
                case eColor.Yellow: sprite.SetSprite("Bit_yellow"); break;
                default: sprite.SetSprite("Bit_yellow"); break;
            }
        }
        else
        {
            switch (color)
            {
                case eColor.Blue: sprite.SetSprite("Bit_blue_Grey"); break;
                case eColor.Green: sprite.SetSprite("Bit_green_Grey"); break;
                case eColor.Orange: sprite.SetSprite("Bit_orange_Grey"); break;
                case eColor.Pink: sprite.SetSprite("Bit_pink_Grey"); break;
                case eColor.Purple: sprite.SetSprite("Bit_purple_Grey"); break;
                case eColor.Red: sprite.SetSprite("Bit_red_Grey"); break;
                case eColor.Turquoise: sprite.SetSprite("Bit_bluegreen_Grey"); break;
                case eColor.Yellow: sprite.SetSprite("Bit_yellow_Grey"); break;
                default: sprite.SetSprite("Bit_yellow_Grey"); break;
            }
        }
    }

    public static void SetBitParticleSystem(ParticleSystem particleSystem, eColor color)
    {
        // Unity's MainModule is a struct that writes through to its system, so assigning
        // startColor on these copies changes the live effects.
        var mainParticle = particleSystem.main;
        // The effect must have a first child with its own ParticleSystem, and that child gets the
        // same colours as the parent.
        var particleChild = particleSystem.transform.GetChild(0).GetComponent<ParticleSystem>().main;

        switch (color)
        {
            case eColor.Blue:
                // Each case builds a two-colour gradient, so each particle starts with a random
                // colour between the light and dark shade.
                var blueColor = new ParticleSystem.MinMaxGradient(new Color32(71, 189, 250, 255), new Color32(0, 100, 150, 255));
                particleChild.startColor = blueColor;
                mainParticle.startColor = blueColor;
                break;
            case eColor.Green:
                var greenColor = new ParticleSystem.MinMaxGradient(new Color32(106, 255, 53, 255), new Color32(42, 141, 11, 255));
                particleChild.startColor = greenColor;
                mainParticle.startColor = greenColor;
                break;
            case eColor.Orange:
                var orangeColor = new ParticleSystem.MinMaxGradient(new Color32(255, 167, 15, 255), new Color32(199, 80, 000, 255));
                particleChild.startColor = orangeColor;
                mainParticle.startColor = orangeColor;
                break;
            case eColor.Pink:
                var pinkColor = new ParticleSystem.MinMaxGradient(new Color32(252, 103, 226, 255), new Color32(197, 8, 119, 255));
                particleChild.startColor = pinkColor;
                mainParticle.startColor = pinkColor;
                break;
            case eColor.Purple:
                var purpleColor = new ParticleSystem.MinMaxGradient(new Color32(170, 74, 251, 255), new Color32(90, 003, 198, 255));
                particleChild.startColor = purpleColor;
                mainParticle.startColor = purpleColor;
                break;
            case eColor.Red:
                var redColor = new ParticleSystem.MinMaxGradient(new Color32(255, 0, 0, 255), new Color32(173, 28, 28, 255));
                particleChild.startColor = redColor;
                mainParticle.startColor = redColor;
                break;
            case eColor.Turquoise:
                var turquoiseColor = new ParticleSystem.MinMaxGradient(new Color32(53, 255, 175, 255), new Color32(0, 169, 112, 255));
                particleChild.startColor = turquoiseColor;
                mainParticle.startColor = turquoiseColor;
                break;
            case eColor.Yellow:
                var yellowColor = new ParticleSystem.MinMaxGradient(new Color32(253, 226, 40, 255), new Color32(169, 117, 7, 255));
                particleChild.startColor = yellowColor;
                mainParticle.startColor = yellowColor;
                break;
            // Any other value leaves both systems' colours unchanged.
            default:
                break;
        }
    }
}
