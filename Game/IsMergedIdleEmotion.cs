/*
 * Idle emotion active exactly while this player is merged to the other.
 */
using System;
using UnityEngine;

[Serializable]
public class IsMergedIdleEmotion : IdleEmotion 
{
    public override bool IsActive(PlayerState state)
    {
        return state.MergedToOtherPlayer;
    }
}
