/*
 * Creates a merge arm for a player, keeps a reference to the latest one, and re-broadcasts its
 * connection as TargetConnected. On connection the reference is cleared; after retraction it
 * compares equal to null through Unity's destroyed-object check, which MergeArmActive relies on.
 */
using UnityEngine;

public class MergeArmDispatcher
{
    public readonly EventBroadcaster TargetConnected = new EventBroadcaster();

    private PlayerData player;
    private MergeArm activeMergeArm;

    public MergeArmDispatcher(PlayerData player)
    {
        this.player = player;
    }

    public bool MergeArmActive { get { return activeMergeArm != null; } }
    public MergeArm MergeArm { get { return activeMergeArm; } }

    /// <summary>
    /// Replaces any stored arm without retracting it, so callers remove the old arm first.
    /// </summary>
    public void ExtendArm(MergeTarget target, bool canUpdateTarget)
    {
        activeMergeArm = CreateMergeArmGameobject(target, canUpdateTarget);
        activeMergeArm.ArmConnected.AddListener((data) =>
        {
            var mergeTarget = (MergeTarget)data;

            activeMergeArm = null;
            TargetConnected.Broadcast(mergeTarget);
        });
    }

    /// <summary>
    /// Animated retraction; DestroyArm below removes the arm at once.
    /// </summary>
    public void RetractArm()
    {
        if (activeMergeArm != null)
        {
            activeMergeArm.RetractArm();
        }
    }

    public void DestroyArm()
    {
        if (activeMergeArm != null)
        {
            activeMergeArm.RetractArm(true);
        }
    }

    private MergeArm CreateMergeArmGameobject(MergeTarget target, bool canUpdateTarget)
    {
        // The properties are set right after AddComponent, which works because MergeArm reads them
        // in Start, run later by Unity.
        var mergeArmObject = new GameObject("Merge arm");
        var mergeArm = mergeArmObject.AddComponent<MergeArm>();
        mergeArm.Player = player;
        mergeArm.Target = target;
        mergeArm.CanUpdateTarget = canUpdateTarget;

        return mergeArm;
    }
}
