/*
 * Activates while the player is in the slingshot state chosen in the inspector, mapping each enum
 * value to a player state flag.
 */
using UnityEngine;

[System.Serializable]
public class SlingshotIdleEmotion : IdleEmotion {
    [SerializeField]
    [Tooltip("The state of the slingshot to fire this idle emotion")]
    public SlingshotState slingshotState;

    public override bool IsActive(PlayerState state) {
        if (slingshotState == SlingshotState.InSlingshotCup) {
            return state.InSlingshotCup;
        }
        else if (slingshotState == SlingshotState.SlingshotStretching) {
            return state.StretchingSlingshot;
        }
        else { // SLINGSHOT FLUNG
            return state.Slingshotting;
        }
    }

    public enum SlingshotState {
        InSlingshotCup,
        SlingshotStretching,
        SlingshotFlung
    }
}
