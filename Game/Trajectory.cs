/*
 * Launches its Rigidbody2D, adding one if needed, with a set velocity and gravity scale. It then
 * broadcasts ReachedApex on each fixed step where vertical velocity is zero or downward, or only
 * the first time when fireOnce is set.
 */
using UnityEngine;

public class Trajectory : MonoBehaviour {

	#region Fields
	[SerializeField]
	private Vector2 trajectoryVector;

	[SerializeField] 
	private float gravityScale;

	[SerializeField]
	private bool fireOnce;
	private bool fired= false;

	public readonly EventBroadcaster ReachedApex = new EventBroadcaster();

	Rigidbody2D body;
	#endregion

	#region Properties
	public Vector2 TrajectoryVector
	{
		get
		{
			return this.trajectoryVector;
		}
		set
		{
			this.trajectoryVector = value;
		}
	}

	public float GravScale
	{
		get
		{
			return this.gravityScale;
		}
	}
	#endregion

	#region Methods
	 
	public void Initialise()
	{
		body = GetComponent<Rigidbody2D>();
		if(body == null)
		{
			body = gameObject.AddComponent<Rigidbody2D>();
		}
		body.velocity = trajectoryVector;
		body.gravityScale = gravityScale;

	}

	/// <summary>
	/// Initialise must run first, because body is read here without a check.
	/// </summary>
	public void FixedUpdate()
	{
		if(body.velocity.y <= 0)
		{
			if(fireOnce & !fired)
			{
				ReachedApex.Broadcast();
				fired = true;
			} else if(!fireOnce)
			{
				ReachedApex.Broadcast();
			}
		}

		
	}
	#endregion
}
