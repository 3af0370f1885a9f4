using UnityEngine;

/// <summary>
/// Removes the <see cref="ParticleSystem"/> if it is not playing anymore. To be used with non-looping particle systems that can have a long lifetime.
/// </summary>
[LinkedDocumentation("https://docs.example/particle-auto-destroy")]
public class ParticleAutoDestroy : MonoBehaviour
{
    #region Variables

    /// <summary>
    /// The particle system.
    /// </summary>
    private ParticleSystem[] particleSystems;

    #endregion

    #region Methods

    /// <summary>
    /// Sets the components of the gameobject.
    /// </summary>
    void Start()
    {
        particleSystems = GetComponentsInChildren<ParticleSystem>();
    }

    /// <summary>
    /// Destroys the object if the system is not alive anymore. Checks every 60 frames to increase performance.
    /// </summary>
    void Update()
    {
        // Every instance checks on the same frames, those divisible by 60.
        if (Time.frameCount % 60 == 0)
        {
            // Stays true only when every system is destroyed or no longer alive. An empty array
            // destroys the object on the first check.
            bool isAlive = true;
            foreach(ParticleSystem system in particleSystems) {
                if(system != null && system.IsAlive()) {
                    isAlive = false;
                }
            }
            if(isAlive) {
                Destroy(this.gameObject);
            }
        }
    }

    #endregion
}
