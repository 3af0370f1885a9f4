/*
 * Swaps the sprite on the same GameObject to show a time-trial medal or the seed icon. SetMedal
 * updates a UI Image and a SpriteRenderer, whichever are present, while ShowTimeTrialSeed sets
 * only the Image.
 */
using UnityEngine;
using UnityEngine.UI;

public class MedalSprite : MonoBehaviour
{
    [SerializeField]
    private Sprite bronzeMedal;

    [SerializeField]
    private Sprite silverMedal;

    [SerializeField]
    private Sprite goldMedal;

    [SerializeField]
    private Sprite timeTrialSeed;

    public void ShowTimeTrialSeed()
    {
        var image = GetComponent<Image>();
        image.sprite = timeTrialSeed;
    }

    public void SetMedal(TimeTrialTimes.TimeTrialMedal medal)
    {
        var image = GetComponent<Image>();

        if (image != null)
        {
            // A medal value other than Bronze, Silver or Gold leaves the current sprite unchanged.
            if (medal == TimeTrialTimes.TimeTrialMedal.Bronze)
                image.sprite = bronzeMedal;
            else if (medal == TimeTrialTimes.TimeTrialMedal.Silver)
                image.sprite = silverMedal;
            else if (medal == TimeTrialTimes.TimeTrialMedal.Gold)
                image.sprite = goldMedal;
        }

        // This is checked separately from the Image, so an object that has both components gets
        // both of them updated.
        var spriteRenderer = GetComponent<SpriteRenderer>();
        if (spriteRenderer != null)
        {
            if (medal == TimeTrialTimes.TimeTrialMedal.Bronze)
                spriteRenderer.sprite = bronzeMedal;
            else if (medal == TimeTrialTimes.TimeTrialMedal.Silver)
                spriteRenderer.sprite = silverMedal;
            else if (medal == TimeTrialTimes.TimeTrialMedal.Gold)
                spriteRenderer.sprite = goldMedal;
        }
    }
}
