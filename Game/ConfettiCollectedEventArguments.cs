/*
 * A typed wrapper around the generic argument store for a confetti-collected event, holding the
 * collecting player and an index under named keys.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ConfettiCollectedEventArguments : GenericEventArguments
{
    public const string ConfettiColourName = "ConfettiColour";
    public const string PlayerName = "Player";
    public const string IndexName = "Index";

    public ConfettiCollectedEventArguments(PlayerData player, int index)
    {
        SetArgument(PlayerName, player);
        SetArgument(IndexName, index);
    }

    public Color ConfettiColour { get { return GetArgument<Color>(ConfettiColourName); } }
    public PlayerData Player { get { return GetArgument<PlayerData>(PlayerName); } }
    public int Index { get { return GetArgument<int>(IndexName); } }

    /// <summary>
    /// Declares Index as int and Player as PlayerData; these two are the only entries the map
    /// holds.
    /// </summary>
    public override Dictionary<string, Type> GetValidArguments()
    {
        Dictionary<string, Type> returnMap = new Dictionary<string, Type>();
        returnMap.Add(IndexName, typeof(int));
        returnMap.Add(PlayerName, typeof(PlayerData));
        return returnMap;
    }
}
