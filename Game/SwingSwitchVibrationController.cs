/*
 * Drives one player's Switch rumble while they swing: each Update keeps a single vibration event
 * alive, eases its low amplitude toward a target taken from the player's speed, and finishes it
 * when swinging stops or the players split.
 */
using UnityEngine;

public class SwingSwitchVibrationController
{
    private const float HighVelocityBound = 30;
    private const float MaxVibration = 0.2f;

    private SwitchVibrationEvent duelEvent;
    private PlayerData player;

    private bool eventRegistered;
    private float velocity;

    public SwingSwitchVibrationController(PlayerData player)
    {
        this.player = player;
    }

    public void Update()
    {
        if (!eventRegistered)
        {
            eventRegistered = true;
            // Registered once, on the first Update, so that a split ends any running event.
            PlayerInfo.Instance.MergeData.PlayersSplit.AddListener(() =>
            {
                if (duelEvent != null)
                {
                    duelEvent.MarkFinished();
                    duelEvent = null;
                }
            });
        }
        if (player.State.Swinging)
        {
            if (duelEvent == null)
            {
                duelEvent = SwitchVibrationEvent.Create(0, 0);
                if (player.State.MergedToOtherPlayer) SwitchVibrationController.Instance.AddEvent(duelEvent);
                else SwitchVibrationController.Instance.AddEvent(player, duelEvent);
                velocity = 0;
            }
            // Speed maps linearly onto 0..MaxVibration and is clamped: a speed of 15 gives 0.5 *
            // 0.2 = 0.1, and any speed of 30 or more gives 0.2.
            float target = Mathf.InverseLerp(0, HighVelocityBound, player.PhysicsData.Velocity.magnitude) * MaxVibration;
            duelEvent.LowAmplitude = Mathf.SmoothDamp(duelEvent.LowAmplitude, target, ref velocity, 0.1f);
        }
        else if (duelEvent != null)
        {
            duelEvent.MarkFinished();
            duelEvent = null;
        }
    }
}
