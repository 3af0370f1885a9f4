/*
 * Offers High, Med and Low particle quality with translated names and writes the choice to
 * CustomQuality as soon as an option is picked. On a language change the options are rebuilt and
 * the current level is selected again. The listener is removed in OnDestroy.
 */
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(OptionSelector))]
public class ParticlesOptionSelector : MonoBehaviour {
  private OptionSelector optionSelector;
  private bool refreshingValue;

  void Start () {
    optionSelector = GetComponent<OptionSelector>();

    RebuildOptions();

    optionSelector.OptionSelected.AddListener((object data) => {
      OptionSelector.Option option = (OptionSelector.Option)data;

      // Data holds the QualityLevel itself, so it casts back directly.
      CustomQuality.Instance.ParticlesQuality = (CustomQuality.QualityLevel)option.Data;
    });

    CustomQuality.Instance.LanguageUpdated.AddListener(UpdateLanguage);
  }

  private void UpdateLanguage() {
    RebuildOptions();
  }

  private void RebuildOptions() {
    // The list order is the order the selector shows, from High down to Low.
    var options = new List<OptionSelector.Option>() {
      new OptionSelector.Option() {
        Name = StringLanguageLibrary.Instance.GetString("High", CustomQuality.Instance.Language),
        Data = CustomQuality.QualityLevel.High
      },
      new OptionSelector.Option() {
        Name = StringLanguageLibrary.Instance.GetString("Med", CustomQuality.Instance.Language),
        Data = CustomQuality.QualityLevel.Medium
      },
      new OptionSelector.Option() {
        Name = StringLanguageLibrary.Instance.GetString("Low", CustomQuality.Instance.Language),
        Data = CustomQuality.QualityLevel.Low
      }
    };

    optionSelector.SetOptions(options);
    // The option is matched by its QualityLevel data, not by position.
    optionSelector.SetSelectedData(CustomQuality.Instance.ParticlesQuality);
  }

  private void OnDestroy() {
    CustomQuality.Instance.LanguageUpdated.RemoveListener(UpdateLanguage);
  }
}
