/*
 * Drives the HUD row of bit icons for a level. When the level spawns its bits, it records their
 * colours, activates one icon per bit and slides the icons down in a stagger. Each collected bit
 * lights its matching icon with a pop and particles. Once all bits are collected, the icons pulse
 * one at a time in random order and then slide back up. The shared state is bitOrder (colour per
 * slot) and IsShown, and everything is driven by static Bit and LevelController events subscribed
 * in Awake and removed in OnDestroy.
 */
using UnityEngine;

public class BitCollection : MonoBehaviour
{
    [SerializeField]
    private tk2dSprite[] bits;
    [SerializeField]
    private ParticleSystem particleEffect;

    /// <summary>
    /// Colour per HUD slot, copied from the spawned bits. It stays null until OnBitsSpawned runs,
    /// so that event must fire before the other handlers use it.
    /// </summary>
    private Bit.eColor[] bitOrder;

    /// <summary>
    /// Slide settings: icons move between y = transitionOffset (hidden) and y = 0 over
    /// transitionDuration, with icon i delayed by i * transitionTimeOffset, so the third icon
    /// starts 0.25 s in.
    /// </summary>
    public const float transitionDuration = 0.4f,
            transitionTimeOffset = 0.125f,
                 transitionOffset = 8f;

    /// <summary>
    /// Collect pop: the icon scales to scaleSize over scaleDuration, then back to 1 after waiting
    /// scaleDelay.
    /// </summary>
    public const float scaleDuration = 0.3f,
                       scaleDelay = 0.05f,
                       scaleSize = 2f;

    /// <summary>
    /// Completion pulse: icons grow to successSize one after another, successDuration apart, and
    /// Hide follows successTimeOffset after the last one has grown.
    /// </summary>
    public const float successDuration = 0.25f,
                       successTimeOffset = 0.25f,
                       successSize = 2f;

    public bool IsShown { get; private set; }
    public void Hide()
    {
        // A second call is a no-op, so both the despawn event and the completion timer can call
        // it.
        if (!IsShown)
            return;

        IsShown = false;

        // Covers every icon, not just the slots in use, so inactive ones also end up raised.
        for (int i = 0; i < bits.Length; i++)
        {
            var t = bits[i].transform;

            Vector3 pos = t.localPosition;
            pos.y = transitionOffset;

            // Killing running tweens first keeps a slide or pulse from fighting the new one, and
            // the scale reset undoes a pulse that was cut short.
            Go.killAllTweensWithTarget(t);
            t.localScale = Vector3.one;
            Go.to(t,
                duration: transitionDuration,
                config: new GoTweenConfig()
                    .localPosition(pos, false)
                    .setEaseType(GoEaseType.BackIn));
        }
    }
    public void Show()
    {
        if (IsShown)
            return;

        IsShown = true;

        // Only the first min(colours, icons) slots drop in. With 3 bits and 5 icons, icons 0 to 2
        // start at 0, 0.125 and 0.25 s.
        for (int i = 0, count = Mathf.Min(bitOrder.Length, bits.Length); i < count; i++)
        {
            var t = bits[i].transform;

            Vector3 pos = t.localPosition;
            pos.y = 0;

            Go.killAllTweensWithTarget(t);
            Go.to(t,
                duration: transitionDuration,
                config: new GoTweenConfig()
                    .localPosition(pos, false)
                    .setEaseType(GoEaseType.BackOut)
                    .setDelay(i * transitionTimeOffset));
        }

    }

