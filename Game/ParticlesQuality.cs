/*
 * Caps the maximum particle count of the ParticleSystem on this object according to
 * CustomQuality's particle level. High restores the count read at Start, and Medium and Low use
 * the inspector values, 50 and 10 by default. CustomQuality calls UpdateQuality when a quality
 * setting changes.
 */
using UnityEngine;

public class ParticlesQuality : MonoBehaviour 
{
    [SerializeField]
    private int mediumMaxParticles = 50;
    [SerializeField]
    private int lowMaxParticles = 10;

    private int initialMaxParticles;

    private ParticleSystem system;

	private void Start () 
    {
        system = GetComponent<ParticleSystem>();
        // Read before the first UpdateQuality so that High can restore the unreduced count.
        initialMaxParticles = system.maxParticles;
        UpdateQuality();
	}
	
    public void UpdateQuality()
    {
        if(CustomQuality.Instance.ParticlesQuality == CustomQuality.QualityLevel.High)
        {
            system.maxParticles = initialMaxParticles;
        }
        else if(CustomQuality.Instance.ParticlesQuality == CustomQuality.QualityLevel.Medium)
        {
            system.maxParticles = mediumMaxParticles;
        }
        else if (CustomQuality.Instance.ParticlesQuality == CustomQuality.QualityLevel.Low)
        {
            system.maxParticles = lowMaxParticles;
        }
    }
}
