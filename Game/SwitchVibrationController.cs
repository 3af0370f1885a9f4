/*
 * Mixes queued rumble events into one amplitude pair per player each frame and sends it to that
 * player's pad motors through the nn.hid vibration API. ReInitPlayerVibrationDevices has to run
 * before Update can drive a pad, because it fills the handle and info arrays that SetVibration and
 * SendValue read. Each Update calls UpdatePlayerEvents for player one and then player two. That
 * call ticks and sums the events, swaps finished ones for their follow events and passes the sum
 * to SetVibration. The removeEvents and addEvents lists are scratch space shared by both calls and
 * emptied at the end of each.
 */
using nn.hid;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;

public class SwitchVibrationController
{
    public enum VibratePlayer
    {
        PlayerOne, PlayerTwo
    }

    /// <summary>
    /// True when the pad style has two motors, so SetVibration also drives the second handle slot.
    /// </summary>
    private bool playerOneMultipleHandles;
    private bool playerTwoMultipleHandles;

    /// <summary>
    /// Two slots per player, one per motor; a single left or right joy-con fills only slot 0.
    /// </summary>
    private VibrationDeviceHandle[] playerOneHandle = new VibrationDeviceHandle[2];
    private VibrationDeviceHandle[] playerTwoHandle = new VibrationDeviceHandle[2];

    private VibrationDeviceInfo[] playerOneInfo = new VibrationDeviceInfo[2];
    private VibrationDeviceInfo[] playerTwoInfo = new VibrationDeviceInfo[2];

    private List<SwitchVibrationEvent> playerOneEvents = new List<SwitchVibrationEvent>();
    private List<SwitchVibrationEvent> playerTwoEvents = new List<SwitchVibrationEvent>();

    /// <summary>
    /// Changes to an event list are gathered while UpdatePlayerEvents walks it by index and applied
    /// afterwards, so no element is skipped or visited twice mid-loop.
    /// </summary>
    private List<SwitchVibrationEvent> removeEvents = new List<SwitchVibrationEvent>();
    private List<SwitchVibrationEvent> addEvents = new List<SwitchVibrationEvent>();

    // reuse vibration vector to avoid gabage
    private VibrationValue playerOneValue = VibrationValue.Make();
    private VibrationValue playerTwoValue = VibrationValue.Make();

    #region Public properties
    /// <summary>
    /// Looked up from the LifetimeManager's persistent scope on every access rather than cached
    /// here.
    /// </summary>
    public static SwitchVibrationController Instance
    {
        get
        {
            return LifetimeManager.Instance.GetService<SwitchVibrationController>(LifetimeManager.Scope.Persistent);
        }
    }

    /// <summary>
    /// Last high amplitude sent to player one, after any handheld halving; only SetVibration sets
    /// it.
    /// </summary>
    public float PlayerOneHighAmpVibration
    {
        get;
        private set; // Required for mock
    }

    public float PlayerOneLowAmpVibration
    {
        get;
        private set; // Required for mock
    }

    public float PlayerTwoHighAmpVibration
    {
        get;
        private set; // Required for mock
    }

    public float PlayerTwoLowAmpVibration
    {
        get; private set; // Required for mock
    }


    /// <summary>
    /// Joins both info slots; a slot the last device fetch did not fill shows a default-constructed
    /// info.
    /// </summary>
    public string PlayerOneVibrationInfo
    {
        get
        {
            return playerOneInfo[0].ToString() + ", " + playerOneInfo[1].ToString();
        }
    }

    public string PlayerTwoVibrationInfo
    {
        get
        {
            return playerTwoInfo[0].ToString() + ", " + playerTwoInfo[1].ToString();
        }
    }

    /// <summary>
    /// All four handle slots, player one's first, as one sequence for InitialiseDevices.
    /// </summary>
    private IEnumerable<VibrationDeviceHandle> DeviceHandles
    {
        get
        {
            return playerOneHandle.Concat(playerTwoHandle);
        }
    }
    #endregion

    #region Public functions

    public void Init()
    {
        ReInitPlayerVibrationDevices();
    }

    /// <summary>
    /// Fetches the motor handles of each player's current pad and initialises them.
    /// </summary>
    public void ReInitPlayerVibrationDevices()
    {
        // Handles are fetched for both players before any device is initialised, so
        // InitialiseDevices works on the current slots.
        GetVibrationHandles(playerOneHandle, playerOneInfo, InputHandler.PlayerOneSwitchInputSource, ref playerOneMultipleHandles);
        GetVibrationHandles(playerTwoHandle, playerTwoInfo, InputHandler.PlayerTwoSwitchInputSource, ref playerTwoMultipleHandles);
        InitialiseDevices(DeviceHandles);
    }

    /// <summary>
    /// Main update loop for vibration
    /// </summary>
    public void Update()
    {
        UpdatePlayerEvents(playerOneEvents, VibratePlayer.PlayerOne, playerOneValue);
        UpdatePlayerEvents(playerTwoEvents, VibratePlayer.PlayerTwo, playerTwoValue);
    }

    /// <summary>
    /// Vibrates both players' pads. The one event sits in both lists, so a caller that keeps it
    /// changes or finishes both rumbles; it counts its time down once a frame.
    /// </summary>
    public void AddEvent(SwitchVibrationEvent e)
    {
        playerOneEvents.Add(e);
        playerTwoEvents.Add(e);
    }

    public void AddEvent(VibratePlayer player, SwitchVibrationEvent e)
    {
        (player == VibratePlayer.PlayerOne ? playerOneEvents : playerTwoEvents).Add(e);
    }

