/*
 * Keeps a static registry of every started merge target, so GetClosest can pick the nearest
 * acceptable one. Each target joins the list in Start, tags itself as a player target with an
 * owner when PlayerInfo knows its GameObject, and leaves the list in OnDestroy. Merge and split
 * notifications are relayed to listeners through two broadcasters.
 */
using System.Collections.Generic;
using UnityEngine;

[LinkedDocumentation("https://docs.example/merge-target")]
[RequireComponent(typeof(Rigidbody2D))]
public class MergeTarget : MonoBehaviour
{
    /// <summary>
    /// Shared by all instances; a target is absent from it until its Start has run.
    /// </summary>
    private static List<MergeTarget> mergeTargets = new List<MergeTarget>();

    [SerializeField]
    [Tooltip("Whether this target will be used for swinging on (makes the merge chain rigid)")]
    private bool swingingTarget;

    public readonly EventBroadcaster PlayerMerged = new EventBroadcaster();
    public readonly EventBroadcaster PlayerSplit = new EventBroadcaster();

    public bool SwingingTarget
    {
        get { return swingingTarget; }
    }

    public static IEnumerable<MergeTarget> MergeTargets
    {
        get { return mergeTargets; }
    }

    public bool SwingingVineTarget { get; private set; }

    public static MergeTarget GetClosest(Vector2 position, string ignoreLayer, MergeTarget currentPlayerTarget, MergeTarget ignore = null, MergeTarget otherIgnore = null, MergeTarget otherCurrentConnected = null, PlayerData ignoreOwner = null, bool ignoreAllPlayerTargets = false)
    {
        MergeTarget closest = null;
        float dist = float.MaxValue;

        foreach (MergeTarget target in mergeTargets)
        {
            // Any one of these conditions rules a target out; the layer check compares layer
            // names, and ignoreAllPlayerTargets drops every target tagged IsPlayer.
            if (currentPlayerTarget == target
                || LayerMask.LayerToName(target.gameObject.layer) == ignoreLayer
                || ignoreAllPlayerTargets && target.IsPlayer
                || (ignore != null && ignore == target)
                || (otherIgnore != null && otherIgnore == target)
                || (ignoreOwner != null && target.Owner == ignoreOwner)
                || (otherCurrentConnected != null && otherCurrentConnected == target)
            )
            {
                continue;
            }

            float distToTarget = Vector2.Distance(target.transform.position, position);

            // Strict less-than keeps the earlier list entry on a distance tie; if the list is
            // empty or every target is skipped, null is returned.
            if (distToTarget < dist)
            {
                dist = distToTarget;
                closest = target;
            }
        }

        return closest;
    }

    public Rigidbody2D RigidBody { get; private set; }

    public bool IsPlayer { get; set; }

    public PlayerData Owner { get; set; }

    public void OnMerged(PlayerData player)
    {
        PlayerMerged.Broadcast(player);
    }

    public void OnSplit(PlayerData player)
    {
        PlayerSplit.Broadcast(player);
    }

    public void SetSwingingVineTarget()
    {
        // Only ever set to true; nothing here clears it.
        SwingingVineTarget = true;
    }

    void Start()
    {
        var playerData = PlayerInfo.Instance.GetPlayerData(gameObject);

        if (playerData != null)
        {
            IsPlayer = true;
            Owner = playerData;
        }

        RigidBody = GetComponent<Rigidbody2D>();
        mergeTargets.Add(this);
    }

    void OnDestroy()
    {
        mergeTargets.Remove(this);
    }
}
