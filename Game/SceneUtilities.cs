using System;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Scene changes for the game: fades the screen out through ScreenFade, makes sure the scene's
/// asset bundles are loaded, then loads the scene. The fade's colour and overlay are kept so that
/// the next scene's SceneIntroFade can fade in from them.
/// </summary>
public static class SceneUtilities
{
    private static readonly Color FadeColour = Color.white;

    /// <summary>
    /// The name of the active scene.
    /// </summary>
    public static string CurrentSceneName
    {
        get { return SceneManager.GetActiveScene().name; }
    }

    /// <summary>
    /// The colour of the last scene-change fade; clear until the first one.
    /// </summary>
    public static Color LastFadeColour { get; private set; }

    /// <summary>
    /// The overlay shown on the last scene-change fade, or null.
    /// </summary>
    public static Texture2D LastTexture { get; private set; }

    /// <summary>
    /// Waits fadeOutDelay seconds, fades out over fadeTime seconds and then loads sceneName.
    /// showLoadingImage shows the controls picture over the fade. Unless bundlesLoaded says the
    /// scene's bundles were just loaded, any bundle the scene still needs is loaded first.
    /// </summary>
    public static void LoadNewScene(float fadeOutDelay, float fadeTime, string sceneName, bool showLoadingImage = false, bool bundlesLoaded = false)
    {
        Action load = () => LoadScene(sceneName, bundlesLoaded);

        LastFadeColour = FadeColour;
        LastTexture = null;

        // ScreenFade lives on the main camera; without one there is nothing to fade, so only the
        // timing is kept.
        if (Camera.main == null)
        {
            LifetimeManager.Instance.DelayedCallback(fadeOutDelay + fadeTime, load);
            return;
        }

        if (showLoadingImage)
        {
            LastTexture = ScreenFade.Instance.ControlsTexture;
        }

        ScreenFade.Instance.StartFade(LastFadeColour, LastTexture, fadeOutDelay, fadeTime, true, load);
    }

    private static void LoadScene(string sceneName, bool bundlesLoaded)
    {
        if (!bundlesLoaded && AssetBundleLoader.Instance.LoadBundleRequired(sceneName))
        {
            AssetBundleLoader.Instance.LoadSceneBundles(sceneName, () => SceneManager.LoadScene(sceneName), false);
        }
        else
        {
            SceneManager.LoadScene(sceneName);
        }
    }
}
