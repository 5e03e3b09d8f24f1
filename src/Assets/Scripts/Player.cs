/*
 * Drives one player piece on a tile level. It reads mouse or touch drags as one of four directions
 * and moves the piece along node paths from Pathfinding, touching each newly entered tile on
 * LevelController. Update counts down the powerup timer, then returns while the menu is not in
 * active play. While WaitingForInput is set it only waits for the first input; otherwise, when
 * CanMove is set, it runs UpdateInput and then UpdateMovement. Spawn drops the sprite in with
 * tweens, and their completion enables the collider and raises OnPlayerSpawned. Awake subscribes
 * to round, movable-tile and powerup events, and OnDestroy removes them again.
 */
using System;
using UnityEngine;

public class Player : MonoBehaviour, ILevelPosition
{
    /// <summary>
    /// Key read from RemoteSettings in Spawn; in arcade mode its value is added to movementSpeed,
    /// with 0.5 used when the key is absent.
    /// </summary>
    private const string ArcadeSpeedIncreaseKey = "PlayerArcadeSpeedIncrease";

    /// <summary>
    /// These events are static, so listeners hear from every Player instance; each raise site
    /// null-checks before invoking.
    /// </summary>
    public static Action<Player>    OnPlayerDespawn;
    public static Action<Player>    OnPlayerSpawned;
    public static Action<Player>    OnPlayerKilled;
    public static Action<Player>    OnPlayerReceivedInput;
    public static Action            OnShieldApplied;

    public bool WaitingForInput { get; set; }
    public bool CanMove         { get; set; }
    /// <summary>
    /// True only when input has arrived, the round allows movement and path still has nodes ahead;
    /// PlayerAnimations uses it to pick walking over idle.
    /// </summary>
    public bool IsMoving        { get { return (!WaitingForInput && CanMove && pathIndex < path.Length); } }
    public bool IsCrazy         { get { return (powerupType == Powerup.ePowerupType.Rage); } }
    public bool IsPoweredUp     { get { return (powerupType != Powerup.ePowerupType.None); } }
    public bool IsShielded      { get { return (powerupType == Powerup.ePowerupType.Shield); } }

    public Powerup.ePowerupType CurrentPowerup { get { return powerupType; } set { powerupType = value; } }

    public eDirection FacingDirection { get { return movingDirection; } }

    public int LevelPosition    { get; set; }

    /// <summary>
    /// Minimum drag distance in screen pixels for a gesture to count; UpdateInput compares squared
    /// lengths, so 60 becomes 3600.
    /// </summary>
    public const float inputMinLength   = 60f;

    /// <summary>
    /// Spawn lifts the sprite by spawnHeight and tweens it back over spawnDuration, starting after
    /// a random delay between 0 and spawnRandomDelay.
    /// </summary>
    public const float spawnDuration    = 0.5f, spawnRandomDelay = 0.5f, spawnHeight = 30f;

    /// <summary>
    /// Awake multiplies movementSpeed by one of these according to the character bonus, e.g. a
    /// speed of 4 becomes 3 with SlowMo or 5 with SpeedUp.
    /// </summary>
    public const float slowMoModifier   = 0.75f, speedUpModifier = 1.25f;

    [SerializeField]
    private float movementSpeed;

    [SerializeField]
    private Transform sprite, shadow;

    [SerializeField]
    private tk2dSprite powerup;

    [SerializeField]
    [Range(0f, 0.5f)]
    private float turnTolerance = 0.5f;

    //particle systems
    [Header("Particle Systems")]
    [SerializeField]
    private ParticleSystem onKillParticleEffect;

    //audio
    [Header("Audio")]
    [SerializeField]
    private AudioClip onKillAudioClip;

    [SerializeField]
    private AudioClip dropIntoStageAudio;

    /// <summary>
    /// inputDirection is the latest requested direction and movingDirection the one the current
    /// path follows; UpdateMovement tries a new path whenever they differ.
    /// </summary>
    private eDirection inputDirection, movingDirection;
    /// <summary>
    /// Tile indices returned by Pathfinding; pathIndex is the next node to reach, and movement
    /// stops once it equals path.Length.
    /// </summary>
    private int[] path = new int[0];
    private int pathIndex;
    /// <summary>
    /// Set when a movable tile changes elsewhere, so the next UpdateMovement rebuilds the path in
    /// the current direction.
    /// </summary>
    private bool forceRefreshPath;

