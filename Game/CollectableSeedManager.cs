/*
 * Tracks collected seeds for the current scene and lets the most recently collected one be lost
 * again. AddCollectedSeed counts a seed and broadcasts it, and RegisterLastCollectedSeed marks it
 * as at risk for its collector. If that player is killed before either player reaches a
 * checkpoint, ResetLastCollectedSeed undoes the count, sends the seed back and broadcasts
 * SeedLost. Collecting that same seed again also broadcasts SeedRegained.
 */
using System.Collections.Generic;
using UnityEngine;

public class CollectableSeedManager {

    private int? totalCollectableSeeds;
    private CollectableSeed lastCollectedSeed;
    private CollectableSeed lastLostSeed;
    private PlayerData lastCollectedPlayer;
    private bool eventsRegistered;

    public int TotalCollectableSeeds {
        get {
            // Counted once on first read and cached, so seeds deactivated later by collection
            // still count toward the total.
            if (totalCollectableSeeds == null) totalCollectableSeeds = GameObject.FindObjectsOfType<CollectableSeed>().Length;
            return (int)totalCollectableSeeds;
        }
    }
    public int CollectedSeeds { get; private set; }
    public List<CollectableSeed> CollectedSeedsList { get; private set; }
    public readonly EventBroadcaster SeedCollected = new EventBroadcaster();
    public readonly EventBroadcaster SeedLost = new EventBroadcaster();
    public readonly EventBroadcaster SeedRegained = new EventBroadcaster();

    public static CollectableSeedManager Instance { get { return LifetimeManager.Instance.GetService<CollectableSeedManager>(LifetimeManager.Scope.Scene); } }

    public CollectableSeedManager() {
        CollectedSeedsList = new List<CollectableSeed>();
    }

    public void AddCollectedSeed(CollectableSeed seed) {
        CollectedSeeds++;
        CollectedSeedsList.Add(seed);
        SeedCollected.Broadcast(seed);
        if (lastLostSeed == seed) {
            SeedRegained.Broadcast(null);
        }
        // Reports the scene and respawn section in the event name, with the player's centre x as
        // the value.
        AnalyticsManager.SendGameAnalyticsDesignEvent("secretcollected:" + SceneUtilities.CurrentSceneName + ":section" + RespawnSystem.Instance.GetRespawnPointIndex(RespawnSystem.Instance.CurrentRespawnPoint.gameObject), PlayerInfo.Instance.PlayerCenterPoint.x);
    }

    public void RegisterLastCollectedSeed(CollectableSeed seed, PlayerData player) {
        // Kill and checkpoint listeners are attached once, on the first collection, so repeat
        // calls don't stack them.
        if (!eventsRegistered) {
            PlayerInfo.Instance.PlayerOneData.GameplayData.PlayerKilled.AddListener(() => ResetLastCollectedSeed(PlayerInfo.Instance.PlayerOneData));
            PlayerInfo.Instance.PlayerTwoData.GameplayData.PlayerKilled.AddListener(() => ResetLastCollectedSeed(PlayerInfo.Instance.PlayerTwoData));
            PlayerInfo.Instance.PlayerOneData.GameplayData.PlayerEvents.ReachedCheckpoint.AddListener(() => { lastCollectedSeed = null; });
            PlayerInfo.Instance.PlayerTwoData.GameplayData.PlayerEvents.ReachedCheckpoint.AddListener(() => { lastCollectedSeed = null; });
            eventsRegistered = true;
        }
        // A single slot: collecting a second seed replaces the first, so only the latest seed can
        // be lost.
        lastCollectedSeed = seed;
        lastCollectedPlayer = player;
    }

    private void ResetLastCollectedSeed(PlayerData player) {
        // A kill by the other player leaves the at-risk seed alone.
        if (lastCollectedSeed != null && player == lastCollectedPlayer) {
            CollectedSeeds--;
            lastCollectedSeed.gameObject.SetActive(true);
            lastCollectedSeed.transform.position = lastCollectedPlayer.Transform.position;
            lastCollectedSeed.ActivateMoveToStartPos();
            CollectedSeedsList.Remove(lastCollectedSeed);
            lastLostSeed = lastCollectedSeed;
            lastCollectedSeed = null;
            lastCollectedPlayer = null;
            SeedLost.Broadcast(null);
        }
    }
}
