using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

// Handles the physics response to objects being in the water
[LinkedDocumentation("https://docs.example/linked/water-zone")]
[RequireComponent(typeof(Zone))]
public class WaterZone : MonoBehaviour
{
    // Time you have to re-enter the water to cancel the exit water impact force
    private const float LEAVE_WATER_IMPACT_RESET_TIME = 0.25f;


    // Acceptable distance to the target water height before stopping
    private const float HEIGHT_REACHED_THRESHOLD = 0.1f;

    // Height change speed multiplier applied when players are ahead of the water
    private const float PLAYERS_AHEAD_SPEED_MULTIPLIER = 5f;


    // Tap into water events (entered,left)
    public EventHandler<ZoneEventArguments> PlayerEnteredWater;
    public EventHandler<ZoneEventArguments> PlayerLeftWater;
    private Zone zone;

    [SerializeField]
    [Tooltip("Whether the height change should be eased or linear")]
    private bool easeHeightChange = true;

    [SerializeField]
    [Tooltip("Whether this water zone should apply water forces (should be un-ticked on lava)")]
    private bool applyWaterForces = true;

    private bool changingHeight;
    private float newRequiredHeight;
    private float heightChangeStartTime;
    private float changeHeightTime;

    [SerializeField]
    [Tooltip("The speed at which water changes height")]
    private float changeHeightSpeed = 1.0f;

    private BoxCollider2D boxCollider;

    [Serializable]
    public struct WaterHeightRecord
    {
        public int Index;
        public float Height;
    }

    [SerializeField]
    [Tooltip("The various heights that this water zone can change too when triggered")]
    private List<WaterHeightRecord> waterHeights = new List<WaterHeightRecord>();

    [SerializeField]
    [Tooltip("All objects that should be locked to the height of this object")]
    private List<GameObject> lockedHeightObjects = new List<GameObject>();
    private Dictionary<GameObject, float> lockedHeightObjectDist;

    [SerializeField]
    [Tooltip("If not -1, water will immediatly start rising to this height marker")]
    private int immediateRiseWaterIndex = -1;

    // Two lists for storing players when they should receive impact force, and keeping track of when they leave the water
    private List<PlayerData> impactForcePlayers = new List<PlayerData>();
    private List<PlayerData> recentlyLeftWaterPlayers = new List<PlayerData>();

    // Various water effects
    private WaterEffects effects;

    // Store buoyant objects
    private static List<BuoyantObject> buoyantObjects = new List<BuoyantObject>();

    // Store surface floating powered up players (jump twice) until they get bored and flop into the water
    // Store as dictionary for each surface time record
    private Dictionary<PlayerData, float> surfaceFloatingPlayers = new Dictionary<PlayerData, float>();

    public static List<BuoyantObject> BuoyantObjects
    {
        get { return buoyantObjects; }
    }

    public bool ApplyWaterForces
    {
        get { return applyWaterForces; }
    }

    public float ChangeHeightSpeed
    {
        get { return changeHeightSpeed; }
        set { changeHeightSpeed = value; }
    }

    public List<WaterHeightRecord> WaterHeights
    {
        get { return waterHeights; }
    }

    public bool IsPolygonWater { get; private set; }

    public float CurrentHeight
    {
        // Derived from the zone's edges rather than the collider, so a resize only shows here once
        // the zone's bounds have been refreshed.
        get { return zone.TopY - zone.BottomY; }
    }

    public bool WaterRising { get; private set; }

    public bool WaterFalling { get; private set; }

    public float WaterSurfaceY
    {
        get
        {
            Bounds bounds = Bounds;
            return bounds.center.y + Bounds.extents.y;
        }
    }

    public Bounds Bounds { get; private set; }

    public void ChangeWaterHeight(float newHeight)
    {
        if (IsPolygonWater)
        {
            Debug.LogError("Attempt to change height of polygon water, not allowed");
            return;
        }
        newRequiredHeight = newHeight;
        changingHeight = true;

        heightChangeStartTime = Time.fixedTime;
        // Duration used by the eased change: going from height 2 to 5 at speed 1 gives 3 seconds.
        changeHeightTime = Mathf.Abs(newHeight - CurrentHeight) / changeHeightSpeed;
        // When the target equals the current height neither flag is set, and the next fixed step
        // ends the change because it is within the threshold.
        if (newRequiredHeight > CurrentHeight)
        {
            WaterRising = true;
            WaterFalling = false;
        }
        else if (newRequiredHeight < CurrentHeight)
        {
            WaterFalling = true;
            WaterRising = false;
        }
    }