    /// <summary>
    /// Seconds the button has been held since the last gesture was read; a hold past 0.25 s is read
    /// without waiting for release.
    /// </summary>
    private float inputDuration;
    private Vector2 initialInputPosition;

    //Powerups
    private Powerup.ePowerupType powerupType;
    private float powerupTimer;
    private GameObject powerupEffect;

    private bool teleporting;

    private Collider _collider;
    /// <summary>
    /// Looks up the Collider on first use and reuses the cached reference afterwards.
    /// </summary>
    private Collider Collider
    {
        get
        {
            return (_collider != null) ? _collider : (_collider = GetComponent<Collider>());
        }
    }

    /// <summary>
    /// The kill effect is instantiated with no parent at the player's position, so destroying the
    /// player does not take the effect with it.
    /// </summary>
    public void Despawn()
    {
        if (onKillParticleEffect)
        {
            var newPEffect = Instantiate(onKillParticleEffect, null, true);
            newPEffect.transform.position = transform.position;
        }

        Destroy(gameObject);
    }

    public void Spawn()
    {
        // The collider stays off during the drop so nothing can hit the player until
        // OnSpawnComplete turns it back on.
        Collider.enabled = false;
        // The rest position is remembered before lifting the sprite and collapsing the shadow; the
        // two tweens below restore both with the same duration and delay, so they land together.
        Vector3 targetPos = sprite.localPosition;
        sprite.localPosition += Vector3.up * spawnHeight;
        shadow.localScale = Vector3.zero;

        float rnd = UnityEngine.Random.Range(0f, spawnRandomDelay);
        Go.to(sprite, spawnDuration, new GoTweenConfig().localPosition(targetPos).setEaseType(GoEaseType.CubeOut).setDelay(rnd));
        // Only the shadow tween carries the completion callback, which is enough because both
        // tweens end at the same time.
        Go.to(shadow, spawnDuration, new GoTweenConfig().scale(1f).setEaseType(GoEaseType.CubeOut).setDelay(rnd).onComplete(OnSpawnComplete));

        // The increase is added after Awake's bonus multiplier and is not scaled by it; e.g. speed
        // 4 with SlowMo becomes 3, then 3.5 with the default 0.5.
        if (UserDetails.ARCADEMODE)
        {
            //speed increates every level
            float extraIncrease = UnityEngine.RemoteSettings.GetFloat(ArcadeSpeedIncreaseKey, 0.5f);
            movementSpeed += extraIncrease;
        }

    }

    /// <summary>
    /// In arcade levels after the first, the player does not wait for a swipe: input is announced
    /// here and WaitingForInput is cleared below.
    /// </summary>
    private void OnSpawnComplete(AbstractGoTween tween)
    {
        if (UserDetails.ARCADEMODE && UserDetails.ArcadeLevel > 0 && OnPlayerReceivedInput != null)
            OnPlayerReceivedInput(this);

        Collider.enabled = true;
        ScreenShake.Shake(0.35f, 0.45f);
        if (UserDetails.AudioOn)
            AudioSource.PlayClipAtPoint(dropIntoStageAudio, Vector3.zero);

        // The landing tile is touched here because UpdateMovement touches a tile only when
        // LevelPosition changes.
        LevelController.Instance.TouchTile(LevelPosition);

        if (OnPlayerSpawned != null)
            OnPlayerSpawned(this);

        if (UserDetails.ARCADEMODE && UserDetails.ArcadeLevel > 0)
        {
            WaitingForInput = false;
            UserDetails.PlayerMoved = true;
        }
    }

    /// <summary>
    /// A shield blocks every kill except one caused by the timer. Otherwise the kill event fires
    /// before Despawn, so listeners still see a live Player.
    /// </summary>
    public void Kill(bool killedByTime)
    {
        if (IsShielded && !killedByTime)
            return;

        if (OnPlayerKilled != null)
            OnPlayerKilled(this);

        if (UserDetails.AudioOn && onKillAudioClip)
            AudioSource.PlayClipAtPoint(onKillAudioClip, Vector3.zero);

        MusicManager mm = MusicManager.Instance;
        if (mm != null)
            mm.StopPowerUp();

        ScreenShake.Shake(0.85f, 0.35f);

        CanMove = false;
        Despawn();
    }

    /// <summary>
    /// Used only while waiting for the first move: any recognised direction ends the wait and
    /// raises OnPlayerReceivedInput.
    /// </summary>
    private void CheckForInput()
    {
        UpdateInput();

        WaitingForInput = inputDirection == eDirection.None;
        UserDetails.PlayerMoved = !WaitingForInput;

        if (!WaitingForInput && OnPlayerReceivedInput!=null)
            OnPlayerReceivedInput(this);
    }

