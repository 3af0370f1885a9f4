using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/// <summary>
/// This component is added to a button in order for the button to toggle through language options
/// </summary>
public class ToggleLanguageButton : MonoBehaviour
{
    private Text buttonText;

    /// <summary>
    /// Toggle languages and update UI elements/button text to reflect the new language
    /// </summary>
    public void ToggleLanguage()
    {
        // Marks the choice as explicit, so Start no longer overrides it from the Steam language.
        CustomQuality.Instance.LanguageSelected = true;

        //Move languages from english->.....->italian->english->.....->italian->english
        if ((int)CustomQuality.Instance.Language >= 6)        //Hardcoded cast from last element of Language enum
            CustomQuality.Instance.UpdateLanguage(Language.English);
        else
            CustomQuality.Instance.UpdateLanguage((Language)((int)CustomQuality.Instance.Language + 1));

        UpdateButtonText();
    }


    private void Start()
    {
        buttonText = GetComponentInChildren<Text>();

        //If a language has not been selected, select the language based on steams language
        if (!CustomQuality.Instance.LanguageSelected)
        {
            //Select language based on steams language
            string language = SteamUtils.Instance.GetLanguage().ToLower().Trim();
            switch(language)
            {
                case "english":   CustomQuality.Instance.UpdateLanguage(Language.English);    break;
                case "german":    CustomQuality.Instance.UpdateLanguage(Language.German);     break;
                case "japanese":  CustomQuality.Instance.UpdateLanguage(Language.Japanese);   break;
                case "french":    CustomQuality.Instance.UpdateLanguage(Language.French);     break;
                case "chinese":   CustomQuality.Instance.UpdateLanguage(Language.Chinese);    break;
                case "spanish":   CustomQuality.Instance.UpdateLanguage(Language.Spanish);    break;
                case "italian":   CustomQuality.Instance.UpdateLanguage(Language.Italian);    break;
            }
        }

        // Called after the possible auto-selection, so the button shows the language actually in
        // use.
        UpdateButtonText();

        var input = FindObjectOfType<UIInputManager>();
        // Left and right both step forward through the list, and only while this button is the
        // selected UI object.
        input.DirectionPressed.AddListener((data) =>
        {
            var direction = (MoveDirection)data;
            if (input.CurrentSelectedObject == gameObject)
            {
                if (direction == MoveDirection.Right || direction == MoveDirection.Left)
                {
                    ToggleLanguage();
                }
            }
        });
    }

    /// <summary>
    /// Update the button to display the appropriate language text based on the game's current language
    /// </summary>
    private void UpdateButtonText()
    {
        string currentLanguage;
        switch (CustomQuality.Instance.Language)
        {
            case Language.Chinese: currentLanguage = "中文"; break;
            case Language.Japanese: currentLanguage = "日本語"; break;
            case Language.French: currentLanguage = "Français"; break;
            case Language.German: currentLanguage = "Deutsche"; break;
            case Language.Spanish: currentLanguage = "Español"; break;
            case Language.Italian: currentLanguage = "Italiano"; break;
            // Any other value is displayed as English.
            case Language.English: default: currentLanguage = "English"; break;
        }

        //Display button text ("< language >")
        buttonText.text = "< " + currentLanguage + " >";
    }
}