    public void ChangeWaterHeight(int heightRecordIndex)
    {
        // An index with no record resolves to the current height, so this call then changes
        // nothing.
        ChangeWaterHeight(GetHeightFromIndex(heightRecordIndex));
    }

    public void SetWaterHeight(int heightRecordIndex, bool retainCurrentTarget, bool ignoreIfLower)
    {
        float height = GetHeightFromIndex(heightRecordIndex);

        // Only set water height if high enough first
        if (ignoreIfLower && CurrentHeight < height && immediateRiseWaterIndex < 0)
        {
            return;
        }

        SetWaterHeight(height);

        // Refresh the zone so that CurrentHeight, read just below, sees the new size.
        zone.UpdateBounds();

        if (!retainCurrentTarget)
        {
            // Making the target the current height ends any running change on the next fixed step.
            newRequiredHeight = CurrentHeight;
        }
    }

    public static void RegisterBuoyantObject(BuoyantObject obj)
    {
        // One list is shared by every water zone; each zone only acts on objects whose position it
        // contains.
        buoyantObjects.Add(obj);
    }

    public static void DeregisterBuoyantObjects(BuoyantObject obj)
    {
        buoyantObjects.Remove(obj);
    }

    private void Start()
    {
        zone = GetComponent<Zone>();
        boxCollider = GetComponent<BoxCollider2D>();
        Bounds = boxCollider != null ? boxCollider.bounds : GetComponent<Collider2D>().bounds;
        effects = GetComponent<WaterEffects>();

        // Water without a BoxCollider2D counts as polygon water and refuses height changes.
        IsPolygonWater = boxCollider == null;

        // Register level zone events
        zone.ZoneEntered.AddListener(WaterEnteredCallback);

        zone.ZoneExited.AddListener(WaterLeftCallback);

        // Cache locked height object distance
        lockedHeightObjectDist = lockedHeightObjects.ToDictionary(g => g, g => g.transform.position.y - WaterSurfaceY);

        // Only indices above 0 start a rise here; 0 and the default -1 leave the water as placed.
        if (immediateRiseWaterIndex > 0)
        {
            ChangeWaterHeight(immediateRiseWaterIndex);
        }
    }

    private void WaterEnteredCallback(object data)
    {
        ZoneEventArguments args = (ZoneEventArguments)data;

        // Broadcast entered event
        if (PlayerEnteredWater != null)
        {
            PlayerEnteredWater(this, args);
        }

        // Set last water zone (unless applyWaterForces false, which is for lava volumes)
        if (applyWaterForces)
        {
            // Zones without water forces never become a player's last water zone.
            args.Player.MovementData.WaterzoneState.SetLastWaterZone(this);
        }

        // Add bounce impact force to player if theere hasn't been a recent LeftWater event
        if (!impactForcePlayers.Contains(args.Player) && !recentlyLeftWaterPlayers.Contains(args.Player))
        {
            impactForcePlayers.Add(args.Player);
        }
    }

    private void WaterLeftCallback(object data)
    {
        ZoneEventArguments args = (ZoneEventArguments)data;

        if (PlayerLeftWater != null)
        {
            PlayerLeftWater(this, args);
        }

        impactForcePlayers.Remove(args.Player);

        // Add to recent left list, to ensure no immediate entered event happens due to collider checks
        recentlyLeftWaterPlayers.Add(args.Player);

        args.Player.MovementData.WaterzoneState.SetLeftWater();

        // Each leave adds its own entry, and this removes one entry after 0.25 seconds.
        LifetimeManager.Instance.DelayedCallback(LEAVE_WATER_IMPACT_RESET_TIME, () => recentlyLeftWaterPlayers.Remove(args.Player));
    }

    private void FixedUpdate()
    {
        UpdateWaterHeight();

        if (applyWaterForces)
        {
            // Buoyant objects still float in zones that apply no player forces.
            ApplyPlayerForces();
        }

        ApplyBuoyantObjectForces();
    }

