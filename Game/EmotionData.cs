using System;
using UnityEngine;

// Class that holds data about an emotion
[Serializable]
public class EmotionData
{
    // The expression data for the emtion event
    [SerializeField]
    [Tooltip("The expression data for this emotion")]
    private ExpressionData expressionData;

    // The priority of this emotion
    [SerializeField]
    [Tooltip("The priority of this emotion event")]
    private EmotionPriority priority;

    // Whether to track the opposite player
    [SerializeField]
    [Tooltip("Whether to track the other player as opposed to a transform in the world")]
    private bool trackOtherPlayer;

    // The transform to track
    [SerializeField]
    [Tooltip("Optional transform that the players eyes should track when this emotion is active")]
    private Transform trackingTransform;

    // Returns the current expression data
    public ExpressionData ExpressionData
    {
        get { return expressionData; }
        set { expressionData = value; }
    }

    // Returns the current priority
    public EmotionPriority Priority
    { 
        // Cast to int and compared in EmotionController, where higher values win.
        get { return priority; } 
        set { priority = value; }
    }

    // Whether to track the other player or not
    public bool TrackOtherPlayer
    { 
        get { return trackOtherPlayer; }
        set { trackOtherPlayer = value; } 
    }

    // Transform to track
    public Transform TrackingTransform
    { 
        get { return trackingTransform; }
        set { trackingTransform = value; }
    }

    // Returns the transform to track given the current player
    public Transform GetTrackingTransform(PlayerData currentPlayer)
    {
        // trackOtherPlayer takes precedence over trackingTransform. A null result means there is
        // no target, so the eyes settle at their resting position and the mouth keeps its plain
        // offset.
        if(trackOtherPlayer)
        {
            return PlayerInfo.Instance.GetOtherPlayerData(currentPlayer).Transform;
        }
        else 
        {
            return trackingTransform;
        }
    }
}
