/*
 * Lists the screen's distinct resolutions and applies the chosen one when the selector closes,
 * also resizing the environment camera's render texture. If the current screen size is not in the
 * list, it is added at the end. Options carry no data. A choice is found by its position in
 * ScreenResolutions, so the order that method returns must not change between building and
 * applying.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[RequireComponent(typeof(OptionSelector))]
public class ResolutionOptionSelector : MonoBehaviour {
  private OptionSelector optionSelector;

  public void UpdateResolution() {
    if(optionSelector.SelectedOptionIndex != GetCurrentScreenResolutionIndex()) {
      // Picking the extra current-size entry skips past every resolution, so FirstOrDefault yields
      // a default Resolution with zero width and height. The size check below then leaves the
      // screen as it is.
      Resolution? resolution = ScreenResolutions().Skip(optionSelector.SelectedOptionIndex).FirstOrDefault();
      if(resolution != null) {
        if(resolution.Value.width > 0 && resolution.Value.height > 0) {
          Screen.SetResolution(resolution.Value.width, resolution.Value.height, Screen.fullScreen);

          var cam = FindObjectOfType<EnvironmentCamera>();
          if (cam != null)
            cam.RenewRenderTexture(resolution.Value.width, resolution.Value.height);
        }
      }
    }
  }

  public void RebuildDropdown() {
    if(optionSelector != null) {
      List<OptionSelector.Option> options = new List<OptionSelector.Option>();

      var resolutions = ScreenResolutions().ToArray();
      foreach (Resolution res in resolutions) {
        options.Add(new OptionSelector.Option() {
          Name = string.Format("{0} x {1}", res.width, res.height)
        });
      }

      int i = GetCurrentScreenResolutionIndex();
      if (i < 0) {
        options.Add(new OptionSelector.Option() {
          Name = string.Format("{0} x {1}", Screen.width, Screen.height)
        });
      }
      // -1 means the current size is not in the list.
      Debug.Log("current resolution index: " + i);

      optionSelector.SetOptions(options);
      // When the current size is missing, the extra entry at the end is selected.
      optionSelector.SetSelected(i >= 0 ? i : options.Count - 1);
    }
  }

  private void Start() {
    optionSelector = GetComponent<OptionSelector>();

    RebuildDropdown();

    optionSelector.SelectorClosed.AddListener(UpdateResolution);
  }

  private int GetCurrentScreenResolutionIndex() {
    int index = 0;
    foreach (Resolution res in ScreenResolutions()) {
      if (res.width == Screen.width && res.height == Screen.height)
        return index;

      index++;
    }
    return -1;
  }

  /// <summary>
  /// Several refresh rates of one size collapse into one entry. For example, 1920 x 1080 at two
  /// rates keeps whichever comes later in Screen.resolutions. The grouped sequence is then
  /// reversed.
  /// </summary>
  private IEnumerable<Resolution> ScreenResolutions() {
    return Screen.resolutions
      .GroupBy(n => new { n.width, n.height })
      .Select(g => g.Last())
      .Reverse();
  }
}
