/*
 * Polls both players' distance to this object every 0.4 seconds and sends an emotion event to each
 * player inside the radius. With fireOnce, each player receives the event once and the coroutine
 * ends after both have. Otherwise events repeat on every poll while a player stays inside.
 */
using UnityEngine;

/// <summary>
/// A class for handling events that are fired when the player is within a certain range of the gameobject.
/// </summary>
[LinkedDocumentation("https://docs.example/proximity-emotion")]
public class ProximityEmotion : MonoBehaviour {
    [SerializeField]
    [Tooltip("The emotion data for the emotion expressed when inside the zone")]
    private EmotionData emotion;
    [SerializeField]
    [Tooltip("The distance to the object the blob needs to be for the emotion ot fire")]
    private float distance;
    [SerializeField]
    [Tooltip("Whether the emotion should be fired once for each player or fire continously while players are in the zone")]
    private bool fireOnce;
    private bool firedPlayerOne;
    private bool firedPlayerTwo;
    [SerializeField]
    [Tooltip("If fire once, the length of time the blob experiances the emotion")]
    private float emotionTime = 1.0f;

    private void Start() {
        StartCoroutine(FireEmotionEvents());
    }

    private System.Collections.IEnumerator FireEmotionEvents() {
        while (true) {
            if (!(fireOnce && firedPlayerOne)) {
                // The Vector3 positions are converted to Vector2, so depth is ignored in the
                // distance check.
                if (Vector2.Distance(transform.position, PlayerInfo.Instance.PlayerOneData.Transform.position) < distance) {
                    FireEmotionEvent(PlayerInfo.Instance.PlayerOneData);
                    firedPlayerOne = true;
                }
            }
            if (!(fireOnce && firedPlayerTwo)) {
                if (Vector2.Distance(transform.position, PlayerInfo.Instance.PlayerTwoData.Transform.position) < distance) {
                    FireEmotionEvent(PlayerInfo.Instance.PlayerTwoData);
                    firedPlayerTwo = true;
                }
            }

            // Only with fireOnce does polling stop; without it the loop runs until the object is
            // disabled or destroyed.
            if (fireOnce && firedPlayerOne && firedPlayerTwo) {
                yield break;
            }

            yield return new WaitForSeconds(0.4f);
        } 
    }

    /// <summary>
    /// Sends new emotion event to the player
    /// </summary>
    /// <param name="player">The player data to send the emotion to</param>
    private void FireEmotionEvent(PlayerData player) {
        var controller = player.GraphicsData.EmotionController;
        var melsEmotion = new EmotionEvent();
        // A repeated event lasts 0.5 seconds, longer than the 0.4-second poll, so a player in the
        // zone gets the next event before the previous one's time runs out.
        melsEmotion.Time = fireOnce ? emotionTime : 0.5f;
        melsEmotion.EmotionData = emotion;
        controller.HandleEvent(melsEmotion);
    }

    private void OnDrawGizmos() {
        Gizmos.color = new Color(1, 0, 0.5f);
        // Draws the trigger radius in the editor.
        Gizmos.DrawWireSphere(transform.position, distance);
    }
}
