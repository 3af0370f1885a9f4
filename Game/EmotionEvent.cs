using System;
using UnityEngine;

// Class for an emotion event
[Serializable]
public class EmotionEvent
{
    // The emotion data for this event
    [SerializeField]
    [Tooltip("The emotion data for this emotion")]
    private EmotionData emotionData;

    // How long the emotion event will last for
    [SerializeField]
    [Tooltip("The time this emotion event will last for")]
    private float time = 1;

    // The emotion data for this event
    public EmotionData EmotionData
    { 
        get { return emotionData; }
        set { emotionData = value; }
    }
    
    /// <summary>
    /// Lifetime in seconds, counted by summing Time.deltaTime while the player is alive. Default 1.
    /// </summary>
    public float Time
    { 
        get { return time; }
        set { time = value; }
    }
}
