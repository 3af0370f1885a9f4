using System.Collections.Generic;
using System.Linq;
using UnityEngine;

// Class that controls the emotions of the player
public class EmotionController
{
    // Keep a reference to the player who owns this emotion controller
    private PlayerData playerData;

    // List of all the idle emotions used by the controller
    private List<IdleEmotion> idleEmotions;
    // List of all emotion events that have been triggered
    private List<ActiveEmotionEvent> activeEvents = new List<ActiveEmotionEvent>();
    // List of all the emotion events to destroy this frame
    private List<ActiveEmotionEvent> destroyEvents = new List<ActiveEmotionEvent>();
    // The current emotion
    private EmotionData currentEmotion;

    // The references to the idle emotions that match the priority of emotion events
    private List<IdleEmotion> matchPriorityIdleEmotions = new List<IdleEmotion>();

    // Reference to the face controller
    private CharacterFaceController faceController;

    // Constructor
    public EmotionController(PlayerData playerData, IEnumerable<IdleEmotion> idleEmotions)
    {
        this.playerData = playerData;
        faceController = playerData.GraphicsData.CharacterFaceController;
        // Sorted highest priority first so GetCurrentIdleEmotion can return the first active
        // entry. OrderByDescending is stable, so equal priorities keep their list order.
        this.idleEmotions = idleEmotions.OrderByDescending(e => e.EmotionData.Priority).ToList();
        // These idle emotions also compete against active events in GetCurrentEmotionEvent.
        matchPriorityIdleEmotions = this.idleEmotions.Where(e => e.MatchEmotionEventPriority).ToList();
    }

    // Handle an incoming event
    public void HandleEvent(EmotionEvent emotionEvent)
    {
        // Every call adds an entry, even for an event that is already active, and duplicates time
        // out independently.
        activeEvents.Add(new ActiveEmotionEvent()
        {
            EmotionEvent = emotionEvent
        });
    }

    // Update the emotion controller and handle idle emotions
    public void Update()
    {
        // While dead, events do not age, so their remaining time carries over past respawn.
        if(!playerData.State.Dead)
        {
            UpdateEmotionEventTimeouts();

            EmotionData emotionData = GetCurrentEmotion();

            // A null result keeps the last emotion. SetEmotion runs only when the chosen
            // EmotionData reference changes.
            if (emotionData != null && emotionData != currentEmotion)
            {
                currentEmotion = emotionData;
                faceController.SetEmotion(emotionData);
            }
        }

    }

    // Get the current emotion that should be displayed based on events and idle emotions
    private EmotionData GetCurrentEmotion()
    {
        // Any active event or matching idle emotion takes precedence over the ordinary idle list.
        return GetCurrentEmotionEvent() ?? GetCurrentIdleEmotion();
    }

    // Get the emotion that should be displayed based on current emotion events
    private EmotionData GetCurrentEmotionEvent()
    {
        int maxEmotionPriority = int.MinValue;
        EmotionData emotionData = null; 

        foreach (ActiveEmotionEvent emotionEvent in activeEvents)
        {
            int emotionPriority = (int)emotionEvent.EmotionEvent.EmotionData.Priority;
            // This is a strict comparison, so on equal priority the earliest added event wins.
            if (emotionPriority > maxEmotionPriority)
            {
                maxEmotionPriority = emotionPriority;
                emotionData = emotionEvent.EmotionEvent.EmotionData;
            }
        }

        foreach (IdleEmotion emotion in matchPriorityIdleEmotions)
        {
            int emotionPriority = (int)emotion.EmotionData.Priority;
            // The priority must be strictly higher to beat an event, so on a tie the event is
            // shown.
            if (emotionPriority > maxEmotionPriority && emotion.IsActive(playerData.State))
            {
                maxEmotionPriority = emotionPriority;
                emotionData = emotion.EmotionData;
            }
        }

        return emotionData;
    }

    // Get the highest priority idle emotion which meets its criteria
    private EmotionData GetCurrentIdleEmotion()
    {
        foreach (IdleEmotion emotion in idleEmotions)
        {
            if (emotion.IsActive(playerData.State))
            {
                return emotion.EmotionData;
            }
        }
        return null;
    }

    // Remove any emotion events that have timed out
    private void UpdateEmotionEventTimeouts()
    {
        foreach (ActiveEmotionEvent activeEvent in activeEvents)
        {
            activeEvent.AliveTime += Time.deltaTime;

            // An event with a Time of zero or less is removed on its first update.
            if (activeEvent.AliveTime >= activeEvent.EmotionEvent.Time)
            {
                destroyEvents.Add(activeEvent);
            }
        }

        // Removal happens in a second pass because removing from activeEvents inside its own
        // foreach would throw.
        foreach (ActiveEmotionEvent destroyEvent in destroyEvents)
        {
            activeEvents.Remove(destroyEvent);
        }

        destroyEvents.Clear();
    }

    // Class which holds data about an active emotion event
    private class ActiveEmotionEvent
    {
        // Emotion event
        public EmotionEvent EmotionEvent;
        // How long the event has been active for
        public float AliveTime;
    }
}
