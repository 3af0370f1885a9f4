using UnityEngine;

/// <summary>
/// This script deals with disabling collision with particle systems IF they are far from a Box Colldier. This is done to save on performance
/// </summary>
public class CullBoxParticleCollisions : MonoBehaviour
{
	#region Variables

	/// <summary>
	/// The distance the particle system must be away from the collider to disable collision.
	/// </summary>
	private const float enableDist = 6f;

	/// <summary>
	/// Required; without it the component removes itself in Start.
	/// </summary>
	[SerializeField] private Collider2D boxCollider;

	private ParticleSystem system;
	private Transform Transform;
	private Transform boxTransform;
	private bool collisionEnabled = true;

	#endregion

	#region Methods

	/// <summary>
	/// Finds the components of the game object.
	/// </summary>
	void Start()
	{
		if (boxCollider == null)
		{
			Destroy(this);
			return;
		}

		boxTransform = boxCollider.transform;
		system = GetComponent<ParticleSystem>();
		Transform = transform;
	}

	/// <summary>
	/// Decides if the particle system needs to have collision disabled or not.
	/// </summary>
	void Update()
	{
		Vector3 currentPosition = Transform.position;

		// Only horizontal distance is compared. At 5.9 units collision is on; at 6 or more it is
		// off.
		if (Mathf.Abs(currentPosition.x - boxTransform.position.x) < enableDist)
		{
			// collisionEnabled holds the last applied state, so the module is written only when
			// the state changes.
			if (!collisionEnabled)
				SetCollisionEnabled(true);
		}
		else
		{
			if (collisionEnabled)
				SetCollisionEnabled(false);
		}
	}

	/// <summary>
	/// Sets the collision of the particle system to be enabled or disabled, depending on the parameter.
	/// </summary>
	/// <param name="enable">True -> Enables collision, false -> Disables collision</param>
	private void SetCollisionEnabled(bool enable)
	{
		collisionEnabled = enable;
		// CollisionModule is a struct view; setting enabled on the copy writes through to the
		// system.
		ParticleSystem.CollisionModule mod = system.collision;
		mod.enabled = enable;
	}

	#endregion
}
