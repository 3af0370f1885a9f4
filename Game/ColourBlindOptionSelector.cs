/*
 * Builds the colour-blind mode picker from every ColorBlindMode value except None_Full, labelled
 * in the current language, and preselects the saved mode. Picking an option only updates a local
 * copy. Closing the selector writes that copy to SaveSystem, saves it, and tells
 * ColourBlindManager to reapply its profile.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ColourBlindOptionSelector : MonoBehaviour {
  private OptionSelector optionSelector;
  private ColorBlindMode mode;

  private void Start() {
    optionSelector = GetComponent<OptionSelector>();

    // The save has to be loaded before UpdateOptions and the mode field read
    // SaveSystem.Instance.ColourBlindMode.
    if (!SaveSystem.Instance.Loaded) {
      SaveSystem.Instance.Load();
    }

    UpdateOptions();

    mode = SaveSystem.Instance.ColourBlindMode;

    // Data holds the mode as an int, which is cast back to ColorBlindMode.
    optionSelector.OptionSelected.AddListener((object d) => {
      OptionSelector.Option option = (OptionSelector.Option)d;

      mode = (ColorBlindMode)option.Data;
    });

    optionSelector.SelectorClosed.AddListener(() => {
      SaveSystem.Instance.ColourBlindMode = mode;
      SaveSystem.Instance.Save();

      ColourBlindManager.Instance.UpdateProfile();
    });
  }

  private void UpdateOptions() {
    List<OptionSelector.Option> options =
      Enum.GetValues(typeof(ColorBlindMode))
        .Cast<ColorBlindMode>()
        .Where(c => c != ColorBlindMode.None_Full)
        .Select(c => {
          return new OptionSelector.Option() {
            Name = StringLanguageLibrary.Instance.GetString(c.ToString(), CustomQuality.Instance.Language),
            Data = (int)c
          };
        })
        .ToList();

    optionSelector.SetOptions(options);
    optionSelector.SetSelectedData((int)SaveSystem.Instance.ColourBlindMode);
  }
}
