using System;
using System.Linq;
using UnityEngine;

/// <summary>
/// Triggers an emotion event
/// </summary>
[LinkedDocumentation("https://docs.example/event-triggers/emotion")]
public class EmotionEventTrigger : EventTrigger
{
    [SerializeField()]
    [Tooltip("Emotion data for the triggered emotion event")]
    private EmotionEvent emotionEvent;

    [SerializeField()]
    [Tooltip("Whether to activate this event only on the player this event is currently attached to (Otherwise just activates on both players)")]
    private bool activateOnCurrentPlayer;

    [SerializeField()]
    [Tooltip("Whether to activate this event only on the other player then what this event is currently attached to")]
    private bool activateOnOtherPlayer;

    [SerializeField()]
    [Tooltip("Whether the player must be at a certain distance from the triggering object for the emotion to be triggered")]
    private bool requiresPlayerProximity;

    [SerializeField()]
    [Tooltip("The distance the player must be from the triggering object for the emotion to be triggered if 'Requires Player Proximity' is true")]
    private float playerProximityDistance;

    private PlayerData currentPlayer;

    #region Unity Functions


    /// <summary>
    /// Both player flags may be set at once, and each sends separately; only the path with neither
    /// flag set applies the proximity check.
    /// </summary>
    public override void Action()
    {
        //Based on the event that was triggered, send the Emotion event
        if (activateOnCurrentPlayer && currentPlayer != null)
        {
            currentPlayer.GraphicsData.EmotionController.HandleEvent(emotionEvent);
        }
        // If Awake found no player in the parents, both single-player paths do nothing.
        if (activateOnOtherPlayer && currentPlayer != null)
        {
            // The other player is resolved on every call, not cached.
            PlayerData otherPlayerData = PlayerInfo.Instance.GetOtherPlayerData(currentPlayer);
            otherPlayerData.GraphicsData.EmotionController.HandleEvent(emotionEvent);
        }
        if (!activateOnCurrentPlayer && !activateOnOtherPlayer)
        {
            SendEmotionEvent(PlayerInfo.Instance.PlayerOneData);
            SendEmotionEvent(PlayerInfo.Instance.PlayerTwoData);
        }
    }
    /// <summary>
    /// Resolved once, so moving this object under a different player later has no effect.
    /// </summary>
    private void Awake()
    {
        //Get the player data of the current object by climbing the heirarchy until we can find a valid player
        currentPlayer = PlayerInfo.Instance.GetPlayerDataInParents(gameObject);

    }

    private void SendEmotionEvent(PlayerData player)
    {
        //If required, make sure the player is in a certain distance to this object
        if (requiresPlayerProximity)
        {
            // The test is strictly less than, so with distance 3 and playerProximityDistance 3
            // nothing is sent.
            if (Vector2.Distance(player.Transform.position, this.transform.position) < playerProximityDistance)
            {
                player.GraphicsData.EmotionController.HandleEvent(emotionEvent);
            }
        }
        else
        {
            player.GraphicsData.EmotionController.HandleEvent(emotionEvent);
        }

    }

    #endregion
}
