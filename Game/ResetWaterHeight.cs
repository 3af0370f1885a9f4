/*
 * On reset, moves the water zone to the height marker at waterHeightIndex. When setWaterSpeed is
 * ticked, it also assigns waterSpeed as the height-change speed and calls ChangeWaterHeight with
 * 10.
 */
using UnityEngine;

public class ResetWaterHeight : RespawnResettable {
    [SerializeField]
    private WaterZone waterZone;

    [SerializeField]
    [Tooltip("The index of the height marker to reset the water to")]
    private int waterHeightIndex;

    [SerializeField]
    [Tooltip("Whether to also set the water speed")]
    private bool setWaterSpeed;

    [SerializeField]
    [Tooltip("The new water speed if the above is checked")]
    private float waterSpeed;

    public override void ResetObject() {
        waterZone.SetWaterHeight(waterHeightIndex, true, true);
        if(setWaterSpeed) {
            waterZone.ChangeHeightSpeed = waterSpeed;
            waterZone.ChangeWaterHeight(10);
        }
    }
}
