/*
 * Fades the child Image in through one transition, then out through a second started from the
 * first's completion callback, and finally destroys the object.
 */
using UnityEngine;
using UnityEngine.UI;
using DaltaFen.Extensions;
using DaltaFen.Helper;

public class SaveIconPopup : MonoBehaviour
{
	private Image iconImage;

	private void Start()
    {
        this.iconImage = GetComponentInChildren<Image>();

        CoroutineUtilities.TransitionCallback(0.8f, f => {
            this.SetOpacity(f);
        },
        () => {
            CoroutineUtilities.TransitionCallback(0.8f, f => {
                this.SetOpacity( 1f - f );
            },
            () => {
                Destroy( this.gameObject );
            });
        });
    }

    /// <summary>
    /// Copies the colour and changes only alpha, keeping RGB.
    /// </summary>
    private void SetOpacity(float opacity)
    {
        var c           = iconImage.color;
        c.a             = opacity;
        iconImage.color = c;
    }
}
