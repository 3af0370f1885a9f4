/*
 * Plays the child objects as a credits sequence: each one fades in, stays for displayTime, fades
 * out, and then the next begins. After the last child, CreditsComplete is broadcast. Start
 * activates every child at zero opacity. StartTransition then chains timed callbacks, recursing by
 * child index.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DaltaFen.Helper;

public class Credits : MonoBehaviour
{
    [SerializeField]
    private float fadeTime;
    [SerializeField]
    private float displayTime;
    public readonly EventBroadcaster CreditsComplete = new EventBroadcaster();
    private int currentChildIndex = 0;

    private void Start()
    {
        // Every child is activated but made fully transparent, so only the child currently fading
        // in can be seen.
        foreach (Transform t in transform)
        {
            t.gameObject.SetActive(true);
            SetOpacity(t.GetComponentsInChildren<Text>(), t.GetComponentsInChildren<Image>(), 0f);
        }

        if (transform.childCount == 0)
        {
            Debug.LogError("No children on credits object");
        }
        else
        {
            StartTransition(0);
        }
    }
    private void StartTransition(int childIndex)
    {
        GameObject goIn = transform.GetChild(childIndex).gameObject;

        // The Text and Image components are gathered once per child and shared by the fade-in and
        // fade-out stages.
        Text[] texto = goIn.GetComponentsInChildren<Text>();
        Image[] images = goIn.GetComponentsInChildren<Image>();

        CoroutineUtilities.TransitionCallback(fadeTime, a =>
        {
            SetOpacity(texto, images, a);
        }, () => 
        {
            CoroutineUtilities.DelayedCallback(displayTime, () => 
            {
                CoroutineUtilities.TransitionCallback(fadeTime, a =>
                {
                    // The fade-out uses 1 - a, so the same transition value that raised opacity
                    // now lowers it.
                    SetOpacity(texto, images, 1 - a);
                }, () => 
                {
                    // The captured index steps through children in hierarchy order; with three
                    // children, the broadcast fires after child 2 fades out.
                    childIndex++;
                    if(childIndex < transform.childCount)
                    {
                        StartTransition(childIndex);
                    }else
                    {
                        CreditsComplete.Broadcast();
                    }

                });
            });
           
        });
    }

    /// <summary>
    /// Only alpha is changed; the RGB channels of each colour are kept.
    /// </summary>
    private void SetOpacity(IEnumerable<Text> texts, IEnumerable<Image> images, float opacity)
    {
        foreach(Text text in texts)
        {
            Color col = text.color;
            col.a = opacity;
            text.color = col;
        }

        foreach(Image image in images)
        {
            Color col = image.color;
            col.a = opacity;
            image.color = col;
        }
    }
}
