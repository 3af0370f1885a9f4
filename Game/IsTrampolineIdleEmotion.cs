/*
 * Idle emotion active while this player is in trampoline state, or, with otherPlayer set, while
 * the other player is.
 */
using System;
using UnityEngine;

[Serializable]
public class IsTrampolineIdleEmotion : IdleEmotion 
{
    [SerializeField]
    [Tooltip("Whether to check if the other player is trampoline or this player")]
    public bool otherPlayer;

    public override bool IsActive(PlayerState state)
    {
        if(otherPlayer)
        {
            // Finds the other player from state.Player through PlayerInfo.
            return PlayerInfo.Instance.GetOtherPlayerData(state.Player).State.Trampoline;
        }
        else
        {
            return state.Trampoline;
        }
    }
}
