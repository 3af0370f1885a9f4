using UnityEngine;
using System.Collections;

/// <summary>
/// Polls the Zone every 0.4 s and sends the emotion to each player inside it.
/// </summary>
[RequireComponent(typeof(Zone))]
[LinkedDocumentation("https://docs.example/emotions-design")]
public class EmotionZone : MonoBehaviour 
{
    // Data for the emotion
    [SerializeField]
    [Tooltip("The emotion data for the emotion expressed when inside the zone")]
    private EmotionData emotion;

    // Whether to fire emotion events once for each player or continously while the players are inside the zone
    [SerializeField]
    [Tooltip("Whether the emotion should be fired once for each player or fire continously while players are in the zone")]
    private bool fireOnce;

    // The zone to check for players inside
    private Zone zone;
    // Whether one player has been fired for
    private bool firedPlayerOne;
    // Whether two player has been fired for
    private bool firedPlayerTwo;

    // Timing to fire for if fireOnce is set
    [SerializeField]
    [Tooltip("If fire once, the length of time the blob experiances the emotion")]
    private float emotionTime = 1f;

    // Initialise
    void Start()
    {
        zone = GetComponent<Zone>();

        StartCoroutine(FireEmotionEvents());
    }

    // Loop until fireOnce is finished or just run continously
    private IEnumerator FireEmotionEvents()
    {
        while (true)
        {
            // Check player one has has inside the zone and hasn't been fired for
            if(zone.PlayerInZone(PlayerInfo.Instance.PlayerOneData))
            {
                // With fireOnce, the flag is never reset, so each player gets the emotion once for
                // the life of this component.
                if(!fireOnce || !firedPlayerOne)
                {
                    FireEmotionEvent(PlayerInfo.Instance.PlayerOneData);
                    firedPlayerOne = true;
                }
            }

            // Check player two has has inside the zone and hasn't been fired for
            if (zone.PlayerInZone(PlayerInfo.Instance.PlayerTwoData))
            {
                if(!fireOnce || !firedPlayerTwo)
                {
                    FireEmotionEvent(PlayerInfo.Instance.PlayerTwoData);
                    firedPlayerTwo = true;
                }
            }

            // If fire once and both players have been fired for, exit the coroutine
            if (fireOnce && firedPlayerOne && firedPlayerTwo)
            {
                // Polling stops only when both players have fired, and continues if one never
                // enters.
                yield break;
            }

            // Wait
            yield return new WaitForSeconds(.4f);
        }

    }

    // Fire the emotion event on a player data
    private void FireEmotionEvent(PlayerData player)
    {
        EmotionController controller = player.GraphicsData.EmotionController;
        // Continuous events last 0.5 s, longer than the 0.4 s poll, so a player who stays inside
        // keeps the emotion without gaps. The overlapping copies stack.
        controller.HandleEvent(new EmotionEvent()
        {
            Time = fireOnce ? emotionTime : .5f,
            EmotionData = emotion
        });
    }
}