    private void ApplyPlayerForces()
    {
        // In merged mode, apply dragged push behaviour between both players
        if (zone.OccupyingPlayers.Count == 2 && PlayerInfo.Instance.PlayersMerged)
        {
            ApplyMergedDragForce();
        }
        else
        {
            ApplyPlayerSurfaceBounceForces();
            ApplyPlayerTrampolineFloatForces();
            ApplyPlayerBuoyancyDragForces();
        }
    }

    private void ApplyPlayerTrampolineFloatForces()
    {
        foreach (PlayerData player in PlayerInfo.Instance.Players)
        {
            // Check player is within water X bounds
            if (player.Transform.position.x > Bounds.center.x - Bounds.extents.x
                && player.Transform.position.x < Bounds.center.x + Bounds.extents.x
                && player.State.Trampoline)
            {
                // Check player is in water and within Y bounds of water surface
                float playerHeightDiff = WaterSurfaceY - player.Transform.position.y;
                if (Mathf.Abs(playerHeightDiff) < 2f)
                {
                    // Track how long player has been at the surface
                    if (surfaceFloatingPlayers.ContainsKey(player))
                    {
                        // Counts the surface time down; inside FixedUpdate Time.deltaTime equals
                        // the fixed step.
                        surfaceFloatingPlayers[player] -= Time.deltaTime;
                    }
                    else
                    {
                        surfaceFloatingPlayers[player] = player.MovementData.MovementParameters.water.TrampolineFloatSurfaceTime;
                    }

                    if (surfaceFloatingPlayers[player] > 0)
                    {
                        // Move player towards water surface (smoothly), but drop off as the player tires
                        var surfaceVelocityScale = Mathfx.Coserp(1f, 0f,
                            Mathf.InverseLerp(player.MovementData.MovementParameters.water.TrampolineFloatSurfaceTime, 0,
                                surfaceFloatingPlayers[player]));
                        // The clamp makes this push only upward and only below the surface: 0.5
                        // units under at full scale gives a force of 40.
                        player.PhysicsData.AddForce(Vector2.up * 80 *
                                                    Mathf.Clamp(playerHeightDiff, 0, float.MaxValue) *
                                                    surfaceVelocityScale);
                    }

                    // Skip normal behaviour
                    continue;
                }
            }
            surfaceFloatingPlayers.Remove(player);
        }
    }

    private void ApplyPlayerBuoyancyDragForces()
    {
        for (int i = 0; i < zone.OccupyingPlayers.Count; i++)
        {
            PlayerData player = zone.OccupyingPlayers[i];
            // Buoyancy and drag apply only within one second of the last jump and while the player
            // is not at the surface.
            if (Time.time - player.MovementData.JumpController.LastJumpTime < 1.0f && !player.MovementData.WaterzoneState.AtSurface)
            {
                float buoyancy = player.MovementData.MovementParameters.water.Buoyancy;
                player.PhysicsData.AddForce(Vector2.up * buoyancy);

                // Provide some drag force to slow player down as time goes on
                player.PhysicsData.AddForce(-player.PhysicsData.Velocity * player.MovementData.MovementParameters.water.WaterDrag);
            }
        }
    }

    private void ApplyMergedDragForce()
    {
        // Dragged merge force
        Vector2 delta = (Vector2)(PlayerInfo.Instance.PlayerOneData.Transform.position - PlayerInfo.Instance.PlayerTwoData.Transform.position);
        // Unit vector perpendicular to the line between the two players.
        Vector2 perpendicular = new Vector2(-delta.y, delta.x).normalized;
        Vector2 mergedVelocity = PlayerInfo.Instance.PlayerVelocity;
        float dot = Vector2.Dot(perpendicular, mergedVelocity);
        // Opposes the merged velocity across that line at 50 per unit of speed: players side by
        // side horizontally and moving down at 2 each get 100 upward.
        Vector2 mergeWaterForce = perpendicular * -dot * 50f;
        PlayerInfo.Instance.PlayerOneData.PhysicsData.AddForce(mergeWaterForce);
        PlayerInfo.Instance.PlayerTwoData.PhysicsData.AddForce(mergeWaterForce);
    }

