/*
 * Fades the screen in or out by drawing a full-screen colour, with an optional overlay texture,
 * through OnGUI. The component is a lazily created singleton added to the main camera. StartFade
 * sets the starting alpha at once and waits the initial delay through LifetimeManager. It then
 * runs FadeRoutine, which steps alpha through SetNewColour each frame and calls the completion
 * action at the end. A 1×1 texture holds the current colour and is re-uploaded only when that
 * colour changes.
 */
using UnityEngine;
using System;
using System.Collections;

public class ScreenFade : MonoBehaviour
{
    const int GUIDepth = -1000;

    static ScreenFade instance;
    public static ScreenFade Instance
    {
        get
        {
            if (instance == null)
            {
                instance = Camera.main.gameObject.AddComponent<ScreenFade>();
                instance.Initialise();
            }

            return instance;
        }
    }

    GUIStyle flatColourStyle = new GUIStyle();
    Texture2D controlsTexture;
    Texture2D overlayTexture;
    Texture2D flatColourTexture;

    public Texture2D ControlsTexture { get { return controlsTexture; } }

    Color currentColour;

    Action onComplete;
    Coroutine currentFadeCoroutine;
    int fadeId;

    public void StartFade(Color fadeColour, Texture2D overlayTexture , float initialDelay, float fadeTime, bool colourFadeIn, Action onComplete)
    {
        if(currentFadeCoroutine != null)
            StopCoroutine(currentFadeCoroutine);

        // The id lets a delayed start from an earlier call see that a newer StartFade has replaced
        // it, and then do nothing.
        var thisFadeId = ++fadeId;
        this.onComplete = onComplete;
        this.overlayTexture = overlayTexture;
        // The screen shows the start state during the delay: clear before fading colour in, opaque
        // before fading it out.
        fadeColour.a = colourFadeIn ? 0 : 1;
        SetNewColour(fadeColour);
        
        currentFadeCoroutine = LifetimeManager.Instance.DelayedCallback(initialDelay, (() => { if (thisFadeId == fadeId) currentFadeCoroutine = StartCoroutine(FadeRoutine(fadeTime, colourFadeIn)); }));
    }

    void Initialise()
    {
        flatColourTexture = new Texture2D(1, 1);
        controlsTexture = Resources.Load<Texture2D>("RuntimeTextures/Pause Control Texture");
        flatColourStyle.normal.background = flatColourTexture;
        overlayTexture = null;
    }

    private void OnGUI()
    { 
        if (currentColour.a > 0)
        {
            // A very low depth keeps the fade drawn above other OnGUI content.
            GUI.depth = GUIDepth;
            GUI.Label(new Rect(-10, -10, Screen.width + 10, Screen.height + 10), flatColourTexture, flatColourStyle);
            if(overlayTexture != null)
            {
                // The overlay takes the fade's alpha through GUI.color, which is then restored so
                // later GUI calls are not tinted.
                var originalGUIColour = GUI.color;
                var newGUIColour = originalGUIColour;
                newGUIColour.a = currentColour.a;
                GUI.color = newGUIColour;
                GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), overlayTexture);
                GUI.color = originalGUIColour;
            }
        }
    }        

    IEnumerator FadeRoutine(float fadeTime, bool colourFadeIn)
    { 
        var currentTime = 0f;
        
        while(currentTime < fadeTime)
        {
            // For example, in a 0.5 s fade at 0.125 s, alpha is 0.25 when fading in and 0.75 when
            // fading out.
            var alpha = Mathf.InverseLerp(0f, fadeTime, currentTime);
            
            if(!colourFadeIn)
                alpha = 1 - alpha;
            
            var col = currentColour;
            col.a = alpha;
            SetNewColour(col);
            currentTime += Time.deltaTime;
            yield return null;
        }

        var finalCol = currentColour;
        finalCol.a = colourFadeIn ? 1 : 0;
        SetNewColour(finalCol);
        currentFadeCoroutine = null; 
        
        if(onComplete != null)
            onComplete();
    }

    void SetNewColour(Color colour)
    {
        if(currentColour != colour)
        {
            currentColour = colour;
            flatColourTexture.SetPixel(0, 0,  colour);
            flatColourTexture.Apply();
        }
    }

    void OnDestroy()
    {
        // Clearing the static lets the next Instance access create a fresh component.
        instance = null;
        Destroy(flatColourTexture);
    }
}
