using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Provides a wrapper around a collection of MergeController's for handling 
/// shared input between players.
/// </summary>
public class PlayerMergeData
{
    public readonly EventBroadcaster PlayersMerged = new EventBroadcaster();
    public readonly EventBroadcaster PlayersSplit = new EventBroadcaster();

    /// <summary>
    /// Order follows the constructor arguments, and ActiveChain and ActiveChainRenderer return the
    /// first match in that order.
    /// </summary>
    private List<MergeController> mergeControllers = new List<MergeController>();

    /// <summary>
    /// Creates a new MergeData object from the merge controller of each player;
    /// </summary>
    public PlayerMergeData(params MergeController[] mergeControllers)
    {
        this.mergeControllers.AddRange(mergeControllers);

        foreach (var mergeController in mergeControllers)
        {
            // Each controller's merge and split is stamped with the time and re-broadcast with a
            // null payload, so listeners here hear about either player. If both controllers raise
            // the event for one merge, this wrapper broadcasts twice.
            mergeController.PlayersMerged.AddListener(() =>
            {
                LastMergeTime = Time.time;
                PlayersMerged.Broadcast(null);
            });

            mergeController.PlayersSplit.AddListener(() =>
            {
                LastSplitTime = Time.time;
                PlayersSplit.Broadcast(null);
            });
        }
    }

    /// <summary>
    /// Whether or not the players are currently merged
    /// </summary>
    public bool PlayersCurrentlyMerged
    {
        // Reads the static MergeController state, not any of the wrapped controllers.
        get { return MergeController.PlayersCurrentlyMerged; }
    }

    /// <summary>
    /// Gets the active collider chain, or null if none are active. 
    /// Does not take into account the fact that players could create a collider 
    /// chain while connected. 
    /// </summary>
    public ColliderChain ActiveChain
    {
        get
        {
            // First non-null chain in constructor order wins; a chain on a later controller is
            // hidden while an earlier one is active.
            foreach (var mergeController in mergeControllers)
            {
                var activeChain = mergeController.ActiveChain;

                if (activeChain != null)
                {
                    return activeChain;
                }
            }

            return null;
        }
    }

    /// <summary>
    /// Gets the active ColliderChainRenderer, or null if there is no ColliderChain active.
    /// Does not take into account the fact that players could create a collider 
    /// chain while connected.
    /// </summary>
    public ColliderChainRenderer ActiveChainRenderer
    {
        get
        {
            foreach (var mergeController in mergeControllers)
            {
                // Uses the same first-match rule as ActiveChain, so the renderer returned always
                // belongs to the controller whose chain ActiveChain reports.
                var activeChain = mergeController.ActiveChain;

                if (activeChain != null)
                {
                    return mergeController.ActieChainRenderer;
                }
            }

            return null;
        }
    }

    /// <summary>
    /// Retrieves whether or not the players are currently locked from merging
    /// </summary>
    public bool MergeLocked { get; private set; }

    /// <summary>
    /// Gets the last time the players merged
    /// </summary>
    public float LastMergeTime { get; private set; }

    /// <summary>
    /// Gets the last time the players split
    /// </summary>
    public float LastSplitTime { get; private set; }

    /// <summary>
    /// Locks/Unlocks both players' ability to merge.
    /// </summary>
    /// <param name="lockMerge"></param>
    public void LockPlayerMerge(bool lockMerge)
    {
        // The flag is kept here as well as pushed to each controller, because CommandFactory reads
        // this copy to stop stick movement while merging is locked.
        MergeLocked = lockMerge;
        foreach (var mergeController in mergeControllers)
        {
            mergeController.PlayerMergeLocked = lockMerge;
        }
    }

    /// <summary>
    /// Splits the players.
    /// </summary>
    public void SplitPlayers()
    {
        foreach (var mergeController in mergeControllers)
        {
            mergeController.SplitPlayers();
        }
    }

    /// <summary>
    /// Sets the chain frequency of the collider chains instantiated by MergeController's
    /// </summary>
    /// <param name="frequency"></param>
    public void SetChainFrequency(float frequency)
    {
        foreach (var mergeController in mergeControllers)
        {
            mergeController.SetChainFrequency(frequency);
        }
    }

    /// <summary>
    /// Resets the chain frequency of the collider chains instantiated by MergeController's to their default value
    /// </summary>
    public void ResetChainFrequency()
    {
        foreach (var mergeController in mergeControllers)
        {
            mergeController.ResetChainFrequency();
        }
    }

    /// <summary>
    /// Sets the chain distance of the instantiated MergeController's
    /// </summary>
    /// <param name="distance"></param>
    public void SetChainDistance(float distance)
    {
        foreach (var mergeController in mergeControllers)
        {
            mergeController.SetChainDistance(distance);
        }
    }

    /// <summary>
    /// Resets the chain distance of each MergeController to its default value.
    /// </summary>
    public void ResetChainDistance()
    {
        foreach (var mergeController in mergeControllers)
        {
            mergeController.ResetChainDistance();
        }
    }
}
