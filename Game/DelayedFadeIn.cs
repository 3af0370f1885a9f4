/*
 * Hides whichever SpriteRenderer, Image or Text sits on this object, waits delay seconds, then
 * raises its alpha linearly to full over fadeInTime seconds.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

/// <summary>
/// Fade in a specified sprite after a set time
/// </summary>
[LinkedDocumentation("https://docs.example/delayed-fade-in")]
public class DelayedFadeIn : MonoBehaviour
{
    [SerializeField]
    [Tooltip("The time to wait before the sprite is faded in")]
    private float delay;

    [SerializeField]
    [Tooltip("The time taken to fade in the sprite")]
    private float fadeInTime;

    /// <summary>
    /// Any of these may be null; SetOpacity only touches the ones found in Start.
    /// </summary>
    private SpriteRenderer sprite;
    private Image image;
    private Text text;

    private void Start()
    {
        sprite = GetComponent<SpriteRenderer>();
        image = GetComponent<Image>();
        text = GetComponent<Text>();

        SetOpacity(0);

        LifetimeManager.Instance.DelayedCallback(delay, () =>
        {
            // The coroutine is started on the LifetimeManager instance rather than on this
            // component.
            LifetimeManager.Instance.StartCoroutine(FadeInSprite());
        });
    }

    /// <summary>
    /// Set the opacity of whichever components we are apart of
    /// </summary>
    private void SetOpacity(float opacity)
    {
        if(sprite != null)
        {
            Color color = sprite.color;
            color.a = opacity;
            sprite.color = color;
        }
        if(image != null)
        {
            Color color = image.color;
            color.a = opacity;
            image.color = color;
        }
        if(text != null)
        {
            Color color = text.color;
            color.a = opacity;
            text.color = color;
        }
    }

    private IEnumerator FadeInSprite()
    {
        float currentTime = 0.0f;
        while(currentTime < fadeInTime)
        {
            currentTime += Time.deltaTime;
            // InverseLerp gives the clamped fraction of time elapsed: with fadeInTime 2 and 0.5
            // seconds gone, alpha is 0.25.
            SetOpacity(Mathf.InverseLerp(0, fadeInTime, currentTime));

            yield return null;
        }
        // Guarantees full opacity even when fadeInTime is zero or less and the loop never runs.
        SetOpacity(1);
    }
}
