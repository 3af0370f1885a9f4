/*
 * Spawns the configured effect prefab, shifted by offset, at a blob collision contact point, at
 * the player's position on a blob trigger, or at the position of an entering collider.
 */
using UnityEngine;

/// <summary>
/// This class displays an effect at that point when the player touches a trigger
/// </summary>
public class SpawnParticlePoint : MonoBehaviour
{
    #region Variables

    /// <summary>
    /// The particle system ot show
    /// </summary>
    [SerializeField, Tooltip("The particle effect to spawn when the player hits that point")]
    private GameObject Particles;
    [SerializeField] private bool SpawnOnAllTriggers;
    [SerializeField] private Vector2 offset = Vector2.zero;

	#endregion

	#region Methods

    /// <summary>
    /// Only the first contact point of the collision is used.
    /// </summary>
    public void OnBlobCollisionEnter(BlobCollision collision) {
        if (Particles != null)
            DaltaFen.Helper.PrefabHelper.Instantiate(Particles, collision.Collision.contacts[0].point + offset);
    }

    public void OnBlobTriggerEnter(BlobTriggerCollision collision) {
        if (Particles != null)
            DaltaFen.Helper.PrefabHelper.Instantiate(Particles, (Vector2)collision.PlayerData.Transform.position + offset);
    }

    private void OnTriggerEnter2D(Collider2D collider) {
        // Colliders that carry a JellySpriteReferencePoint are skipped, so only other colliders
        // spawn the effect here.
        if (Particles != null && collider.GetComponent<JellySpriteReferencePoint>() == null)
            DaltaFen.Helper.PrefabHelper.Instantiate(Particles, (Vector2)collider.transform.position + offset);
    }
    #endregion
}
