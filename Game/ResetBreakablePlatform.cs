/*
 * On a checkpoint reset, makes the BreakablePlatform on the same object respawn at once, using the
 * reference cached in Start.
 */
using UnityEngine;

[RequireComponent(typeof(BreakablePlatform))]
public class ResetBreakablePlatform : RespawnResettable {
    private BreakablePlatform platform;

    private void Start() {
        platform = GetComponent<BreakablePlatform>();
    }

    public override void ResetObject() {
        platform.RespawnImmediatly();
    }
}
