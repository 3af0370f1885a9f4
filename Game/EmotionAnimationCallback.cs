using UnityEngine;

// Class to fire emotion events from animations
[LinkedDocumentation("https://docs.example/emotions-design")]
public class EmotionAnimationCallback : MonoBehaviour
{
    // The emotion event to fire for this event
    [SerializeField]
    [Tooltip("The emotion event to fire for this event")]
    private EmotionEvent emotionEvent;
 
    // Whether to trigger the event for player one
    [SerializeField]
    [Tooltip("Whether the emotion should be triggered for player one")]
    private bool triggerForPlayerOne;
    // Whether to trigger the event for player two
    [SerializeField]
    [Tooltip("Whether the emotion should be triggered for player two")]
    private bool triggerForPlayerTwo;

    // Triggers the emotion change
    public void TriggerEmotionEvent()
    {
        // Meant to be called from an animation event. Both flags may be set, and each controller
        // wraps the event in its own entry, so each player times it separately.
        if (triggerForPlayerOne)
        {
            PlayerInfo.Instance.PlayerOneData.GraphicsData.EmotionController.HandleEvent(emotionEvent);
        }

        if (triggerForPlayerTwo)
        {
            PlayerInfo.Instance.PlayerTwoData.GraphicsData.EmotionController.HandleEvent(emotionEvent);
        }
    }
}
