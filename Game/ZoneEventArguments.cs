/*
 * Packs a zone entry or exit event into the GenericEventArguments key store: the zone group, the
 * Zone and the PlayerData. The constructor stores each value under its string key, and the three
 * properties read it back with the same key and type.
 */
using System.Collections.Generic;
using UnityEngine;

public class ZoneEventArguments : GenericEventArguments
{
    private const string ZoneGroupName = "ZoneGroup";
    private const string ZoneName = "Zone";
    private const string PlayerName = "Player";
    
    /// <summary>
    /// The constructor for this event ZoneEventArguments
    /// </summary>
    /// <param name="zoneGroup">The group of the zone</param>
    /// <param name="zone">The zone entered/exited</param>
    /// <param name="player">The player entering/exiting</param>
    public ZoneEventArguments(string zoneGroup, Zone zone, PlayerData player)
    {
        SetArgument(ZoneGroupName, zoneGroup);
        SetArgument(ZoneName, zone);
        SetArgument(PlayerName, player);
    }

    public string ZoneGroup
    {
        get { return this.GetArgument<string>(ZoneGroupName); }
    }

    public Zone Zone
    {
        get { return this.GetArgument<Zone>(ZoneName); }
    }

    public PlayerData Player
    {
        get { return this.GetArgument<PlayerData>(PlayerName); }
    }

    /// <summary>
    /// Lists the three keys the constructor sets, each with the type it stores, so the two must be
    /// changed together.
    /// </summary>
    public override Dictionary<string, System.Type> GetValidArguments()
    {
        var returnDict = new Dictionary<string, System.Type>();
        returnDict.Add(ZoneGroupName, typeof(string));
        returnDict.Add(ZoneName, typeof(Zone));
        returnDict.Add(PlayerName, typeof(PlayerData));

        return returnDict;
    }
}
