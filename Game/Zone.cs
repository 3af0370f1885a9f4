using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A class that forms a Zone with which the player can interact in a variety of ways
/// </summary>
[LinkedDocumentation("https://docs.example/zones")]
[RequireComponent(typeof(Collider2D))]
public class Zone : MonoBehaviour
{
    [SerializeField]
    [Tooltip("The zone group of this zone (optional)")]
    private string zoneGroup = null;

    [SerializeField]
    [Tooltip("Whether this zone is currently active")]
    private bool zoneActive = true;

    /// <summary>
    /// Both events broadcast a ZoneEventArguments, and listeners cast to that type.
    /// </summary>
    public readonly EventBroadcaster ZoneEntered = new EventBroadcaster();
    public readonly EventBroadcaster ZoneExited = new EventBroadcaster();

    // The bounds of this zone
    private Bounds zoneBounds;
    
    // The collider described
    private Collider2D collider;

    // Cached player information
    private PlayerInfo playerInfo;

    // Cached combined distance
    private float activeDistance;

    // The list of players in this zone
    private List<PlayerData> occupyingPlayers = new List<PlayerData>();

    public bool ZoneActive
    {
        get
        {
            return zoneActive;
        }

        set
        {
            zoneActive = value;
            if (!zoneActive)
            {
                // NotifyPlayerLeaving removes the player from the list on each pass, so the loop
                // ends. Every occupant gets an exit event and a matching ZoneManager decrement.
                while (occupyingPlayers.Count > 0)
                {
                    NotifyPlayerLeaving(occupyingPlayers[0]);
                }
            }
        }
    }

    public string ZoneGroup
    {
        get { return zoneGroup; }
    }

    /// <summary>
    /// These edges come from zoneBounds, which Update refreshes from the collider every frame.
    /// </summary>
    public float TopY
    {
        get { return zoneBounds.center.y + zoneBounds.extents.y; }
    }
    public float BottomY
    {
        get { return zoneBounds.center.y - zoneBounds.extents.y; }
    }
    public float LeftX
    {
        get { return zoneBounds.center.x - zoneBounds.extents.x; }
    }
    public float RightX
    {
        get { return zoneBounds.center.x + zoneBounds.extents.x; }
    }

    public Bounds Bounds
    {
        get { return zoneBounds; }
    }

    public List<PlayerData> OccupyingPlayers
    {
        get { return occupyingPlayers; }
    }

    /// <returns>true if this zone turns out to be a polygon type zone. False if a square</returns>
    public bool IsPolygonZone { get; private set; }

    /// <summary>
    /// Count == 2 relies on each player being in the list at most once. UpdatePlayerBounds only
    /// adds a player who is not already present.
    /// </summary>
    public bool BothPlayersInZone
    {
        get
        {
            return occupyingPlayers.Count == 2;
        }
    }

    public bool EitherPlayerInZone
    {
        get
        {
            return occupyingPlayers.Count > 0;
        }
    }

    public bool PlayerInZone(PlayerData player)
    {
        return occupyingPlayers.Contains(player);
    }

    /// <summary>
    /// Determines if the input point is within the bounds of our collider
    /// </summary>
    /// <param name="point">World point to check against</param>
    /// <returns>True if the input screen point is within our zone</returns>
    public bool ContainsPoint(Vector2 point)
    {
        // The collider is null before Awake, so this returns false until then.
        return collider != null && collider.OverlapPoint(point);
    }

    public void UpdateBounds()
    {
        // This replaces the bounds worked out in Awake, including the extended z extent and the
        // box-based bounds, with the collider's current bounds.
        zoneBounds = collider.bounds;
    }
    
