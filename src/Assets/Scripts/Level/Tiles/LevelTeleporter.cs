/*
 * A teleporter tile paired with another. When the player enters it, it spawns enter particles,
 * tells the partner to spawn exit particles and expect an arrival, swaps both tiles' materials,
 * and starts the player's jump to the partner's level position. The partner's _awaitingPlayer flag
 * makes it let the arriving player pass once, so the player is not sent straight back.
 */
using UnityEngine;

public class LevelTeleporter : LevelTile
{
    [SerializeField]
    private LevelTeleporter _connected;
    [SerializeField]
    private Material _teleport0;
    [SerializeField]
    private Material _teleport1;

    public ParticleSystem EnterParticles { get { return _enterParticles; } }
    [SerializeField]
    private ParticleSystem _enterParticles;
    public ParticleSystem ExitParticles { get { return _exitParticles; } }
    [SerializeField]
    private ParticleSystem _exitParticles;

    /// <summary>
    /// Set on the destination by PrePlayerJump; the next player entry clears it instead of
    /// teleporting.
    /// </summary>
    private bool _awaitingPlayer = false;
    /// <summary>
    /// Starts false, so _teleport1 shows until the first switch.
    /// </summary>
    private bool _usingMat0 = false;



    public void SwitchMaterials()
    {
        _usingMat0 = !_usingMat0;
        MeshRenderer renderer = GetMeshRenderer();
        renderer.material = (_usingMat0) ? _teleport0 : _teleport1;

    }

    public void SetMaterials(Material teleportOnMat, Material teleportOffMat)
    {
        _teleport0 = teleportOnMat;
        _teleport1 = teleportOffMat;

        MeshRenderer renderer = GetMeshRenderer();
        if (renderer != null)
        {
            renderer.material = (_usingMat0) ? _teleport0 : _teleport1;
        }
    }

    void OnTriggerEnter(Collider collider)
    {
        if (_connected == null)
        {
            Debug.LogError("Level Teleporter must be linked to another teleporter before it can be used.");
            return;
        }

        Player player = collider.GetComponent<Player>();
        if (player != null)
        {
            if (!_awaitingPlayer)
            {
                InstantiateParticles(_enterParticles);

                _connected.PrePlayerJump();
                SwitchMaterials();
                player.OnTeleportJumpBegin(_connected.LevelPosition);
            }
            else
            {
                _awaitingPlayer = false;
            }
        }
    }

    public GameObject InstantiateParticles(ParticleSystem particles)
    {
        Vector3 pos = transform.position;
        // Particles appear at a fixed world height rather than at the tile's own y.
        pos.y = 0.4f;
        return Instantiate(particles, pos, Quaternion.identity).gameObject;
    }

    public void LinkToTeleporter(LevelTeleporter teleporter)
    {
        _connected = teleporter;
    }

    public void PrePlayerJump()
    {
        InstantiateParticles(_exitParticles);

        _awaitingPlayer = true;
        SwitchMaterials();
    }
}
