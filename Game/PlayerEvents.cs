/*
 * Gathers a player's events in one place. Start forwards kill, high-five and respawn events from
 * the player's gameplay data, arm and respawn component. Other code calls the public methods to
 * broadcast checkpoint, podium, slingshot, button and quicksand events. Listeners can subscribe
 * here without reaching the original sources.
 */
using UnityEngine;

/// <summary>
/// A container for all events that could occur on a player.
/// </summary>
[LinkedDocumentation("https://docs.example/player-events")]
public class PlayerEvents : MonoBehaviour {
    public readonly EventBroadcaster PlayerKilled = new EventBroadcaster();
    public readonly EventBroadcaster PlayerRespawned = new EventBroadcaster();
    public readonly EventBroadcaster MovingToRespawn = new EventBroadcaster();
    public readonly EventBroadcaster ReachedCheckpoint = new EventBroadcaster();
    public readonly EventBroadcaster HitPodium = new EventBroadcaster();
    public readonly EventBroadcaster SlingshotCharged = new EventBroadcaster();
    public readonly EventBroadcaster ButtonHit = new EventBroadcaster();
    public readonly EventBroadcaster HighFive = new EventBroadcaster();
    public readonly EventBroadcaster QuicksandStruggle = new EventBroadcaster();
    public readonly EventBroadcaster QuicksandSink = new EventBroadcaster();
    public readonly EventBroadcaster QuicksandPop = new EventBroadcaster();

    /// <summary>
    /// Guards HitPodium so it broadcasts at most once for the life of this component, however often
    /// PodiumReached is called.
    /// </summary>
    private bool firedPodiumEvent;

    public void CheckpointReached() {
        ReachedCheckpoint.Broadcast(null);
    }

    public void PodiumReached() {
        if (!firedPodiumEvent) {
            firedPodiumEvent = true;
            HitPodium.Broadcast(null);
        }
    }

    public void OnSlingshotCharged() {
        SlingshotCharged.Broadcast(null);
    }

    public void OnButtonHit() {
        ButtonHit.Broadcast(null);
    }

    public void OnQuicksandStruggle() {
        QuicksandStruggle.Broadcast(null);
    }

    public void OnQuicksandSink() {
        QuicksandSink.Broadcast(null);
    }

    public void OnQuicksandPop() {
        QuicksandPop.Broadcast(null);
    }

    private void Start() {
        var data = PlayerInfo.Instance.GetPlayerData(gameObject);

        // Forwarding rebroadcasts each kill here with no data attached.
        data.GameplayData.PlayerKilled.AddListener(() => PlayerKilled.Broadcast(null));

        data.GraphicsData.ThumbsUpArm.HighFive.AddListener(OnPlayerHighFive);

        // Requires a RespawnPlayerComponent on the same object; without one, GetComponent returns
        // null and subscribing fails.
        var respawnComponent = GetComponent<RespawnPlayerComponent>();
        respawnComponent.PlayerRespawned.AddListener(() => PlayerRespawned.Broadcast(null));
        respawnComponent.MovingToRespawn.AddListener(() => MovingToRespawn.Broadcast(null));
    }

    private void OnPlayerHighFive() {
        HighFive.Broadcast(null);
    }
}
