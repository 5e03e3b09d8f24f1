/*
 * Pulls a particle system's live particles toward this object's position until the system dies,
 * then deactivates itself. Attract starts it. OnDisable clears the system, so every use needs a
 * new Attract call.
 */
using UnityEngine;

public class CoinParticleAttractor : MonoBehaviour
{
    private ParticleSystem system;
    private ParticleSystem.Particle[] particles;

    [SerializeField]
    private float attraction = 2f;

    public void Attract(ParticleSystem particleSystem)
    {
        if (particleSystem == null) return;
        system = particleSystem;
        this.gameObject.SetActive(true);
    }

    private void InitializeIfNeeded()
    {
        if (system == null)
            return;
        // The buffer only grows, up to the system's maxParticles, and is reused across frames.
        if (particles == null || particles.Length < system.main.maxParticles)
            particles = new ParticleSystem.Particle[system.main.maxParticles];
    }

    private void OnDisable()
    {
        system = null;
    }

    private void LateUpdate()
    {
        InitializeIfNeeded();

        // IsAlive(true) includes child systems, so the attractor stays active while any of them
        // still has particles.
        if (system == null || !system.IsAlive(true))
        {
            this.gameObject.SetActive(false);
            return;
        }

        Vector3 pos = this.transform.position;
        var length = system.GetParticles(particles);
        for (int i = 0; i < length; i++)
            particles[i].position = Vector3.MoveTowards(particles[i].position, pos, Time.unscaledDeltaTime * attraction);

        system.SetParticles(particles, length);
    }
}
