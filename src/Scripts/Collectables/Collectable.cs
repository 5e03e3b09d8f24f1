/*
 * Abstract base for pickups that are collected when an object with a Player component enters their
 * trigger collider. Collection notifies the static OnCollectableCollected hook, spawns the
 * particle effect, plays the clip, then calls Despawn, which fires OnCollectableDespawn and
 * destroys the object. Spawn grows the icon and shadow from zero, and the shadow tween reports
 * completion through OnCollectableSpawned. Subclasses override OnCollected to raise their own
 * events first, then call the base.
 */
using System;
using UnityEngine;

[RequireComponent(typeof(Collider))]
public abstract class Collectable : MonoBehaviour, ILevelPosition
{
    /// <summary>
    /// These are public static delegate fields rather than events, so any code can assign to them
    /// as well as add handlers.
    /// </summary>
    public static Action<Collectable> OnCollectableCollected;
    public static Action<Collectable> OnCollectableDespawn;
    public static Action<Collectable> OnCollectableSpawned;

    public const float spawnDuration = 0.5f;
    public const float spawnRandomDelay = 0.5f;

    [SerializeField]
    protected Transform icon;
    [SerializeField]
    protected Transform shadow;
    [SerializeField]
    protected AudioClip onCollectAudioClip;
    [SerializeField]
    protected ParticleSystem onCollectParticleEffect;

    public int LevelPosition { get; set; }

    public void SetCollectAudioClip(AudioClip clip)
    {
        onCollectAudioClip = clip;
    }

    public virtual void Despawn()
    {
        if (OnCollectableDespawn != null)
            OnCollectableDespawn(this);
        
        Destroy(gameObject);
    }

    public virtual void Spawn()
    {
        icon.localScale = Vector3.zero;
        shadow.localScale = Vector3.zero;

        // Icon and shadow share one random delay between 0 and 0.5 seconds, so they grow together;
        // only the shadow tween reports completion.
        float delay = UnityEngine.Random.Range(0.0f, spawnRandomDelay);

        Go.to(icon, spawnDuration, new GoTweenConfig()
            .scale(1.0f, false)
            .setEaseType(GoEaseType.BackOut)
            .setDelay(delay)
        );

        Go.to(shadow, spawnDuration, new GoTweenConfig()
            .scale(1.0f, false)
            .setEaseType(GoEaseType.BackOut)
            .setDelay(delay)
            .onComplete(OnSpawnedComplete)
        );
    }

    protected virtual void OnSpawnedComplete(AbstractGoTween tween)
    {
        if (OnCollectableSpawned != null)
            OnCollectableSpawned(this);
    }

    protected virtual ParticleSystem SpawnParticleEffect()
    {
        // The effect has no parent, so it outlives this object, and it is placed 0.1 above it.
        var particleSystem = Instantiate(onCollectParticleEffect, null, true);
        particleSystem.transform.position = transform.position;
        particleSystem.transform.position = particleSystem.transform.position + new Vector3(0, 0.1f, 0.0f);

        return particleSystem;
    }

    protected virtual void OnCollected()
    {
        if (OnCollectableCollected != null)
            OnCollectableCollected(this);

        if (onCollectParticleEffect) SpawnParticleEffect();
        // The clip plays at the world origin, and only when audio is on and a clip is set.
        if(UserDetails.AudioOn)
            if (onCollectAudioClip) AudioSource.PlayClipAtPoint(onCollectAudioClip, Vector3.zero);

        Despawn();
    }

    private void OnDestroy()
    {
        // kill any remaining tween that might be running on icon or shadow
        Go.killAllTweensWithTarget(icon);
        // Without this, running tweens would keep targeting transforms that have been destroyed.
        Go.killAllTweensWithTarget(shadow);
    }

    private void OnTriggerEnter(Collider collider)
    {
        if (collider.GetComponent<Player>())
        {
            OnCollected();
        }
    }

    GameObject ILevelPosition.gameObject { get { return this.gameObject; } }
}