    private void UpdateInputKeyboard()
    {
        if (Input.GetKeyDown(KeyCode.W) || Input.GetKeyDown(KeyCode.UpArrow)) inputDirection = eDirection.North;
        else if (Input.GetKeyDown(KeyCode.D) || Input.GetKeyDown(KeyCode.RightArrow)) inputDirection = eDirection.East;
        else if (Input.GetKeyDown(KeyCode.S) || Input.GetKeyDown(KeyCode.DownArrow)) inputDirection = eDirection.South;
        else if (Input.GetKeyDown(KeyCode.A) || Input.GetKeyDown(KeyCode.LeftArrow)) inputDirection = eDirection.West;
    }

    /// <summary>
    /// A gesture is read on release, or once held longer than 0.25 s, and only if it has moved at
    /// least inputMinLength from its start. After a read the start point moves to the current
    /// position, so one long drag can produce several turns.
    /// </summary>
    private void UpdateInput()
    {
        if (Input.GetMouseButtonDown(0))
        {
            this.initialInputPosition = Input.mousePosition;
            this.inputDuration = 0f;
        }
        else if (Input.GetMouseButton(0))
        {
            this.inputDuration += Time.deltaTime;
        }
        else
        {
            this.inputDuration = 0f;
        }

        // If a held drag is still too short, the early return leaves inputDuration running, so the
        // check repeats every frame until the drag is long enough or the button is released.
        if (Input.GetMouseButtonUp(0) || inputDuration > 0.25f)
        {
            Vector2 newPosition = Input.mousePosition;
            Vector2 dragLength = (newPosition - initialInputPosition);

            if (dragLength.sqrMagnitude < inputMinLength * inputMinLength)
                return;

            this.inputDuration = 0f;
            initialInputPosition = newPosition;

            // angle is the unsigned angle from straight up, and the sign of x picks the side; e.g.
            // a drag of (-100, 50) gives about 63 degrees, so West, while (100, -50) gives about
            // 117, so East.
            float angle = 180f - Vector2.Angle(Vector2.down, dragLength);
            if (dragLength.x < 0f)
                inputDirection = angle < 90f ? eDirection.West : eDirection.South;
            else
                inputDirection = angle < 90f ? eDirection.North : eDirection.East;
        }
    }

