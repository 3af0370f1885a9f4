using UnityEngine;

/// <summary>
/// Object to handle firing events related to Seeds
/// </summary>
public class SeedUIEvents : MonoBehaviour {

    /// <summary>
    /// What is the seed number
    /// </summary>
    [SerializeField]
    private int seedNumber;

    /// <summary>
    /// A event to trigger when a seed is collected
    /// </summary>
    public readonly EventBroadcaster SeedCollected = new EventBroadcaster();

    /// <summary>
    /// An event to trigger when all seeds have been collected
    /// </summary>
    public readonly EventBroadcaster AllSeedCollected = new EventBroadcaster();

    /// <summary>
    /// Gets the seed number for which seed the UI is refering to
    /// </summary>
    public int SeedNumber
    {
        // Read-only view of the inspector-set seed number.
        get
        {
            return seedNumber;
        }
    }

    /// <summary>
    /// Triggers the event for when a seed is collected
    /// </summary>
    public void TriggerSeedCollected()
    {
        // Both events broadcast null, so listeners get no payload.
        SeedCollected.Broadcast(null);
    }

    /// <summary>
    /// Triggers the event for when all seeds are collected
    /// </summary>
    public void TriggerAllSeedsCollected()
    {
        // Does not trigger SeedCollected. Callers raise each event separately.
        AllSeedCollected.Broadcast(null);
    }

}
