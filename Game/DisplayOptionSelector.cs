/*
 * Lists every connected display with its 1-based number and rendering size, and moves the game to
 * the chosen display when the selector closes. The move runs as a coroutine. It stores the display
 * index in PlayerPrefs, leaves fullscreen, resizes to the display's size, goes back to fullscreen,
 * and waits two frames between each step. Finally it rebuilds the resolution list.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(OptionSelector))]
public class DisplayOptionSelector : MonoBehaviour {
  private OptionSelector optionSelector;

  public void SetNewDisplay() {
    // Nothing happens when the chosen display already matches the index stored in PlayerPrefs.
    if(GetCurrentDisplayIndex() != GetDisplayIndex((Display)optionSelector.SelectedOption.Data)) {
      StartCoroutine(ChangeDisplay((Display)optionSelector.SelectedOption.Data));
    }
  }

  /// <summary>
  /// Does nothing until Start has fetched the OptionSelector. Option positions match
  /// Display.displays indices, so SetSelected can use the stored index directly.
  /// </summary>
  public void RebuildOptionSelector() {
    if(optionSelector != null) {
      List<OptionSelector.Option> options = new List<OptionSelector.Option>();

      int displayIndex = 1;
      foreach(var display in Display.displays) {
        options.Add(new OptionSelector.Option() {
          Name = string.Format("Display {0} ({1} x {2})", displayIndex, display.renderingWidth, display.renderingHeight),
          Data = display
        });

        displayIndex++;
      }

      optionSelector.SetOptions(options);
      optionSelector.SetSelected(GetCurrentDisplayIndex());
    }
  }

  private void Start() {
    optionSelector = GetComponent<OptionSelector>();

    RebuildOptionSelector();

    optionSelector.SelectorClosed.AddListener(SetNewDisplay);
  }

  private int GetCurrentDisplayIndex() {
    // Defaults to 0 when the key has never been written.
    return PlayerPrefs.GetInt("UnitySelectMonitor", 0);
  }

  private IEnumerator ChangeDisplay(Display display) {
    PlayerPrefs.SetInt("UnitySelectMonitor", GetDisplayIndex(display));

    yield return null;
    yield return null;

    Screen.fullScreen = false;

    yield return null;
    yield return null;

    Screen.SetResolution(display.renderingWidth, display.renderingHeight, Screen.fullScreen);

    yield return null;
    yield return null;

    Screen.fullScreen = true;

    yield return null;
    yield return null;

    FindObjectOfType<ResolutionOptionSelector>().RebuildDropdown();
  }

  /// <summary>
  /// Falls back to 0 when the display is no longer in Display.displays.
  /// </summary>
  private int GetDisplayIndex(Display display) {
    for (int i = 0; i < Display.displays.Length; ++i) {
      if (Display.displays[i] == display) return i;
    }
    return 0;
  }
}
