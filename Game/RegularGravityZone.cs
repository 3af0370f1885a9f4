using UnityEngine;

/// <summary>
/// Class which controls any regular gravity zones that are attached to the GameObject that this class also resides
/// </summary>
[RequireComponent(typeof(Zone))]
public class RegularGravityZone : MonoBehaviour
{
    // Zone attached to this game object
    private Zone zone;
    
    /// <summary>
    /// Start is called on the first frame that this script is active
    /// </summary>
    private void Start()
    {
        // Listen to zone events
        zone = GetComponent<Zone>();
        zone.ZoneEntered.AddListener((object data) =>
            {
                var zoneData = (ZoneEventArguments)data;

                // This is a single flag, not a count. Any exit sets it back to true, even when the
                // player is still inside another zone of this kind.
                zoneData.Player.MovementData.GravityModifierAllowed = false;
            }
        );
        zone.ZoneExited.AddListener((object data) =>
            {
                var zoneData = (ZoneEventArguments)data;

                // Allow gravity modifiers again once the player leaves
                zoneData.Player.MovementData.GravityModifierAllowed = true;
            }
        );
    }
}
