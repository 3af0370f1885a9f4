/*
 * Event arguments that carry one PlayerData stored in the base argument store under the
 * PlayerDataName key.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

public class PlayerEventArguments : GenericEventArguments
{
    #region Properties
    public const string PlayerDataName = "PlayerData";
    #endregion

    #region "---< Constructors >---
    /// <summary>
    /// The PlayerData property reads the value back by the same key.
    /// </summary>
    public PlayerEventArguments(PlayerData data)
        : base()
    {
        SetArgument(PlayerDataName, data);
    }

    #endregion

    #region Properties

    public PlayerData PlayerData
    {
        get
        {
            return GetArgument<PlayerData>(PlayerDataName);
        }
    }

    #endregion

    #region Overridden Functions

    /// <summary>
    /// Declares PlayerDataName with type PlayerData as the only valid argument, building a new
    /// dictionary on each call.
    /// </summary>
    public override Dictionary<string, Type> GetValidArguments()
    {
        Dictionary<string, Type> validArgs = new Dictionary<string, Type>();
        validArgs.Add(PlayerDataName, typeof(PlayerData));
        return validArgs;
    }
    
    #endregion
}
