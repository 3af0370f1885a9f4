using System;
using nn.hid;
using UnityEngine;

/// <summary>
/// The Switch with two Pro Controllers (at No1 and No2), one a player as the set-up screen leaves
/// them, for as long as a test holds it; then the desktop platform and its input again.
/// </summary>
public sealed class SwitchPads : IDisposable
{
    public SwitchPads()
    {
        EngineLoop.Platform = RuntimePlatform.Switch;
        InputHandler.ResetInput();
        Npad.Connect(NpadId.No1, NpadStyle.FullKey);
        Npad.Connect(NpadId.No2, NpadStyle.FullKey);
        SwitchControllerManager.SetSinglePlayerMode(false);
        InputHandler.PlayerOneSwitchInputSource.SetNPadId(NpadId.No1);
        InputHandler.PlayerTwoSwitchInputSource.SetNPadId(NpadId.No2);
        // What a level's load does (InputHandler's sceneLoaded handler is subscribed once, by its
        // static constructor, and an engine restart drops it); an earlier test's pad selector may
        // have left the popup off.
        InputHandler.SetAllowSwitchControllerPopup(true);
    }

    /// <summary>The buttons held on the pad at this id for one frame, then released for one.</summary>
    public static void Press(NpadId id, NpadButton buttons)
    {
        Npad.SetInput(id, buttons);
        EngineLoop.Step();
        Npad.SetInput(id, 0);
        EngineLoop.Step();
    }

    /// <summary>The value the given motor (0 left, 1 right) of the pad at this id was last sent.</summary>
    public static VibrationValue Rumble(NpadId id, int motor = 0)
    {
        VibrationDeviceHandle[] handles = new VibrationDeviceHandle[2];
        Vibration.GetDeviceHandles(handles, 2, id, NpadStyle.FullKey);
        return Vibration.GetSentValue(handles[motor]);
    }

    public void Dispose()
    {
        Npad.Connect(NpadId.No1, NpadStyle.None);
        Npad.Connect(NpadId.No2, NpadStyle.None);
        SwitchControllerManager.UpdateStyles();
        SwitchControllerManager.DeactivateListeningMode();
        SwitchControllerManager.ClearConfirmationListeners();
        EngineLoop.Platform = RuntimePlatform.WindowsPlayer;
        InputHandler.ResetInput();
    }
}
