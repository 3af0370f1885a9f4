using UnityEngine;

/// <summary>
/// This class spawns a particle effect when the player has a strong collision.
/// </summary>
[RequireComponent(typeof(StrongCollisionEventTrigger))]
public class SpawnParticleStrongCollision : MonoBehaviour
{
	#region Variables

	/// <summary>
	/// The particle effect to spawn.
	/// </summary>
	[SerializeField, Tooltip("The particle effect to spawn")]
	private GameObject particleEffect;

	#endregion

	#region Methods

	void Start()
	{
		GetComponent<StrongCollisionEventTrigger>().StrongCollision.AddListener(
			(object data) =>
				{
					// Event data must be a boxed Vector2, or the cast throws InvalidCastException.
					Vector2 point = (Vector2)data;
					Instantiate(particleEffect, point, Quaternion.identity);
				});
	}

	#endregion
}
