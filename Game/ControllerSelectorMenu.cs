/*
 * Lets a button cycle the gamepad assigned to one player through InputHandler's available devices,
 * and shows the connected device name or "None". If the chosen device belongs to the other player,
 * that player is disconnected first and then given null.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class ControllerSelectorMenu : MonoBehaviour {
  [SerializeField]
  private int playerIndex;
  private int lastSelectedIndex = 0;

  private GamepadInputSource inputSource;
  private GamepadInputSource otherInputSource;

  private void Start() {
    Text text = GetComponentInChildren<Text>();

    // playerIndex 0 takes player one's source and player two's as the other; any other value swaps
    // them.
    inputSource = playerIndex == 0 ? InputHandler.PlayerOneInputSource : InputHandler.PlayerTwoInputSource;
    otherInputSource = playerIndex == 0 ? InputHandler.PlayerTwoInputSource : InputHandler.PlayerOneInputSource;

    if (inputSource.Disconnected) {
      text.text = "None";
    } else {
      text.text = inputSource.InputDevice.Name;
    }

    inputSource.ControllerDisconnected.AddListener(() => {
      text.text = "None";
    });

    inputSource.ControllerConnected.AddListener(() => {
      text.text = inputSource.InputDevice.Name;
    });

    // Example with devices [A, B, C], this player on A, lastSelectedIndex 0: A matches its own
    // device, so the index moves to 1 and B is connected; the index then becomes 2, so the next
    // click offers C.
    GetComponent<Button>().onClick.AddListener(() => {
      List<InControl.UnityInputDevice> availableDevices = InputHandler.AvailableInputDeviecs;
      if (availableDevices.Count == 0) return;

      // The list can shrink between clicks, so an index past the end wraps back to 0.
      if (lastSelectedIndex >= availableDevices.Count)
        lastSelectedIndex = 0;

      if (availableDevices[lastSelectedIndex] == inputSource.InputDevice) {
        // With only one device and it already assigned, there is nothing to switch to.
        if (availableDevices.Count == 1) return;

        ++lastSelectedIndex;
        if (lastSelectedIndex >= availableDevices.Count)
          lastSelectedIndex = 0;
      }

      bool disconnectedOther = false;
      if (otherInputSource.InputDevice == availableDevices[lastSelectedIndex]) {
        otherInputSource.DisconnectCurrent();
        disconnectedOther = true;
      }

      inputSource.ConnectToNewDevice(availableDevices[lastSelectedIndex]);
      if (disconnectedOther)
        otherInputSource.ConnectToNewDevice(null);

      // Move past the device just taken so the next click starts from the following one.
      ++lastSelectedIndex;
    });
  }
}
