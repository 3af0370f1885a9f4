using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Class which controls any jump modification zones that are attached to the GameObject that this class also resides
/// </summary>
[RequireComponent(typeof(Zone))]
public class JumpModifierZone : MonoBehaviour
{
    /// <summary>
    /// Multiplies the standard jump strength. With a standard strength of 10 and a value of 0.5, a
    /// fast-moving player gets 10 × 0.5 = 5.
    /// </summary>
    [SerializeField]
    [Tooltip("Value to multiply the current jump strength by (0.5 means players can jump half as high)")]
    private float jumpStrengthModifier = 1f;

    /// <summary>
    /// This is compared against the speed (velocity magnitude) with a strict greater-than. A player
    /// moving at exactly this speed keeps the standard strength.
    /// </summary>
    [SerializeField]
    [Tooltip("The velocity the player must be moving for the jump modifier to take affect")]
    private float thresholdVelocity = 8f;

    // The default jump strength
    private float standardJumpStrength;

    // Zone attachect to this game object
    private Zone zone;

    // Whether the strength modifier is active on each player
    private Dictionary<PlayerData, bool> reducedJumpActivated = new Dictionary<PlayerData, bool>();

    /// <summary>
    /// Start is called on the first frame that this script is active
    /// </summary>
    private void Start()
    {
        // Initialize our tracking dictionary
        reducedJumpActivated[PlayerInfo.Instance.PlayerOneData] = false;
        // Both players need an entry before Update runs. UpdatePlayerJumpModifier reads this
        // dictionary with the indexer, which throws for a missing key.
        reducedJumpActivated[PlayerInfo.Instance.PlayerTwoData] = false;

        // Remember our standard jump strength
        standardJumpStrength = PlayerInfo.Instance.PlayerOneData.MovementData.MovementParameters.standardMovement.JumpVelocity;

        // Listen to zone events
        zone = GetComponent<Zone>();
        // Entering applies the modifier at once, whatever the speed. The next Update then
        // re-checks it against the speed threshold.
        zone.ZoneEntered.AddListener((object data) =>
            {
                var zoneData = (ZoneEventArguments)data;

                // Apply the multiplier to the player who entered the zone
                zoneData.Player.MovementData.MovementParameters.standardMovement.JumpVelocity = 
                    standardJumpStrength * jumpStrengthModifier;
            }
        );
        // Leaving always restores the standard strength read from player one in Start.
        zone.ZoneExited.AddListener((object data) =>
            {
                var zoneData = (ZoneEventArguments)data;

                // Restore the standard jump strength on the player that just left
                zoneData.Player.MovementData.MovementParameters.standardMovement.JumpVelocity = standardJumpStrength;
            }
        );
    }

    /// <summary>
    /// Update is called once per frame
    /// </summary>
    private void Update()
    {
        // This runs every frame for both players, so its speed check overrides whatever the enter
        // and exit listeners last set.
        UpdatePlayerJumpModifier(PlayerInfo.Instance.PlayerOneData);
        UpdatePlayerJumpModifier(PlayerInfo.Instance.PlayerTwoData);
    }

    /// <summary>
    /// Update a player's jump modifier based on if they are in the zone or not
    /// </summary>
    /// <param name="player">The player to update</param>
    private void UpdatePlayerJumpModifier(PlayerData player)
    {
        // Get some stats
        bool playerIsInZone = zone.PlayerInZone(player);
        bool playerActive = reducedJumpActivated[player];

        if (!playerIsInZone)
        {
            // Disable the modifier state on this player
            reducedJumpActivated[player] = false;

            // Update player's state in case it was active
            if (playerActive)
            {
                // The strength is only restored when this zone had switched the modifier on. A
                // player outside the zone does not get their jump velocity rewritten every frame.
                player.MovementData.MovementParameters.standardMovement.JumpVelocity = standardJumpStrength;
            }
        }
        else
        {
            // Apply the modifier only while the player moves faster than the threshold
            if (player.PhysicsData.Velocity.magnitude > thresholdVelocity)
            {
                // Enable the modifier
                player.MovementData.MovementParameters.standardMovement.JumpVelocity = standardJumpStrength * jumpStrengthModifier;
                // This records that the modifier is on, so leaving the zone later restores the
                // standard strength.
                reducedJumpActivated[player] = true;
            }
            else
            {
                // Disable the modifier
                player.MovementData.MovementParameters.standardMovement.JumpVelocity = standardJumpStrength;
                reducedJumpActivated[player] = false;
            }
        }
    }
}