    private void ApplyPlayerSurfaceBounceForces()
    {
        for (int i = 0; i < impactForcePlayers.Count; i++)
        {
            PlayerData playerData = impactForcePlayers[i];

            // Player gets bounce force
            float xVelocity;

            Vector2 velocity = playerData.PhysicsData.Velocity;
            // Only horizontal speed decides the bounce, and trampoline players use their own
            // threshold.
            xVelocity = Mathf.Abs(velocity.x);
            // Check player velocity is high enough to trigger bounce
            if (playerData.State.Trampoline &&
                    xVelocity >= playerData.MovementData.MovementParameters.water.WaterTrampolineHorizontalBounceSpeed ||
                !playerData.State.Trampoline &&
                    xVelocity >= playerData.MovementData.MovementParameters.water.WaterHorizontalBounceSpeed)
            {
                // Reflect player velocity off plane to get new player velocity
                Vector2 newPlayerVelocity = Vector2.Reflect(playerData.PhysicsData.Velocity, Vector2.up);

                // Slow player horizontal velocity upon enter
                float waterHorizSlow = !playerData.State.Trampoline
                    ? playerData.MovementData.MovementParameters.water.BounceLostHorizontalVelocity
                    : playerData.MovementData.MovementParameters.water.BounceTrampolineLostHorizontalVelocity;
                // Takes a fixed amount off the speed and keeps the direction: (6, 8) with a loss
                // of 2 becomes (4.8, 6.4).
                newPlayerVelocity = newPlayerVelocity.normalized * (newPlayerVelocity.magnitude - waterHorizSlow);

                playerData.PhysicsData.SetVelocity(newPlayerVelocity);
            }
            else if (playerData.State.Trampoline)
            {
                // Scales vertical speed by one minus the dampen factor: -8 with a factor of 0.25
                // becomes -6.
                playerData.PhysicsData.SetVerticalVelocity(playerData.PhysicsData.Velocity.y -
                                                          (playerData.PhysicsData.Velocity.y) *
                                                          playerData.MovementData.MovementParameters.water.TrampolineVerticalImpactDampen);
            }
        }
        // Each queued impact is applied on one fixed step only.
        impactForcePlayers.Clear();
    }

    private void ApplyBuoyantObjectForces()
    {
        for (int i = 0; i < buoyantObjects.Count; i++)
        {
            // Check if object is in water
            BuoyantObject buoyantObject = buoyantObjects[i];
            if (zone.ContainsPoint(buoyantObject.transform.position))
            {
                float heightDiff = zone.TopY - buoyantObject.transform.position.y;
                // The force grows with depth below the top: buoyancy 3 at 2 units deep gives 6
                // upward.
                Vector2 buoyantForce = Vector2.up * buoyantObject.Buoyancy * heightDiff;
                buoyantObject.Body.AddForce(buoyantForce);

                if (effects != null)
                {
                    // A splash is spawned on every fixed step that the object is inside.
                    effects.CreateSplashArea(buoyantObject.transform.position.x, 45, -0.2f, 0.2f);
                }

                // Add drag force from water
                buoyantObject.Body.AddForce(-buoyantObject.Body.velocity * buoyantObject.Drag);

                // Add rotation torque to have buoyant object in flat level with water
                float currentAngleDiff = Mathf.DeltaAngle(buoyantObject.transform.eulerAngles.z, 0);
                buoyantObject.Body.AddTorque(currentAngleDiff * buoyantObject.StabiliseForce);

                // Add drag to counter-acct for spin
                buoyantObject.Body.AddTorque(-buoyantObject.Body.angularVelocity * buoyantObject.AngularDrag);

                // Tell buoyant object that it's now in water
                buoyantObject.SetInWater();
            }
        }
    }