    /// <summary>
    /// Awake is called when the script instance is being loaded
    /// </summary>
	private void Awake()
    {
        collider = GetComponent<Collider2D>();
        zoneBounds = collider.bounds;
        // The collider is forced to be a trigger so the zone never physically blocks players.
        collider.isTrigger = true;

        // Set the z extents to be infinite
        Vector3 infiniteZ = zoneBounds.extents;
        // The z extent is pushed to float.MaxValue so a point at any depth lies inside on z.
        infiniteZ.z = float.MaxValue;
        zoneBounds.extents = infiniteZ;

        // Look for a box collider specifically
        var box = collider as BoxCollider2D;
        // For boxes, the bounds are the transform position plus the offset, sized by the box's own
        // size. Transform scale and rotation are not applied.
        if (box != null)
        {
            // Change the collider bounds to be that of the offset and scaled bounds
            zoneBounds = new Bounds(transform.position + (Vector3)box.offset, box.size);
        }
        else
        {
            // Every collider that is not a box counts as a polygon zone.
            IsPolygonZone = true;
        }

        // Work out our active distance from the left-middle-right of the zone
        activeDistance = zoneBounds.size.x * 8f;
    }

    /// <summary>
    /// Called on the first frame that this script will run
    /// </summary>
    private void Start()
    {
        // Cache player information for zone bound checking
        playerInfo = PlayerInfo.Instance;
    }

    /// <summary>
    /// Update is called once per frame
    /// </summary>
	private void Update()
    {
        // The bounds are refreshed every frame so a moving zone's edges stay current.
        UpdateBounds();

        // Ensure we are active
        if (zoneActive)
        {
            // Check player bounds
            if (playerInfo.MinPlayerXDistancePoint(zoneBounds.center.x) < activeDistance)
            {
                // Players are only checked once one is within activeDistance (eight times the zone
                // width) on x. A zone 3 units wide is checked when a player is within 24 units of
                // its centre.
                UpdatePlayerBounds(playerInfo.PlayerOneData);
                UpdatePlayerBounds(playerInfo.PlayerTwoData);
            }
        }
    }

    /// <summary>
    /// Called when a value is changed in the inspector for this component
    /// </summary>
    private void OnValidate()
    {
        if (Application.isPlaying)
        {
            // The value is routed through the property so that switching the zone off in the
            // inspector during play evicts the occupants.
            ZoneActive = zoneActive;
        }
    }

    /// <summary>
    /// Check the input player's bounds against this zone's bounds to determine if they are within it and notify accordingly
    /// </summary>
    /// <param name="player">Player to check</param>
    private void UpdatePlayerBounds(PlayerData player)
    {
        bool wasInZone = PlayerInZone(player);

        // Events fire only on changes, not on every frame a player stays inside or outside.
        if (PlayerInCollider(player))
        {
            if (!wasInZone)
            {
                NotifyPlayerEntering(player);
            }
        }
        else
        {
            if (wasInZone)
            {
                NotifyPlayerLeaving(player);
            }
        }
    }

    /// <summary>
    /// Notify that a player just left this zone
    /// </summary>
    private void NotifyPlayerLeaving(PlayerData player)
    {
        // The player is removed before broadcasting, so exit listeners already see PlayerInZone
        // return false.
        occupyingPlayers.Remove(player);
        ZoneManager.Instance.PlayerLeavingZone(ZoneGroup, player);
        ZoneExited.Broadcast(new ZoneEventArguments(ZoneGroup, this, player));
    }

    /// <summary>
    /// Notify that a player just entered this zone
    /// </summary>
    private void NotifyPlayerEntering(PlayerData player)
    {
        // The player is added before broadcasting, so enter listeners already see PlayerInZone
        // return true.
        occupyingPlayers.Add(player);
        ZoneManager.Instance.PlayerOccupyingZone(ZoneGroup, player);
        ZoneEntered.Broadcast(new ZoneEventArguments(ZoneGroup, this, player));
    }

    /// <summary>
    /// Checks if player is within the boundries of the collider attached to this GameObject
    /// </summary>
    /// <param name="player">The player object to check with.</param>
    /// <returns>If the player is located within the box collider.</returns>
    private bool PlayerInCollider(PlayerData player)
    {
        // Only the player's transform position is tested, not the player's collider.
        // Half-overlapping does not count.
        return ContainsPoint(player.Transform.position);
    }
}
