using System;
using UnityEngine;

// Class for an idle emotion
[Serializable]
public abstract class IdleEmotion
{
    // Emotion data
    [SerializeField]
    [Tooltip("The emotion data to use for this idle emotion")]
    private EmotionData emotionData;

    // Whether to match the priority of emotion events or stay at a lower priority regardless of emotion events
    [SerializeField]
    [Tooltip("Sets that this won't automatically be overridden by a low priority emotion event that its priority is matched with emotion events")]
    private bool matchEmotionEventPriority;

    // Gets the emotion data
    public EmotionData EmotionData
    {
        get { return emotionData; }
        set { emotionData = value; }
    }

    // Gets whether the emotion should match the priority of emotion events
    public bool MatchEmotionEventPriority
    {
        // Matching emotions also compete with active events and win when their priority is
        // strictly higher.
        get { return matchEmotionEventPriority; }
        set { matchEmotionEventPriority = value; }
    }

    // Determines whether the emotion is active at the time
    public abstract bool IsActive(PlayerState state);

    /// <summary>
    /// Called once per emotion from IdleEmotionData.Awake, after the podium tracking target is
    /// assigned.
    /// </summary>
    public virtual void Initialise() { }
}
