/*
 * Fades this object's AudioSource by player one's height above the lava's current level, scaling
 * the volume found at Start and then the effects volume every frame.
 */
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class LavaDistanceSoundScale : MonoBehaviour
{
    [SerializeField]
    private WaterZone lava;

    [SerializeField]
    private float maxDist;

    [SerializeField]
    private float minDist;

    private AudioSource source;

    private float originalVolume;
	// Use this for initialization
	void Start ()
    {
        source = GetComponent<AudioSource>();
        originalVolume = source.volume;
	}
	
	// Update is called once per frame
	void Update ()
    {
        float dist = PlayerInfo.Instance.PlayerOneData.Transform.position.y - lava.CurrentHeight - 24f;
        // With maxDist 20 and minDist 0, a dist of 5 gives 0.75 of the original volume, and beyond
        // maxDist it is silent.
        source.volume = Mathf.Lerp(0, originalVolume, Mathf.InverseLerp(maxDist, minDist, dist)) * CustomQuality.Instance.EffectsVolume;
	}
}
