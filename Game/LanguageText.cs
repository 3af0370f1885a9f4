using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// This component is added to text elements that should update according to the game's current language
/// </summary>
public class LanguageText : MonoBehaviour
{
    [SerializeField]
    private string stringName;

    private Font standardFont;

    /// <summary>
    /// Update a text component to display the current language
    /// </summary>
    public void UpdateText()
    {
        //Load the appriate text for the current language
        string textToDisplay = StringLanguageLibrary.Instance.GetString(stringName, CustomQuality.Instance.Language);
        // Text and image share one key. An unknown key gives an empty string and a null sprite.
        var imageToDisplay = StringLanguageLibrary.Instance.GetImage(stringName, CustomQuality.Instance.Language);

        //Remove white space
        textToDisplay = textToDisplay.Trim();

        //Update UI text component if this gameobject has one
        var uitext = GetComponent<Text>();
        if (uitext != null)
        {
            uitext.text = textToDisplay;

            // Captured only the first time, before any swap, so leaving Japanese restores the font
            // the component started with.
            if (standardFont == null)
                standardFont = uitext.font;

            //Ideally this would be done similar to PlayerUIText but there were scaling issues with it
            if (CustomQuality.Instance.Language == Language.Japanese)
                uitext.font = StringLanguageLibrary.Instance.JapaneseFont;
            else
                uitext.font = standardFont;
        }

        //Update 3D text component if this gameobject has one
        var textmesh = GetComponent<TextMesh>();
        if (textmesh != null)
        {
            textmesh.text = textToDisplay;

            if (standardFont == null)
                standardFont = textmesh.font;
        }

        //If this gameobject has a UI image component
        var image = GetComponent<Image>();
        if (image != null)
        {
            image.sprite = imageToDisplay;
        }

        //If this gameobject has a sprite renderer component
        var spriteRenderer = GetComponent<SpriteRenderer>();
        if (spriteRenderer != null)
        {
            spriteRenderer.sprite = imageToDisplay;
        }
    }

    #region Unity Methods
    private void Start()
    {
        // The language is applied once here. Later language changes need UpdateText to be called
        // again.
        UpdateText();
    }

    #endregion

}