    /// <summary>
    /// Moves the player this frame's distance along path, first switching to a path in the
    /// requested direction when the turn is allowed, then updates LevelPosition from the new
    /// position.
    /// </summary>
    private void UpdateMovement()
    {
        var level = LevelController.Instance;
        if (level == null || level.CurrentLevel == null)
            return;

        //Turn in new direction
        if (movingDirection != inputDirection)
        {
            //Try to create new path for requested direction
            var newPath = Pathfinding.Instance.PathInDirection(this.LevelPosition, this.inputDirection);
            // A path needs at least two nodes to be adopted; otherwise the request stays pending
            // and is retried each frame while movingDirection still differs from inputDirection.
            if (newPath.Length > 1)
            {
                //If player is entering tile with cross-section, turn immediately because we are not traveling from the previous tile
                var vec = level.GetLevelPosition(newPath[0]) - transform.localPosition;
                bool entering_new_tile = vec.sqrMagnitude <= turnTolerance * turnTolerance;

                //Check if heading in correct direction to apply to new path
                if (Vector3.Dot(vec, Pathfinding.DirectionVector(this.movingDirection)) >= 0
                    || entering_new_tile)
                {
                    this.path = newPath;
                    this.pathIndex = 0;
                    // Clearing the flag stops the refresh block below from overwriting the path
                    // just chosen.
                    this.forceRefreshPath = false;

                    //Check if first node should be done
                    vec = level.GetLevelPosition(path[1]) - transform.localPosition;
                    // If the player has already passed newPath[0] along the old heading, path[1]
                    // lies behind that heading and the player heads straight for path[1] instead
                    // of stepping back to node 0.
                    if (Vector3.Dot(vec, Pathfinding.DirectionVector(movingDirection)) < 0)
                        this.pathIndex = 1;

                    this.movingDirection = this.inputDirection;
                }
            }
        }

        // Rebuilds the path from the current tile in the current direction and aims at index 1
        // when there is more than one node, skipping node 0.
        if (this.forceRefreshPath)
        {
            this.forceRefreshPath = false;
            path = Pathfinding.Instance.PathInDirection(this.LevelPosition, this.movingDirection);
            pathIndex = path.Length > 1 ? 1 : 0;
        }

        //Update movement 
        if (this.pathIndex < this.path.Length)
        {
            //Speed    
            float speed = movementSpeed * Time.deltaTime;

            Vector3 sourcePos = transform.localPosition;
            Vector3 levelPos = level.GetLevelPosition(path[pathIndex]);
            // The floor of 0.001 keeps the Lerp factor below from dividing by zero when the player
            // already stands on the node.
            float distanceToNode = Mathf.Max(0.001f, Vector3.Distance(sourcePos, levelPos));

            //Speed Up
            if (powerupType == Powerup.ePowerupType.Speed)
                speed += this.movementSpeed * 0.5f * Time.deltaTime;

            //Continue to next node if overflowing speed underflows
            while (distanceToNode <= speed)
            {
                // Each pass spends the distance to the reached node and moves on; e.g. with 0.1 to
                // spend and nodes 0.03 and then 0.5 away, the player ends 0.07 along the second
                // leg, a Lerp factor of 0.14.
                speed -= distanceToNode;
                sourcePos = levelPos;

                this.pathIndex++;
                if (this.pathIndex < this.path.Length)
                {
                    levelPos = level.GetLevelPosition(path[pathIndex]);
                    distanceToNode = Vector3.Distance(sourcePos, levelPos);

                    // movingDirection follows the path around corners; it is measured from
                    // LevelPosition, which is only updated after this loop.
                    this.movingDirection = Pathfinding.Instance.Direction(this.LevelPosition, this.path[pathIndex]);
                }
                else
                {
                    // At the path's end no distance is left, so the Lerp below places the player
                    // exactly on the last node.
                    speed = 0;
                    break;
                }
            }

            //No more nodes left to process --> lerp between sourcePos and path end
            transform.localPosition = Vector3.Lerp(sourcePos, levelPos, speed / distanceToNode);
        }

        // Maps the new position back to a tile index, and each change of tile is touched once,
        // here.
        int pos = level.GetPosition(transform.localPosition);
        if (LevelPosition != pos)
        {
            LevelPosition = pos;
            level.TouchTile(LevelPosition);
        }
    }

    /// <summary>
    /// Reactivates the player and clears both directions and the path, so it stays on the
    /// destination tile until new input arrives.
    /// </summary>
    private void OnTeleportJumpEnd()
    {
        teleporting = false;
        base.gameObject.SetActive(true);

        inputDirection = eDirection.None;
        movingDirection = eDirection.None;
        path = new int[0];
    }

    /// <summary>
    /// After 0.05 s the player is hidden and moved, along with its LevelPosition, to tilePosition;
    /// at 0.5 s OnTeleportJumpEnd shows it again. Both delays are measured from this call.
    /// </summary>
    public void OnTeleportJumpBegin(int tilePosition)
    {
        teleporting = true;
        Timer.In(0.05f, () =>
        {
            gameObject.SetActive(false);
            transform.localPosition = LevelController.Instance.GetLevelPosition(tilePosition);
            LevelPosition = tilePosition;

            MusicManager mm = MusicManager.Instance;
            if (mm != null)
                mm.PlayTeleport();
        });

        Timer.In(0.5f, OnTeleportJumpEnd);
    }

    /// <summary>
    /// Clears the powerup type, its timer, the icon sprite and any attached particle effect; it
    /// runs before each new powerup and at round end.
    /// </summary>
    public void ResetPowerup()
    {
        this.powerupType = Powerup.ePowerupType.None;
        this.powerupTimer = 0f;

        if (this.powerup)
            this.powerup.gameObject.SetActive(false);

        if (this.powerupEffect)
        {
            Destroy(this.powerupEffect);
            this.powerupEffect = null;
        }
    }

    //Events

    //Round
    private void OnRoundBegin()
    {
        CanMove = true;
    }
    private void OnRoundEnd()
    {
        CanMove = false;
        WaitingForInput = false;
        ResetPowerup();
        UserDetails.PlayerMoved = false;
    }

    //Movable tile
    private void OnMovableTileStateChange(LevelMovableTile tile)
    {
        // A movable tile going out under the player kills it (a shield blocks this); any other
        // tile change only marks the path for rebuilding, since the route ahead may differ.
        if (tile.LevelPosition == LevelPosition && tile.IsOut)
            Kill(false);
        else
            forceRefreshPath = true;
    }

