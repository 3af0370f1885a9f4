/*
 * Relays one player's 2D collision and trigger callbacks as SendMessage calls to both the other
 * object and the player's own object, and turns collision enters and exits into events on two
 * broadcasters. One BlobCollision and one BlobTriggerCollision, each tied to this player's data,
 * are reused for every message, with their Collision or Collider field overwritten before each
 * send, so receivers must read them during the call. Only collision enter and exit are broadcast;
 * stay and trigger callbacks go out as messages only. Collisions received from other objects
 * arrive through the OnBlob methods and are broadcast on the same two events.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CollisionHandler {

	/// <summary>
	/// These are the method names that SendMessage looks up on receivers; with DontRequireReceiver,
	/// a name that matches no method is skipped without error.
	/// </summary>
	private const string ON_COLLISION_ENTER_FUNCTION = "OnBlobCollisionEnter";
	private const string ON_COLLISION_STAY_FUNCTION = "OnBlobCollisionStay";
	private const string ON_COLLISION_EXIT_FUNCTION = "OnBlobCollisionExit";
	private const string ON_TRIGGER_ENTER_FUNCTION = "OnBlobTriggerEnter";
	private const string ON_TRIGGER_STAY_FUNCTION = "OnBlobTriggerStay";
	private const string ON_TRIGGER_EXIT_FUNCTION = "OnBlobTriggerExit";

	public readonly EventBroadcaster CollisionEnteredEvent = new EventBroadcaster();
	public readonly EventBroadcaster CollisionExitEvent = new EventBroadcaster();

	private BlobCollision blobCollision = new BlobCollision();
	private BlobTriggerCollision blobTrigger = new BlobTriggerCollision();
	private PlayerData playerData;
	private CollisionEventArguments collisionEvent = new CollisionEventArguments();

	private float clearCollisionsTimer;

	/// <summary>
	/// The player data is looked up from the game object through PlayerInfo and shared with both
	/// reusable collision objects, so every sent message carries this player's data.
	/// </summary>
	public CollisionHandler(GameObject gameObject) {
		playerData = PlayerInfo.Instance.GetPlayerData(gameObject);
		blobCollision.PlayerData = playerData;
		blobTrigger.PlayerData = playerData;
	}

	//Communication handling sent from other objects

	public void OnCollisionEnter(Collision2D collision) {
		blobCollision.Collision = collision;
		collision.gameObject.SendMessage(ON_COLLISION_ENTER_FUNCTION, blobCollision, SendMessageOptions.DontRequireReceiver);
		playerData.GameObject.SendMessage(ON_COLLISION_ENTER_FUNCTION, blobCollision, SendMessageOptions.DontRequireReceiver);
		// Each broadcast gets a new argument object, but it wraps the same shared blobCollision,
		// which the next callback overwrites.
		CollisionEnteredEvent.Broadcast(new CollisionEventArguments(blobCollision));
	}

	public void OnCollisionStay(Collision2D collision) {
		blobCollision.Collision = collision;
		collision.gameObject.SendMessage(ON_COLLISION_STAY_FUNCTION, blobCollision, SendMessageOptions.DontRequireReceiver);
		playerData.GameObject.SendMessage(ON_COLLISION_STAY_FUNCTION, blobCollision, SendMessageOptions.DontRequireReceiver);
	}

	public void OnCollisionExit(Collision2D collision) {
		blobCollision.Collision = collision;
		collision.gameObject.SendMessage(ON_COLLISION_EXIT_FUNCTION, blobCollision, SendMessageOptions.DontRequireReceiver);
		playerData.GameObject.SendMessage(ON_COLLISION_EXIT_FUNCTION, blobCollision, SendMessageOptions.DontRequireReceiver);
		CollisionExitEvent.Broadcast(new CollisionEventArguments(blobCollision));
	}

	public void OnTriggerEnter(Collider2D collider) {
		blobTrigger.Collider = collider;
		collider.gameObject.SendMessage(ON_TRIGGER_ENTER_FUNCTION, blobTrigger, SendMessageOptions.DontRequireReceiver);
		playerData.GameObject.SendMessage(ON_TRIGGER_ENTER_FUNCTION, blobTrigger, SendMessageOptions.DontRequireReceiver);
	}

	public void OnTriggerStay(Collider2D collider) {
		blobTrigger.Collider = collider;
		collider.gameObject.SendMessage(ON_TRIGGER_STAY_FUNCTION, blobTrigger, SendMessageOptions.DontRequireReceiver);
		playerData.GameObject.SendMessage(ON_TRIGGER_STAY_FUNCTION, blobTrigger, SendMessageOptions.DontRequireReceiver);
	}

	public void OnTriggerExit(Collider2D collider) {
		blobTrigger.Collider = collider;
		collider.gameObject.SendMessage(ON_TRIGGER_EXIT_FUNCTION, blobTrigger, SendMessageOptions.DontRequireReceiver);
		playerData.GameObject.SendMessage(ON_TRIGGER_EXIT_FUNCTION, blobTrigger, SendMessageOptions.DontRequireReceiver);
	}

	//Communication handling from other objects (translates to using internal event system)
	//Receiving collision from another object - this isn't sending it, so no need to resent through collision handler

	public void OnBlobCollisionEnter(BlobCollision collision) {
		// One argument object is reused for every received collision, so listeners see its
		// BlobCollision replaced on the next call.
		collisionEvent.BlobCollision = collision;
		CollisionEnteredEvent.Broadcast(collisionEvent);
	}

	public void OnBlobCollisionExit(BlobCollision collision) {
		collisionEvent.BlobCollision = collision;
		CollisionExitEvent.Broadcast(collisionEvent);
	}

	/// <summary>
	/// Stores the collision under the key BlobCollisionName in the base argument store, and reports
	/// that key with the type parameter as its only valid argument.
	/// </summary>
	public class GenericCollisionEventArguments<CollisionType> : GenericEventArguments {
		public const string BlobCollisionName = "BlobCollision";

		public GenericCollisionEventArguments(CollisionType blobCollision) {
			this.SetArgument(BlobCollisionName, blobCollision);
		}

		/// <summary>
		/// Leaves the argument unset; the value is filled in later through the BlobCollision
		/// setter, as done for the reused collisionEvent.
		/// </summary>
		public GenericCollisionEventArguments() {
		}

		public CollisionType BlobCollision {
			get {
				return this.GetArgument<CollisionType>(BlobCollisionName);
			}
			set {
				this.SetArgument(BlobCollisionName, value);
			}
		}

		public override Dictionary<string, Type> GetValidArguments() {
			Dictionary<string, Type> d = new Dictionary<string, Type>();
			d.Add(BlobCollisionName, typeof(CollisionType));
			return d;
		}
	}

	public class CollisionEventArguments : GenericCollisionEventArguments<BlobCollision> {
		public CollisionEventArguments(BlobCollision blobCollision) : base(blobCollision) {
		}
		public CollisionEventArguments() {
		}
	}

	public class TriggerEventArguments : GenericCollisionEventArguments<BlobTriggerCollision> {
		public TriggerEventArguments(BlobTriggerCollision blobTrigger) : base(blobTrigger) {
		}
		public TriggerEventArguments() {
		}
	}
}
