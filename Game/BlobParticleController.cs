using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Emits player-coloured particles on jump, trampoline activation and ground hit.
/// </summary>
[LinkedDocumentation("https://docs.example/blob-particle-controller")]
public class BlobParticleController : MonoBehaviour
{
    #region Variables

    /// <summary>
    /// The particle system prefab.
    /// </summary>
    [SerializeField, Tooltip("The particle system prefab")]
    private GameObject blobParticlesPrefab;
    /// <summary>
    /// The amount of particles to emit when the player collides with something.
    /// </summary>
    [SerializeField, Tooltip("The number of particles to emit when the player collides with something")]
    private int collideParticleCount;
    /// <summary>
    /// The amount of particles to emit when the player jumps.
    /// </summary>
    [SerializeField, Tooltip("The number of particles to emit when the player jumps")]
    private int jumpParticleCount;
    /// <summary>
    /// The amount of particles to emit when the player enters trampoline mode.
    /// </summary>
    [SerializeField, Tooltip("The number of particles to emit when player enters trampoline mode")]
    private int trampolineParticleCount;

    /// <summary>
    /// The actually particle system.
    /// </summary>
    private ParticleSystem system;

    #endregion

    #region Methods

    /// <summary>
    /// Initializes the system and its color.
    /// Connects actions to events.
    /// </summary>
    void Start()
    {
        // The system is instantiated without a parent; FixedUpdate keeps it on the player.
        GameObject particlePrefabInstance = Instantiate(blobParticlesPrefab);
        system = particlePrefabInstance.GetComponent<ParticleSystem>();

        // PlayerInfo must already hold data for this object when Start runs.
        PlayerData playerData = PlayerInfo.Instance.GetPlayerData(gameObject);
        system.startColor = playerData.GraphicsData.CharacterData.Colour;
        playerData.MovementData.MovementEvents.PlayerJumped.AddListener(() => EmitParticles(jumpParticleCount));
        playerData.MovementData.TrampolineController.TrampolineActivated.AddListener(() => EmitParticles(trampolineParticleCount));
        // A ground hit also queues a vibration event for this player.
        playerData.MovementData.GroundDetector.HitGroundEvent.AddListener(() => { EmitParticles(collideParticleCount); SwitchVibrationController.Instance.AddEvent(playerData, SwitchVibrationEvent.Create(.1f, 0, .1f)); });
    }

    /// <summary>
    /// Sets the position of the system to the player's position.
    /// </summary>
    private void FixedUpdate()
    {
        // Follows the player at the physics rate, not the render rate.
        system.transform.position = transform.position;
    }

    /// <summary>
    /// Emits the specified count of particles.
    /// </summary>
    private void EmitParticles(int count)
    {
        // Emits count particles at once, apart from the emission rate; a count of 0 emits nothing.
        system.Emit(count);
    }

    #endregion
}
