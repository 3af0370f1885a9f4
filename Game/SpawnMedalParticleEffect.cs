using UnityEngine;
using DaltaFen.Extensions;

public class SpawnMedalParticleEffect : MonoBehaviour {

    /// <summary>
    /// The gold star particle effect prefab.
    /// </summary>
    [SerializeField]
    private GameObject goldParticleEffect;

    /// <summary>
    /// The silver star particle effect prefab.
    /// </summary>
    [SerializeField]
    private GameObject silverParticleEffect;

    /// <summary>
    /// The bronze star particle effect prefab.
    /// </summary>
    [SerializeField]
    private GameObject bronzeParticleEffect;

    /// <summary>
    /// The timer.
    /// </summary>
    private Timer timer;

    /// <summary>
    /// Spawns the medal particle effects.
    /// </summary>
    public void SpawnMedalParticleEffects()
    {
        // timer is found in Start, so a Timer must be in the scene and Start must have run before
        // this is called.
        TimeTrialTimes.TimeTrialMedal medal = timer.AchievedMedal;

        // Any medal other than gold, silver or bronze spawns nothing.
        if (medal == TimeTrialTimes.TimeTrialMedal.Gold)
        {
            SpawnParticleEffect(goldParticleEffect);
        }
        else if (medal == TimeTrialTimes.TimeTrialMedal.Silver)
        {
            SpawnParticleEffect(silverParticleEffect);
        }
        else if (medal == TimeTrialTimes.TimeTrialMedal.Bronze)
        {
            SpawnParticleEffect(bronzeParticleEffect);
        }
    }

    /// <summary>
    /// Spawns the particle effect.
    /// </summary>
    /// <param name="effect">Effect.</param>
    private void SpawnParticleEffect(GameObject effect)
    {
        // The parameter is reassigned to the new instance, so the prefab itself is never moved.
        effect = Instantiate(effect);
        RectTransform rt = this.GetComponent<RectTransform>();
        effect.transform.position = rt.GetSceenOverlayWorldPosition();
        Vector3 particlePos = effect.transform.position;
        // Only x and y are kept from the screen-overlay conversion. z is always overwritten.
        particlePos.z = 100;
        effect.transform.position = particlePos;
        // Assigning parent keeps the world position, and the effect then moves with the main
        // camera.
        effect.transform.parent = Camera.main.transform;
    }

    // Use this for initialization
    void Start () {
        // Looked up once. A Timer created later is not seen.
        timer = FindObjectOfType<Timer>();
	}
}
