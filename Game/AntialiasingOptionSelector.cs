using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(OptionSelector))]
public class AntialiasingOptionSelector : MonoBehaviour
{
    private OptionSelector optionSelector;

    /// <summary>
    /// Offers 8x, 4x and 2x antialiasing and preselects the current setting. Choosing one writes it
    /// straight to QualitySettings.
    /// </summary>
    private void Start()
    {
        this.optionSelector = GetComponent<OptionSelector>();

        List<OptionSelector.Option> options = new List<OptionSelector.Option>();
        options.Add(new OptionSelector.Option() {Name = "8x", Data = 8});
        options.Add(new OptionSelector.Option() {Name = "4x", Data = 4});
        options.Add(new OptionSelector.Option() {Name = "2x", Data = 2});

        optionSelector.SetOptions(options);
        optionSelector.SetSelectedData(QualitySettings.antiAliasing);

        optionSelector.OptionSelected.AddListener(data =>
        {
            OptionSelector.Option option = (OptionSelector.Option)data;
            // Data holds a boxed int, so it must be cast back to int.
            QualitySettings.antiAliasing = (int) option.Data;
        });
    }
}
