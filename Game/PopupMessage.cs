using UnityEngine;
using UnityEngine.UI;
using System.Collections;

/// <summary>
/// A canvas representing a popup message in game for some in-game event
/// </summary>
public class PopupMessage : MonoBehaviour
{
    #region Instances
    /// <summary>
    /// Duration in seconds of each fade, used for both fading in and fading out.
    /// </summary>
    private const float FADE_TIME = 0.3f;
    
    // The singleton instance
    private static PopupMessage instance;
    
    // Background image object
    private Image background;
    
    // Text object
    private Text text;
    
    // Original background colour
    private Color backgroundCol;
    
    // Original text colour
    private Color textCol;
    
    // Transparent background
    private Color backgroundColClear;
    
    // Transparent text
    private Color textColClear;
    
    // Coroutine for fading the message
    private Coroutine fadeRoutine;
    #endregion
    
    #region Properties
    /// <summary>
    /// Accessor for the singleton instance
    /// </summary>
    public static PopupMessage Instance
    {
        // Looks for an existing popup in the scene before loading the prefab from Resources.
        get
        {
            // Check if an instance already exists
            if (instance == null)
            {
                // Check if one can be found
                instance = FindObjectOfType<PopupMessage>();
                if (instance == null)
                {
                    // Create the game object from a prefab
                    var go = (GameObject)Instantiate(Resources.Load("Prefabs/Popup Message Canvas"));
                    // Only a popup created from the prefab gets its canvas camera, Camera.main at
                    // creation time. initCanvas runs on both paths.
                    instance = go.GetComponent<PopupMessage>();

                    // Set up the canvas
                    instance.initCanvas();

                    // Assign the camera to the canvas
                    go.GetComponent<Canvas>().worldCamera = Camera.main;
                }
                else
                {
                    // Set up a popup already placed in the scene
                    instance.initCanvas();
                }
            }

            return instance;
        }
    }
    #endregion
    
    #region Methods
    /// <summary>
    /// Public method to show the message
    /// </summary>
    /// <param name="message">The message text</param>
	/// <param name="time">How many seconds the message lasts for</param>
    public void ShowMessage(string message, float time)
    {
        // If a message is already running, it is replaced without a fade-in, and its text and wait
        // time restart. Interrupting a fade-out jumps straight back to full colour.
        if (fadeRoutine != null)
        {
            // Stop the old coroutine, and restart it with the new message immediately beginning
            StopCoroutine(fadeRoutine);
            fadeRoutine = StartCoroutine(FadeMessage(message, time, false));
        }
        else
        {
            fadeRoutine = StartCoroutine(FadeMessage(message, time, true));
        }
    }
    
    /// <summary>
    /// Initialisation for a popup loaded at runtime or found in the scene
    /// </summary>
    private void initCanvas()
    {
        // Set up the initial properties
        background = GetComponentInChildren<Image>();
        text = GetComponentInChildren<Text>();
        
        backgroundCol = background.color;
        textCol = text.color;
        
        // The clear colours keep RGB and zero alpha, so the lerps change only transparency.
        backgroundColClear = new Color(backgroundCol.r, backgroundCol.g, backgroundCol.b, 0f);
        textColClear = new Color(textCol.r, textCol.g, textCol.b, 0f);
        
        // A freshly loaded popup starts fully transparent.
        background.color = backgroundColClear;
        text.color = textColClear;
    }
    
    /// <summary>
    /// Coroutine that deals with the message fading
    /// </summary>
    /// <param name="message">The message</param>
    /// <param name="time">The time until message fades</param>
    /// <param name="fadeIn">Whether it should fade in or not</param>
    /// <returns>Yield return</returns>
    IEnumerator FadeMessage(string message, float time, bool fadeIn)
    {
        text.text = message;
        
        if (fadeIn)
        {
            // Fade in the message
            float currTime = 0;
            // Advances with Time.deltaTime, which is scaled time. The fades and the WaitForSeconds
            // hold while Time.timeScale is 0.
            while (currTime < FADE_TIME)
            {
                // Fade in
                var fadeAmount = Mathf.InverseLerp(0f, FADE_TIME, currTime);
                background.color = Color.Lerp(backgroundColClear, backgroundCol, fadeAmount);
                text.color = Color.Lerp(textColClear, textCol, fadeAmount);
                
                currTime += Time.deltaTime;
                yield return null;
            }
        }
        
        // Snaps to full colour, because the last lerp step stops short of 1. This also covers the
        // path with no fade-in.
        background.color = backgroundCol;
        text.color = textCol;
        
        // Wait the specified time
        yield return new WaitForSeconds(time);
        
        // Fade out
        float curTime = 0;
        while (curTime < FADE_TIME)
        {
            // Reversed range, so the fade goes from 1 at time 0 down to 0 at FADE_TIME. For
            // example, 0.15 s gives 0.5.
            var fadeAmount = Mathf.InverseLerp(FADE_TIME, 0f, curTime);
            background.color = Color.Lerp(backgroundColClear, backgroundCol, fadeAmount);
            text.color = Color.Lerp(textColClear, textCol, fadeAmount);
            
            curTime += Time.deltaTime;
            yield return null;
        }
        
        text.color = textColClear;
        background.color = backgroundColClear;
        
        // Cleared so the next ShowMessage fades in again.
        fadeRoutine = null;
    }
    #endregion
}
