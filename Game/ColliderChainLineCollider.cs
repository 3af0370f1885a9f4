/*
 * Gives one chain link an edge collider shaped as a bent line from anchor A through the link to
 * anchor B. The collider is reshaped every frame so it follows the moving links, and collisions on
 * it are rebroadcast through OnCollision.
 */
using UnityEngine;

[DocumentationNotRequired]
public class ColliderChainLineCollider : MonoBehaviour {
	public class LineColliderAnchor{
		public LineColliderAnchor(Transform transform, Transform altTransform = null){
			this.Transform = transform;
			this.AltTransform = altTransform;
		}

		public Transform Transform{ get; private set;}

		public Transform AltTransform{ get; private set;}

		/// <summary>
		/// Returns the transform's position, or the midpoint of both transforms when a second one
		/// is given.
		/// </summary>
		public Vector2 GetPosition(){
			Vector2 pos = Transform.position;

			if(AltTransform != null){
				pos += (Vector2)AltTransform.position;
				pos/=2;
			}

			return pos;
		}
	}

	private EdgeCollider2D collider;
	private Vector2[] colliderPoints;

	public readonly EventBroadcaster OnCollision = new EventBroadcaster();

	public LineColliderAnchor AnchorA{get;set;}
	public LineColliderAnchor AnchorB{get;set;}
	private bool colliderEnabled = true;

	/// <summary>
	/// May run before Start has added the collider, so the flag is stored and applied once the
	/// collider exists.
	/// </summary>
	public void SetColliderEnabled(bool enabled){
		colliderEnabled = enabled;

		if(collider != null){
			collider.enabled = enabled;
		}
	}

	private void Start () {
		colliderPoints = new Vector2[3];
		collider = gameObject.AddComponent<EdgeCollider2D>() as EdgeCollider2D;
		collider.points = colliderPoints;
		collider.enabled = this.colliderEnabled;

		UpdateColliderPoints();
	}

	private void Update () {
		UpdateColliderPoints();
	}

	/// <summary>
	/// Edge points are offsets from this link's position, so the middle point is the link itself.
	/// </summary>
	private void UpdateColliderPoints(){
		colliderPoints[0] = AnchorA.GetPosition() - (Vector2)transform.position;
		colliderPoints[1] = Vector2.zero;
		colliderPoints[2] = AnchorB.GetPosition() - (Vector2)transform.position;
	
		collider.points = colliderPoints;
	}

	private void OnCollisionEnter2D(Collision2D collision){
		OnCollision.Broadcast(collision);
	}
}
