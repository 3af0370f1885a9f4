/*
 * Builds a fixed set of idle emotions on Awake and exposes it through IdleEmotions. Each emotion
 * gets a new EmotionData whose expression is looked up by asset name in the serialized
 * usedExpressionData list. After the list is built, the BaseIdleEmotion is pointed at a
 * SlingshotPodium if the scene has one, and then every emotion's Initialise is called. Until Awake
 * has run, IdleEmotions returns null.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

// Class for holding data about idle emotions
[LinkedDocumentation("https://docs.example/emotions-design")]
public class IdleEmotionData : MonoBehaviour
{
    // List of all the expression data in the game
    [SerializeField]
    private List<ExpressionData> usedExpressionData;

    // List of all idle emotions
    private List<IdleEmotion> idleEmotions;

    // Get all idle emotions
    public IEnumerable<IdleEmotion> IdleEmotions
    {
        // Returns the live list itself, so callers enumerate the same instances that Awake
        // configured.
        get { return idleEmotions; }
    }

    // Unity Awake method
    private void Awake()
    {
        // Initialise the emotions
        InitialiseIdleEmotions();

        // Find the slingshot podium
        SlingshotPodium slingshot = FindObjectOfType<SlingshotPodium>();
        // With no podium in the scene, the base emotion keeps a null TrackingTransform. Because
        // TrackOtherPlayer is false for it, its eyes then fall back to their resting position.
        if (slingshot != null)
        {
            // Set the base idle emotion to track the podium
            BaseIdleEmotion baseEmotion = idleEmotions.Select(e => e as BaseIdleEmotion).Where(e => e != null).FirstOrDefault();
            // The as-cast turns every other subclass into null, so FirstOrDefault gives the first
            // BaseIdleEmotion in list order, or null if there is none.
            if (baseEmotion != null)
            {
                baseEmotion.EmotionData.TrackingTransform = FindObjectOfType<SlingshotPodium>().transform;
            }
        }

        // Wake all the idle emotions
        foreach (IdleEmotion idleEmotion in idleEmotions)
        {
            // This runs after the podium assignment, so any Initialise override sees the final
            // EmotionData.
            idleEmotion.Initialise();
        }
    }

    private void InitialiseIdleEmotions()
    {
        // Order in this list does not decide which emotion wins, because EmotionController
        // re-sorts by Priority descending. That sort is stable, so the two ExtreamlyHigh entries
        // keep this order, and the distance emotion is checked before the trampoline one.
        idleEmotions = new List<IdleEmotion>()
        {
            // Level 3
            new PlayerDistanceIdleEmotion()
            {
                TriggerDistance = 50,
                EmotionData = new EmotionData()
                {
                    ExpressionData = GetExpressionData("Sad"),
                    Priority = EmotionPriority.ExtreamlyHigh,
                    TrackOtherPlayer = true
                },
                MatchEmotionEventPriority = true
            },
            new IsTrampolineIdleEmotion()
            {
                EmotionData = new EmotionData()
                {
                    ExpressionData = GetExpressionData("Trampoline"),
                    Priority = EmotionPriority.ExtreamlyHigh
                },
                MatchEmotionEventPriority = true
            },
            
            new SlingshotIdleEmotion()
            {
                slingshotState = SlingshotIdleEmotion.SlingshotState.SlingshotStretching,
                EmotionData = new EmotionData()
                {
                    ExpressionData = GetExpressionData("Squint"),
                    Priority = EmotionPriority.VeryHigh,
                    TrackOtherPlayer = true
                }
            },

            // Level 2
            new IsTrampolineIdleEmotion()
            {
                otherPlayer = true,
                EmotionData = new EmotionData()
                {
                    ExpressionData = GetExpressionData("Idle"),
                    Priority = EmotionPriority.High,
                    TrackOtherPlayer = true
                },
            },

            // Level 1
            new IsMergedIdleEmotion()
            {
                EmotionData = new EmotionData()
                {
                    ExpressionData = GetExpressionData("Idle"),
                    Priority = EmotionPriority.Medium,
                    TrackOtherPlayer = true
                }
            },

            // Level 0
            new RandomIntervalIdleEmotion() 
            {
                waitMinTime = 4,
                waitMaxTime = 8,
                emotionMinTime = 1,
                emotionMaxTime = 2,
                EmotionData = new EmotionData()
                {
                    ExpressionData = GetExpressionData("Happy"),
                    Priority = EmotionPriority.VeryLow,
                    TrackOtherPlayer = true
                }
            },
            new BaseIdleEmotion()
            {
                EmotionData = new EmotionData()
                {
                    ExpressionData = GetExpressionData("Idle"),
                    Priority = EmotionPriority.ExtreamlyLow,
                },
            }
             
        };
    }

    // Get the expression data with the given name
    private ExpressionData GetExpressionData(string name)
    {
        // Matches the asset's name exactly, and the first match wins. An unknown name gives null
        // ExpressionData, which SetEmotion ignores, so that emotion never changes the face.
        return usedExpressionData.FirstOrDefault(e => e.name == name);
    }
}
