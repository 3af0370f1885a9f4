/*
 * A seed pickup that hides itself when a player touches it, records that player and sets the
 * scene's collected flag. If that same player dies before reaching a checkpoint, the seed
 * reappears and the flag is cleared. If the player reaches a checkpoint first, the carrier is
 * forgotten and the collection sticks. In time-trial mode the seed is destroyed at start.
 */
using UnityEngine;


[RequireComponent (typeof(AreaTriggerComponent))]
public class CollectableTimeTrialSeed : MonoBehaviour
{

    public readonly EventBroadcaster SeedCollected = new EventBroadcaster();
    public readonly EventBroadcaster SeedRespawned = new EventBroadcaster();

    private PlayerData collectedPlayer;

    private MovementPath path;

    void Start()
    {
        if (PersistantSceneData.Instance.IsTimeTrial)
            Destroy(gameObject);
        else
        {
            path = GetComponent<MovementPath>();

            // Make sure that the seed has been disabled if the player dies
            RegisterPlayerEvents(PlayerInfo.Instance.PlayerOneData);
            RegisterPlayerEvents(PlayerInfo.Instance.PlayerTwoData);

            // Make sure the seed can be collected by the player
            GetComponent<AreaTriggerComponent>().TriggerEnterEvent.AddListener((data) =>
            {
                CollisionHandler.TriggerEventArguments triggerData = (CollisionHandler.TriggerEventArguments)data;
                // Remembered so that only the carrier's death brings the seed back.
                collectedPlayer = triggerData.BlobCollision.PlayerData;

                CollectableTimeTrialSeedManager.Instance.SetSeedCollected(true);


                gameObject.SetActive(false);
                SeedCollected.Broadcast();

                SwitchVibrationController.Instance.AddEvent(collectedPlayer, SwitchVibrationEventPresets.TrippleTapHighFreq);
            });
        }
    }

    private void RegisterPlayerEvents(PlayerData player)
    {
        player.GameplayData.PlayerKilled.AddListener(() =>
        {
            // The active check skips deaths while the seed is still in the level, and the carrier
            // check ignores the other player's death.
            if (!gameObject.activeInHierarchy && player == collectedPlayer)
            {
                gameObject.SetActive(true);
                collectedPlayer = null;

                CollectableTimeTrialSeedManager.Instance.SetSeedCollected(false);

                SeedRespawned.Broadcast();
            }
        });

        // If the player hits the checkpoint the seed is lost
        player.GameplayData.PlayerEvents.ReachedCheckpoint.AddListener(() =>
        {
            // Once the carrier is cleared, a later death no longer matches, so the seed stays
            // collected.
            if(!gameObject.activeInHierarchy)
                collectedPlayer = null;
        });
    }
}
