/*
 * Tracks whether the merged players are in water together. WaterSnakeActive stays true for 1.5
 * seconds after the last Update in which both were in water while merged, so Update must run each
 * frame to refresh that timestamp. Splitting resets the timestamp, which ends the grace period at
 * once.
 */
using UnityEngine;

public class MergedWaterController
{
    private PlayerInfo playerInfo;
    private PlayerData playerOne;
    private PlayerData playerTwo;

    private float waterSnakeLastActiveTime = float.MinValue;

    public MergedWaterController(PlayerInfo info)
    {
        playerInfo = info;
        playerOne = info.PlayerOneData;
        playerTwo = info.PlayerTwoData;
    }

    public bool WaterSnakeActive
    {
        get
        {
            // With float.MinValue as the last time, the difference is huge, so this stays false
            // until Update records a real time.
            return playerInfo.PlayersMerged && Time.time - waterSnakeLastActiveTime < 1.5f;
        }
    }

    public float LastPlayerJumpTime
    {
        get;
        private set;
    }

    private bool WaterSnakeValid
    {
        get
        {
            return playerOne.State.InWater && playerTwo.State.InWater && playerInfo.PlayersMerged;
        }
    }

    private float MergeJumpPeriod
    {
        get
        {
            return playerOne.MovementData.MovementParameters.water.MergedWaterJumpPeriod;
        }
    }


    public void SetActiveJumpPlayer(PlayerData player)
    {
        LastPlayerJumpTime = Time.time;
    }

    public void Update()
    {
        if (WaterSnakeValid)
        {
            waterSnakeLastActiveTime = Time.time;
        }
        else if (!playerInfo.PlayersMerged)
        {
            waterSnakeLastActiveTime = float.MinValue;
        }
    }
}