    //Powerups
    private void OnPowerupCollected(Powerup powerup)
    {
        // A collected powerup replaces the current one: ResetPowerup clears the old state, then
        // the icon, type, timer and effect are set up for the new type.
        if (powerup.PowerupType == Powerup.ePowerupType.None)
            return;

        ResetPowerup();

        if (this.powerup)
        {
            Powerup.SetPowerupSprite(this.powerup, powerup.PowerupType);
            this.powerup.gameObject.SetActive(true);
        }

        this.powerupType = powerup.PowerupType;
        this.powerupTimer = Powerup.GetPowerupDuration(powerup.PowerupType);

        if (this.powerupEffect)
        {
            Destroy(this.powerupEffect);
            this.powerupEffect = null;
        }

        // The effect prefab is looked up by the enum name under PowerupEffects, so a type with no
        // matching prefab gets no effect.
        ParticleSystem ps = Resources.Load<ParticleSystem>("PowerupEffects/" + powerup.PowerupType.ToString());
        if (ps)
        {
            // Parenting to the player keeps the effect on it, and ResetPowerup or the player's
            // destruction removes it.
            this.powerupEffect = Instantiate(ps, transform, true).gameObject;
            this.powerupEffect.transform.localPosition = Vector3.zero;
        }
    }

    /// <summary>
    /// Grants a shield outside the collected-powerup event; unlike OnPowerupCollected it raises
    /// OnShieldApplied and loads no particle effect.
    /// </summary>
    public void ApplyShieldPowerUp()
    {
        ResetPowerup();

        if (OnShieldApplied != null)
            OnShieldApplied();

        //Set powerup UI visual
        if (this.powerup)
        {
            Powerup.SetPowerupSprite(this.powerup, Powerup.ePowerupType.Shield);
            this.powerup.gameObject.SetActive(true);
        }

        //Apply powerup
        this.powerupType = Powerup.ePowerupType.Shield;
        this.powerupTimer = Powerup.GetPowerupDuration(this.powerupType);
    }

    void Awake()
    {
        // Without a GameManager the player can move at once; with one, movement waits for
        // OnRoundBegin.
        CanMove = GameManager.Instance == null;
        this.inputDirection = this.movingDirection = eDirection.None;

        CharacterManager cm = CharacterManager.Instance;
        if (cm != null)
        {
            switch (cm.CurrentBonus)
            {
                case CharacterManager.CharacterBonus.SlowMo:
                    movementSpeed *= slowMoModifier;
                    break;

                case CharacterManager.CharacterBonus.SpeedUp:
                    movementSpeed *= speedUpModifier;
                    break;
            }
        }

        // These static subscriptions are matched in OnDestroy; without that, the events would keep
        // calling into a destroyed instance.
        GameManager.OnRoundBegin += OnRoundBegin;
        GameManager.OnRoundEnd += OnRoundEnd;
        LevelMovableTile.OnMovableTileStateChange += OnMovableTileStateChange;

        Powerup.OnPowerupCollected += OnPowerupCollected;
    }

    void OnDestroy()
    {
        // Stopping the sprite and shadow tweens keeps a spawn tween from calling OnSpawnComplete
        // on a destroyed player.
        Go.killAllTweensWithTarget(this.sprite);
        Go.killAllTweensWithTarget(this.shadow);

        GameManager.OnRoundBegin -= OnRoundBegin;
        GameManager.OnRoundEnd -= OnRoundEnd;
        LevelMovableTile.OnMovableTileStateChange -= OnMovableTileStateChange;

        Powerup.OnPowerupCollected -= OnPowerupCollected;
    }
	
	void Update()
    {
        //Update powerup timer
        if (powerupType != Powerup.ePowerupType.None)
        {
            // The countdown runs before the menu checks return, so the powerup keeps expiring even
            // while play is not active.
            powerupTimer -= Time.deltaTime;
            if (powerupTimer < 0f)
            {
                ResetPowerup();
            }
        }

        //Validate menu state
        if (MenuManager.Instance != null)
        {
            if (MenuManager.Instance.MenuState != MenuManager.State.InGame_Active)
                return;

            if (MenuManager.Instance.GamePaused)
                return;
        }

        //Have to wait for first player input before revealing level
        if (WaitingForInput)
        {
            CheckForInput();
            return;
        }

        //Validate can move
        if (!CanMove)
            return;

        //Update movement / input
        UpdateInput();
        // UpdateInput runs first, so a gesture read this frame can turn the player in the same
        // frame.
        UpdateMovement();
	}

    GameObject ILevelPosition.gameObject { get { return this.gameObject; } }
}
