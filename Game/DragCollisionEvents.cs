/*
 * Broadcasts a Drag event, with no arguments, when the body touches something while moving faster
 * than minSpeed, no more often than once per fireInterval seconds.
 */
using UnityEngine;

[RequireComponent(typeof(Rigidbody2D))]
public class DragCollisionEvents : MonoBehaviour {
	[SerializeField, Tooltip("The min speed the object must be moving to fire the drag event")]
	private float minSpeed = 0.5f;
	[SerializeField, Tooltip("The min time inbetween when it can continually fire the drag event while been dragged")]
	private float fireInterval = 0.5f;
	public readonly EventBroadcaster Drag = new EventBroadcaster();

	private Rigidbody2D body;
	private float lastDragFireTime;

	private void Start() {
		body = GetComponent<Rigidbody2D>();
	}

	private void OnCollisionEnter2D(Collision2D collision) {
		if(body.velocity.magnitude > minSpeed && Time.time - lastDragFireTime > fireInterval) {
			FireDragEvent();
		}
	}

	private void OnCollisionStay2D(Collision2D collision) {
		if(Time.time - lastDragFireTime > fireInterval) {
			if(body.velocity.magnitude > minSpeed) {
				FireDragEvent();
			}
		}
	}

	private void FireDragEvent() {
		// Enter and stay share this timestamp; with fireInterval 0.5 and a fire at time 2.0,
		// neither can fire again until Time.time exceeds 2.5.
		lastDragFireTime = Time.time;
		Drag.Broadcast(null);
	}
}
