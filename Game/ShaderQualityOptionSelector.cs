/*
 * Fills a sibling OptionSelector with localised High, Medium and Low shader quality choices,
 * preselects the current CustomQuality setting and writes each new selection back to
 * CustomQuality. The list is rebuilt whenever the language changes, so the labels follow the new
 * language.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(OptionSelector))]
public class ShaderQualityOptionSelector : MonoBehaviour
{
	private OptionSelector optionSelector;
	private bool refreshingValue;

	// Use this for initialization
	private void Start()
	{
		optionSelector = GetComponent<OptionSelector>();

		RebuildDropdown();

		// This listener is added after the first RebuildDropdown, so the broadcast from that first
		// preselection reaches no listener here; later rebuilds write the unchanged quality back.
		optionSelector.OptionSelected.AddListener((data) => {
			OptionSelector.Option option = (OptionSelector.Option)data;
			CustomQuality.Instance.ShaderQuality = (CustomQuality.QualityLevel)option.Data;
		});

		CustomQuality.Instance.LanguageUpdated.AddListener(UpdateLanguage);
	}
	void OnDestroy() {

		CustomQuality.Instance.LanguageUpdated.RemoveListener(UpdateLanguage);
	}

	private void RebuildDropdown() {

		List<OptionSelector.Option> options = new List<OptionSelector.Option>();
		options.Add(new OptionSelector.Option() {
			Name = StringLanguageLibrary.Instance.GetString(CustomQuality.QualityLevel.High.ToString(), CustomQuality.Instance.Language),
			Data = CustomQuality.QualityLevel.High
		});

		options.Add(new OptionSelector.Option() {
			Name = StringLanguageLibrary.Instance.GetString("Med", CustomQuality.Instance.Language),
			Data = CustomQuality.QualityLevel.Medium
		});

		options.Add(new OptionSelector.Option() {
			Name = StringLanguageLibrary.Instance.GetString(CustomQuality.QualityLevel.Low.ToString(), CustomQuality.Instance.Language),
			Data = CustomQuality.QualityLevel.Low
		});

		optionSelector.SetOptions(options);
		optionSelector.SetSelectedData(CustomQuality.Instance.ShaderQuality, true);
	}

	private void UpdateLanguage() {
		RebuildDropdown();
	}
}