    /// <summary>
    /// Puts a colour-tinted burst at each used icon's world position, not parented to the HUD.
    /// </summary>
    private void ParticleParty()
    {
        for (int i = 0, count = Mathf.Min(bitOrder.Length, bits.Length); i < count; i++)
        {
            var bit = bitOrder[i];
            var t = bits[i].transform;
            var p = Instantiate(particleEffect, null, true);
            p.transform.position = t.position;
            Bit.SetBitParticleSystem(p, bit);
        }
    }
    private void OnAllBitsCollected()
    {
        if (!IsShown)
            return;

        // Builds the indices 0..n-1 and shuffles them to get the pulse order.
        var order = new int[Mathf.Min(bitOrder.Length, bits.Length)];

        for (int i = 0; i < order.Length; i++)
            order[i] = i;

        order.Shuffle();

        ParticleParty();

        for (int i = 0; i < order.Length; i++)
        {
            // t and c are declared inside the loop, so each completion callback keeps its own icon
            // and colour.
            var t = bits[order[i]].transform;
            var c = bitOrder[order[i]];

            // Icon order[i] starts growing at i * successDuration. When it reaches full size it
            // bursts in its colour and shrinks back after scaleDelay.
            Go.to(t,
                duration: successDuration,
                config: new GoTweenConfig()
                    .scale(successSize, false)
                    .setEaseType(GoEaseType.BackOut)
                    .setDelay(i * successDuration)    // one at a time in a row
                    .onComplete((tween) =>
                    {
                        var p = Instantiate(particleEffect, null, true);
                        p.transform.position = t.position;
                        Bit.SetBitParticleSystem(p, c);
                        Go.to(t,
                            duration: successDuration,
                            config: new GoTweenConfig()
                                .scale(1f, false)
                                .setEaseType(GoEaseType.BackOut)
                                .setDelay(scaleDelay));
                    }));
        }

        // With 4 bits, Hide fires at 4 * 0.25 + 0.25 = 1.25 s, which cuts off the last shrink
        // tween and resets the scale to 1.
        Timer.In(successDuration * order.Length + successTimeOffset, Hide);
    }
    /// <summary>
    /// Records the colour for each spawn index and activates only as many icons as there are bits.
    /// Bits beyond the icon count get no icon.
    /// </summary>
    private void OnBitsSpawned(Bit[] bitsSpawned)
    {
        bitOrder = new Bit.eColor[bitsSpawned.Length];

        for (int i = 0; i < bitsSpawned.Length; i++)
        {
            bitOrder[i] = bitsSpawned[i].Color;
        }

        for (int i = 0; i < bits.Length; i++)
        {
            bits[i].gameObject.SetActive(i < bitOrder.Length);

            if (i < bitOrder.Length)
            {
                Bit.SetBitSprite(bits[i], bitOrder[i], true);
            }
        }

        Show();
    }
    /// <summary>
    /// Lights the first slot with a matching colour. With duplicate colours, every collection of
    /// that colour lands on that same first slot.
    /// </summary>
    private void OnBitCollected(Bit bit)
    {
        for (int i = 0, count = Mathf.Min(bitOrder.Length, bits.Length); i < count; i++)
        {
            if (bitOrder[i] == bit.Color)
            {
                var c = bitOrder[i];
                var t = bits[i].transform;

                Bit.SetBitSprite(bits[i], c, false);

                var p = Instantiate(particleEffect, null, true);
                p.transform.position = t.position;
                Bit.SetBitParticleSystem(p, c);

                Go.to(t,
                    duration: scaleDuration,
                    config: new GoTweenConfig()
                        .scale(scaleSize, false)
                        .setEaseType(GoEaseType.BackOut)
                        .onComplete((tween) =>
                        {
                            Go.to(t,
                                duration: scaleDuration,
                                config: new GoTweenConfig()
                                    .scale(1f, false)
                                    .setEaseType(GoEaseType.BackOut)
                                    .setDelay(scaleDelay));
                        }));

                // Stores the collected colour as its integer value in the session stats.
                GameManager.Instance.sessionStats.bitColoursCollected.Add((int)c);
                break;
            }
        }
    }
    private void Awake()
    {
        // Every icon starts raised to transitionOffset and inactive, so the first Show slides the
        // icons down from there.
        for (int i = 0; i < bits.Length; i++)
        {
            var t = bits[i].transform;

            Vector3 pos = t.localPosition;
            pos.y = transitionOffset;

            t.localPosition = pos;
            t.gameObject.SetActive(false);
        }

        // These are static events, so OnDestroy must unsubscribe or they would keep calling into
        // this destroyed instance.
        Bit.OnBitCollected += OnBitCollected;
        LevelController.OnBitsSpawned += OnBitsSpawned;
        LevelController.OnAllBitsCollected += OnAllBitsCollected;
        LevelController.OnLevelDespawning += Hide;
    }
    private void OnDestroy()
    {
        for (int i = 0; i < bits.Length; i++)
        {
            Go.killAllTweensWithTarget(bits[i].transform);
        }

        Bit.OnBitCollected -= OnBitCollected;
        LevelController.OnBitsSpawned -= OnBitsSpawned;
        LevelController.OnAllBitsCollected -= OnAllBitsCollected;
        LevelController.OnLevelDespawning -= Hide;
    }
}