    private void UpdateWaterHeight()
    {
        // The height does not move while the game is paused.
        if (changingHeight && !PauseControl.Instance.IsPaused)
        {
            // Getting within 0.1 of the target counts as reached and clears both direction flags.
            if (Mathf.Abs(newRequiredHeight - CurrentHeight) < HEIGHT_REACHED_THRESHOLD)
            {
                changingHeight = WaterRising = WaterFalling = false;
            }
            else
            {
                float newHeight;
                if (easeHeightChange)
                {
                    // Ease towards target height.
                    float heightProgress = (Time.fixedTime - heightChangeStartTime) / changeHeightTime;
                    // The factor is 0.2p² − 0.005p, where p is the share of changeHeightTime
                    // elapsed, and it is lerped from the current height on every step. Mathf.Lerp
                    // clamps it, so below p 0.025 nothing moves, at p 1 the water covers 19.5% of
                    // the remaining gap, and near p 2.25 it reaches the target.
                    float coserpProgress = heightProgress * (-0.005f + 0.2f * heightProgress);
                    newHeight = Mathf.Lerp(CurrentHeight, newRequiredHeight, coserpProgress);
                }
                else
                {
                    // First get the base height change speed
                    float baseHeightChangeSpeed = changeHeightSpeed;

                    // If player at lowest height, effective height change speed speeds up
                    int playersCurrentHeightIndex = GetPlayersCurrentHeightIndex();
                    int lavaHeightIndex = GetLaveHeightIndex();
                    // The water moves five times faster once both players are above a record at
                    // least one index past the one the water has passed.
                    if (playersCurrentHeightIndex - 1 >= lavaHeightIndex)
                    {
                        baseHeightChangeSpeed *= PLAYERS_AHEAD_SPEED_MULTIPLIER;
                    }

                    // Linearly move towards target height.
                    float direction = Mathf.Sign(newRequiredHeight - CurrentHeight);
                    newHeight = CurrentHeight + direction * baseHeightChangeSpeed * Time.deltaTime;
                    // Stops on the target instead of overshooting; this relies on the direction
                    // flags set when the change began.
                    if (WaterRising && newHeight > newRequiredHeight || WaterFalling && newHeight < newRequiredHeight)
                    {
                        newHeight = newRequiredHeight;
                    }
                }

                SetWaterHeight(newHeight);

                // Update any height locked objects
                foreach (KeyValuePair<GameObject, float> lockedHeightObj in lockedHeightObjectDist)
                {
                    Vector3 objPos = lockedHeightObj.Key.transform.position;
                    objPos.y = lockedHeightObj.Value + WaterSurfaceY;
                    lockedHeightObj.Key.transform.position = objPos;
                }
            }
        }
    }

    private float GetHeightFromIndex(int index)
    {
        foreach (WaterHeightRecord waterHeightRecord in waterHeights)
        {
            if (waterHeightRecord.Index == index)
            {
                return waterHeightRecord.Height;
            }
        }

        return CurrentHeight;
    }

    private void SetWaterHeight(float newHeight)
    {
        Vector2 size = boxCollider.size;
        float previousHeight = size.y;
        size.y = newHeight;
        boxCollider.size = size;
        Vector3 pos = transform.position;
        // Moving up by half the size change keeps the bottom edge still at unit scale: a height
        // change from 4 to 6 lifts the centre by 1 and the top by 2.
        pos.y += (size.y - previousHeight) / 2;
        transform.position = pos;

        Bounds = boxCollider.bounds;
    }

    // Get the latest height index that players are at
    private int GetPlayersCurrentHeightIndex()
    {
        // Scanning from the end assumes the records are listed from lowest to highest. Both
        // players must be above a record, otherwise this returns 0.
        for (int i = waterHeights.Count-1; i >= 0; i--)
        {
            // Calculate the y position of the height record
            WaterHeightRecord heightRecord = waterHeights[i];
            float heightRecordYPos = heightRecord.Height + transform.position.y;

            // If the players are higher than this position, they're ahead and speed up the water
            if (PlayerInfo.Instance.PlayerOneData.Transform.position.y > heightRecordYPos
                && PlayerInfo.Instance.PlayerTwoData.Transform.position.y > heightRecordYPos)
            {
                return waterHeights[i].Index;
            }
        }

        return 0;
    }

    // Get the index of the height record that is closest to and lower than water, and as such is the height of the lava
    private int GetLaveHeightIndex()
    {
        // Same ordering assumption; returns the highest record below the current water height, or
        // 0.
        for (int i = waterHeights.Count - 1; i >= 0; i--)
        {
            // Get the height of the height record
            WaterHeightRecord heightRecord = waterHeights[i];
            float heightRecordYPos = heightRecord.Height;

            // If the water is higher than this record, this is the current lava height
            if (CurrentHeight > heightRecordYPos)
            {
                return waterHeights[i].Index;
            }
        }

        return 0;
    }
}
