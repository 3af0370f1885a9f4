using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// This class tracks debug information about the zoning system and will dump it to debugUI
/// </summary>
public class ZoneDebugInfo
{
    /// <summary>
    /// Zone data mapping
    /// </summary>
    private Dictionary<string, DebugUIVariable> zoneVariables = new Dictionary<string, DebugUIVariable>();

    /// <summary>
    /// Relevant player Information
    /// </summary>
    private PlayerData player;
    /// <summary>
    /// The debug UI column that rows for this player are placed under.
    /// </summary>
    private string columnName;

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="variableColumnName">The variable column name this zone data is to be placed under</param>
    /// <param name="player">The player to track</param>
    public ZoneDebugInfo(string variableColumnName, PlayerData player)
    {
        this.player = player;
        columnName = variableColumnName;
    }

    /// <summary>
    /// Update this zone data and its ui footprint
    /// </summary>
    public void Update()
    {
        // A group only appears in ZoneGroups after its first PlayerOccupyingZone call. Groups
        // nobody has entered never get a row.
        var zoneNames = ZoneManager.Instance.ZoneGroups;

        foreach (var name in zoneNames)
        {
            bool containsZone = zoneVariables.ContainsKey(name);
            bool inZone = player.MovementData.InZone(name);

            // A row is added once on entry and kept until exit, so there is at most one row per
            // group.
            if (inZone && !containsZone)
            {
                // Show the zone tag for this player
                zoneVariables[name] =
                    DebugUIManager.Instance.AddVariable(name, string.Empty, columnName, float.PositiveInfinity, 
                    Color.black);
                
            }
            else if (!inZone && containsZone)
            {
                // Hide the zone tag for this player
                DebugUIManager.Instance.RemoveVariable(zoneVariables[name]);
                // The entry is removed so that re-entering the group adds a new row.
                zoneVariables.Remove(name);
            }
        }
    }
}