    public void AddEvent(PlayerData player, SwitchVibrationEvent e)
    {
        // Any PlayerData other than PlayerOneData is routed to player two.
        AddEvent(player == PlayerInfo.Instance.PlayerOneData ? VibratePlayer.PlayerOne : VibratePlayer.PlayerTwo, e);
    }

    /// <summary>
    /// Stops all events for both players
    /// </summary>
    public void ClearAllEvents()
    {
        // Drops the events without marking them finished; on the next Update both lists are empty,
        // so zero amplitude is sent to both pads.
        playerOneEvents.Clear();
        playerTwoEvents.Clear();
    }
    #endregion

    #region Private Functions

    /// <summary>
    /// Fills one controller's handle and info slots and sets hasMultiple from its style.
    /// </summary>
    private void GetVibrationHandles(VibrationDeviceHandle[] handle, VibrationDeviceInfo[] info, SwitchControllerInputSource controller, ref bool hasMultiple)
    {
        int maxCount = 2;

        // Example: a lone JoyLeft gives maxCount 1 and hasMultiple false; any other style gives 2
        // and true.
        if (controller.Style == nn.hid.NpadStyle.JoyLeft || controller.Style == nn.hid.NpadStyle.JoyRight)
        {
            //Single joy-cons have one motor

            maxCount = 1;
        }
        else
        {
            //Everything else has two motors

            maxCount = 2;
        }

        hasMultiple = maxCount > 1;

        // count is the number of handles the API wrote into the array.
        int count = nn.hid.Vibration.GetDeviceHandles(handle, maxCount, controller.NpadId, controller.Style);

        //In case someone messes with something
        if (count <= 2)
        {
            for (int i = 0; i < count; i++)
            {
                nn.hid.Vibration.GetDeviceInfo(ref info[i], handle[i]);
            }

            //Fill out remainder with defaults
            for (int i = count; i < 2; i++)
            {
                // Resets info slots past count, for example slot 1 after a single joy-con, so the
                // info strings do not keep an earlier pad's data.
                info[i] = new nn.hid.VibrationDeviceInfo();
            }
        }
    }

    private void InitialiseDevices(IEnumerable<VibrationDeviceHandle> handles)
    {
        foreach (VibrationDeviceHandle handle in handles)
        {
            nn.hid.Vibration.InitializeDevice(handle);
        }
    }

    /// <summary>
    /// Builds a multi-line report of all four info slots, two under each player heading.
    /// </summary>
    private string GetVibrationDeviceDebugInfo()
    {
        StringBuilder builder = new StringBuilder();

        builder.AppendLine("Player one devices:");
        foreach (VibrationDeviceInfo info in playerOneInfo)
        {
            builder.AppendLine(info.ToString());
        }

        builder.AppendLine("Player two devices:");
        foreach (VibrationDeviceInfo info in playerTwoInfo)
        {
            builder.AppendLine(info.ToString());
        }

        return builder.ToString();
    }

    /// <summary>
    /// Sums the amplitudes of every running event; for example, events with low amplitudes 0.5 and
    /// 0.4 give 0.9, and nothing here clamps the sum.
    /// </summary>
    private void UpdatePlayerEvents(List<SwitchVibrationEvent> events, VibratePlayer player, VibrationValue value)
    {
        value.amplitudeLow = 0;
        value.amplitudeHigh = 0;

        for (int i = 0; i < events.Count; i++)
        {
            SwitchVibrationEvent e = events[i];

            // SwitchVibrationEvent.Update ignores a second call in the same frame, so an event in
            // both players' lists counts down once per frame.
            e.Update();

            // A finished event adds nothing this frame; its follow event joins the list after the
            // loop and is first ticked on the next frame.
            if (e.EventFinished)
            {
                removeEvents.Add(e);

                if (e.FollowEvent != null)
                {
                    addEvents.Add(e.FollowEvent);
                }

                continue;
            }

            value.amplitudeLow += e.LowAmplitude;
            value.amplitudeHigh += e.HighAmplitude;
        }

        foreach (var r in removeEvents)
        {
            events.Remove(r);
        }

        foreach (var a in addEvents)
        {
            events.Add(a);
        }

        removeEvents.Clear();
        addEvents.Clear();

        SetVibration(player, value);
    }

    private void SetVibration(VibratePlayer player, VibrationValue value)
    {
        // Example: a summed high amplitude of 0.8 is sent as 0.4 while handheld mode is active.
        if (SwitchControllerManager.HandheldActive)
        {
            // Always set a reduction in hand held mode, because it is very strong
            value.amplitudeHigh /= 2;
            value.amplitudeLow /= 2;
        }

        if (player == VibratePlayer.PlayerOne)
        {
            PlayerOneHighAmpVibration = value.amplitudeHigh;
            PlayerOneLowAmpVibration = value.amplitudeLow;

            // Slot 0 always receives the value; slot 1 receives it only for two-motor styles.
            SendValue(playerOneHandle[0], value);

            if (playerOneMultipleHandles)
            {
                SendValue(playerOneHandle[1], value);
            }
        }
        else
        {
            PlayerTwoHighAmpVibration = value.amplitudeHigh;
            PlayerTwoLowAmpVibration = value.amplitudeLow;

            SendValue(playerTwoHandle[0], value);

            if (playerTwoMultipleHandles)
            {
                SendValue(playerTwoHandle[1], value);
            }
        }
    }

    private void SendValue(VibrationDeviceHandle handle, VibrationValue value)
    {
        // Skips a handle whose storage is zero, as in an array slot the API never wrote to.
        if (handle._storage != 0)
        {
            nn.hid.Vibration.SendValue(handle, value);
        }
    }
    #endregion

}
