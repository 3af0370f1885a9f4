/*
 * Serializable settings for trampoline movement: bounce strength off a trampoline blob, and the
 * hover at the apex, which starts below a vertical speed threshold, fades gravity out, holds the
 * player still for HoverTime, then fades gravity back in.
 */
using System;
using UnityEngine;

[Serializable]
public class TrampolineParameters {
    [Tooltip("The amount which the blob bounces off a trampoline blob")] public float TrampolineBounciness;
    [Tooltip("The vertical speed the player must slow to before the trampoline hover activates and gravity begins to turn off")] public float StartHoverSlowSpeed;
    [Tooltip("The time it takes for gravity to go from full to 0 when the trampoline hover is activated (also the time the players vertical velocity will be slowed to 0)")] public float HoverGravityDisableTime;
    [Tooltip("The time the player will hover motionelss in air at the apex of a trampoline")] public float HoverTime;
    [Tooltip("The time it takes for gravity to be reactivated after a trampoline hover period is over")] public float HoverGravityActivateTime;
}
