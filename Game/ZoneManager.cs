using System.Collections.Generic;
using DaltaFen.Helper;
using UnityEngine;

/// <summary>
/// This class manages high level information about the player zone info for debug and general tracking purposes
/// </summary>
public class ZoneManager
{
    /// <summary>
    /// This is a snapshot taken at construction. Zones created afterwards are not searched by
    /// ZonesAtPoint or ZoneAtPoint.
    /// </summary>
    private Zone[] zones;

    // Dictionary allowing for quick access to whether a certain zone has a player in it
    private Dictionary<string, Dictionary<PlayerData, int>> zoneGroups = new Dictionary<string, Dictionary<PlayerData, int>>();

    /// <summary>
    /// Constructor
    /// </summary>
    public ZoneManager()
    {
        // The debug rows are only set up when debug info is shown.
        if (DebugUIManager.ShowDebugInfo)
        {

            var playerOneDebugInfo = new ZoneDebugInfo("Player 1 Zones", PlayerInfo.Instance.PlayerOneData);
            var playerTwoDebugInfo = new ZoneDebugInfo("Player 2 Zones", PlayerInfo.Instance.PlayerTwoData);

            // Track the player zone entry/exit info
            LifetimeManager.Instance.IntervalCallback(0.3f, () =>
            {
                // Both players' rows are refreshed every 0.3 seconds rather than every frame.
                playerOneDebugInfo.Update();
                playerTwoDebugInfo.Update();
            });
        }

        zones = GameObject.FindObjectsOfType<Zone>();
    }

    /// <summary>
    /// Gets the Instance of the Singleton object.
    /// </summary>
    public static ZoneManager Instance
    {
        get
        {
            // The manager is a scene-scoped service, so each scene gets its own counts.
            return LifetimeManager.Instance.GetService<ZoneManager>(LifetimeManager.Scope.Scene);
        }
    }

    /// <summary>
    /// Gets an enumerator over string zone groups present in the manager
    /// </summary>
    public IEnumerable<string> ZoneGroups { get { return zoneGroups.Keys; } }

    /// <summary>
    /// Checks if the input player is in the specified zone group
    /// </summary>
    /// <param name="zoneGroup">Zone group to check</param>
    /// <param name="player">The player to check</param>
    /// <returns>True if at least one player is in the input zone group</returns>
    public bool PlayerInZone(string zoneGroup, PlayerData player)
    {
        // Entries stay in the dictionary after a player leaves with the count at 0, which is why
        // the count is tested as well as the key.
        return zoneGroups.ContainsKey(zoneGroup) && 
            zoneGroups[zoneGroup].ContainsKey(player) && zoneGroups[zoneGroup][player] > 0;
    }

    /// <summary>
    /// Sets that a player is occupying the zone group
    /// </summary>
    /// <param name="zoneGroup">The group that the player is occupying</param>
    /// <param name="player">The player occupying the zone group</param>
    public void PlayerOccupyingZone(string zoneGroup, PlayerData player)
    {
        if (!zoneGroups.ContainsKey(zoneGroup))
        {
            zoneGroups[zoneGroup] = new Dictionary<PlayerData, int>();
        }

        var group = zoneGroups[zoneGroup];

        if (!group.ContainsKey(player))
        {
            group[player] = 1;
        }
        else
        {
            // Counts are kept per player per group so that overlapping zones of one group stack.
            // Inside two "water" zones the count is 2; leaving one leaves 1, so the player is
            // still in the group. PlayerLeavingZone indexes without checks and relies on a
            // matching earlier call here.
            group[player]++;
        }
    }

    /// <summary>
    /// Sets that a player is leaving the zone group
    /// </summary>
    /// <param name="zoneGroup">The group the player is exiting</param>
    /// <param name="player">The player who just left the zone group</param>
    public void PlayerLeavingZone(string zoneGroup, PlayerData player)
    {
        // Lower the count in our dict
        zoneGroups[zoneGroup][player]--;
    }

    /// <summary>
    /// Gets a list of all the zone groups that the world point is currently in
    /// </summary>
    /// <param name="point">The point to check for zone overlap</param>
    /// <returns>List of all zone groups present at the input world point</returns>
    public IEnumerable<string> ZonesAtPoint(Vector2 point)
    {
        // This is lazily evaluated, and overlapping zones of one group yield that group name more
        // than once.
        for (int zoneIndex = 0; zoneIndex < zones.Length; zoneIndex++)
        {
            var zone = zones[zoneIndex];
            // Disabled Zone components are skipped here. ZoneAtPoint below does not check enabled.
            if (zone.enabled && zone.ContainsPoint(point))
            {
                yield return zone.ZoneGroup;
            }
        }
    }

    /// <summary>
    /// Checks if there is a specific zone with the input name at the current point
    /// </summary>
    /// <param name="point">The point to check</param>
    /// <param name="name">The zone group to check against</param>
    /// <returns>True if there is a zone with the input name at the input point (overlapping)</returns>
    public bool ZoneAtPoint(Vector2 point, string name)
    {
        for (int zoneIndex = 0; zoneIndex < zones.Length; zoneIndex++)
        {
            var zone = zones[zoneIndex];
            if (zone.ZoneGroup == name)
            {
                if (zone.ContainsPoint(point))
                {
                    return true;
                }
            }
        }

        return false;
    }
}
