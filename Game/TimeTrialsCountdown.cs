using UnityEngine;

/// <summary>
/// Script is attached onto the countdown prefab
/// </summary>
public class TimeTrialsCountdown : MonoBehaviour
{
    /// <summary>
    /// Called by animation end event
    /// </summary>
    public void StartTimer()
    {
        // This is called from the countdown animation's end event. It starts the first Timer found
        // in the scene.
        FindObjectOfType<Timer>().StartTimer();
        PlayerInfo.Instance.TogglePlayerReceiveInput(true);

        //let the players move again
        PlayerInfo.Instance.PlayerOneData.PhysicsData.PositionLocked = false;
        PlayerInfo.Instance.PlayerTwoData.PhysicsData.PositionLocked = false;

        PauseControl.Instance.PauseDisabled = false;
    }

    /// <summary>
    /// Run when the countdown is created, before the timer is started
    /// </summary>
    void Start()
    {
        // Input, position locks and pause are all taken away here, and StartTimer gives all three
        // back together. Changing one side means changing the other.
        PlayerInfo.Instance.TogglePlayerReceiveInput(false);

        //don't want the player moving into the region until timer is started
        PlayerInfo.Instance.PlayerOneData.PhysicsData.PositionLocked = true;
        PlayerInfo.Instance.PlayerTwoData.PhysicsData.PositionLocked = true;

        //we don't want the player accidently pausing the timer before it's started
        PauseControl.Instance.PauseDisabled = true; 
    }
}
