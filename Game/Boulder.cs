/*
 * Sets up rumble for a boulder. At start it adds a distance-based vibration component with fixed
 * amplitudes and range, and each strong collision queues a one-off vibration event if the player's
 * centre is within 20 units of the boulder.
 */
using UnityEngine;

public class Boulder : MonoBehaviour {

    private void Start() {
        SwitchVibrationDistance distance = gameObject.AddComponent<SwitchVibrationDistance>();
        distance.LowAmplitude = 1.0f;
        distance.HighAmplitude = 0.4f;
        distance.Random = true;
        distance.Range = 5.0f;

        StrongCollisionEventTrigger eventTrigger = GetComponent<StrongCollisionEventTrigger>();

        // Without the trigger component, only the distance vibration is set up.
        if (eventTrigger != null) {
            eventTrigger.StrongCollision.AddListener(() => {
                float playerDist = Vector2.Distance(PlayerInfo.Instance.PlayerCenterPoint, transform.position);
                if (playerDist < 20) {
                    SwitchVibrationController.Instance.AddEvent(SwitchVibrationEvent.Create(0.5f, 0, 0.8f, SwitchVibrationEvent.DropoffType.Linear));
                }
            });
        }
    }

}
