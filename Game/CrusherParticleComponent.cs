/*
 * Creates one particle object per listed offset at start, placed relative to this object, and lets
 * other code show or hide them all together.
 */
using System.Collections.Generic;
using UnityEngine;

[LinkedDocumentation("https://docs.example/crusher")]
[RequireComponent(typeof(CrusherComponent))]
public class CrusherParticleComponent : MonoBehaviour {
    [SerializeField]
    [Tooltip("The particle effect prefab you want to spawn")]
    private GameObject particleEffect;
    [SerializeField]
    [Tooltip("Locations that crusher particles will spawn")]
    private List<Vector2> particleSpawnLocations = new List<Vector2>();
    public List<Vector2> ParticleSpawnLocations {
        get {
            return particleSpawnLocations;
        }
    }
    [SerializeField]
    [Tooltip("The percent of the max number of particles to spawn")]
    [Range(0, 1)]
    private float percentOfParticles;

    private List<GameObject> particles = new List<GameObject>();

    public void Start() {
        // Offsets are applied once here and the copies get no parent, so they stay put if the
        // crusher moves later.
        foreach (Vector2 spawnLocation in particleSpawnLocations) {
            GameObject particle = Instantiate(particleEffect);
            particle.transform.position = new Vector3(spawnLocation.x, spawnLocation.y, 0) + transform.position;
            particles.Add(particle);
        }
    }

    /// <summary>
    /// Does nothing without a prefab; otherwise activates every object created at Start.
    /// </summary>
    public void SpawnCrusherParticles() {
        if (particleEffect == null) {
            return;
        }
        foreach (GameObject particle in particles) {
            particle.SetActive(true);
        }
    }

    /// <summary>
    /// Deactivates rather than destroys, so the same objects can be shown again.
    /// </summary>
    public void DespawnCrusherParticles() {
        foreach (GameObject particle in particles) {
            particle.SetActive(false);
        }
    }
}
