/*
 * A checkpoint marker driven by the sibling RespawnComponent. Reaching the checkpoint plays a
 * sound, enables and starts both animators, and spawns a particle effect just below the object. A
 * player respawn replays only the pop animator.
 */
using UnityEngine;


[RequireComponent(typeof(RespawnComponent))]
[System.Obsolete("This controls the party popper and its animations, won't be used in future iterations", true)]
public class PartyPopper : MonoBehaviour
{
    [Tooltip("The animator component for the pop animation")]
    [SerializeField]
    private Animator PopAnimation;

    [Tooltip("The animator component for the checkpoint reached animation")]
    [SerializeField]
    private Animator CheckpointReachedAnimation;

	[Tooltip("The particle effect prefab to spawn when the checkpoint is reached")]
	[SerializeField]
	private GameObject CheckpointReachedParticleEffect;

    [Tooltip("The sound to play when the checkpoint is reached")]
    [SerializeField]
    private AudioClip CheckpointReachedSound;

    void Start()
    {
        RespawnComponent respawnComponent = GetComponent<RespawnComponent>();

        // Play some noise and pop this thing open
        respawnComponent.CheckpointReached.AddListener(() =>
        {
            // The clip is placed just in front of the main camera rather than at the popper.
            AudioSource.PlayClipAtPoint(CheckpointReachedSound, Camera.main.transform.position + Vector3.forward);
            // The animators are enabled only here, so a disabled animator stays still until the
            // checkpoint is first reached.
            PopAnimation.enabled = true;
            CheckpointReachedAnimation.enabled = true;
            PopAnimation.Play(0);
            CheckpointReachedAnimation.Play(0);

            // play some bitchin particles
            GameObject.Instantiate(CheckpointReachedParticleEffect, transform.position + new Vector3(0.0f, -0.1f, 0.0f), Quaternion.identity);
        });

        respawnComponent.PlayerRespawn.AddListener(() =>
        {
            // Reset the party popper animation and make sure its ready to fire
            PopAnimation.Play(0);
        });
    }
}
