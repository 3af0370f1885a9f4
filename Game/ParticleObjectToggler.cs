using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Toggles the emission of a particle system and its children
/// </summary>
[LinkedDocumentation("https://docs.example/particle-object-toggler")]
[RequireComponent(typeof(ParticleSystem))]
public class ParticleObjectToggler : ToggledObject 
{
    private List<ParticleSystem> particles;

    /// <summary>
    /// Start applies the serialized state, because the IsActive setter only reacts to changes.
    /// </summary>
    private void Start()
    {
        particles = new List<ParticleSystem>();
        particles.Add(GetComponent<ParticleSystem>());
        // The result includes this object's own system as well as its children's.
        particles.AddRange(GetComponentsInChildren<ParticleSystem>());

        // Init with the opposite so that the global method gets called
        OnActiveChanged(!IsActive);
    }

    protected override void OnActiveChanged(bool previousActiveState)
    {
        // Toggle the particles
        foreach (var particle in particles)
        {
            // The emission module is a handle, so setting enabled on this copy applies to the
            // system.
            var emission = particle.emission;
            emission.enabled = IsActive;
        }
    }
}
