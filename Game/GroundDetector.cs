/*
 * Uses 2D raycasts from the player's position to work out whether the player stands on ground,
 * touches a wall or ledge on either side, and what slope lies beneath. Update must be called once
 * per frame: it refreshes ground contact, side contact, the extended ground check and the slope in
 * that order, and broadcasts events when ground contact starts or ends. The raycasts share one
 * preallocated hit buffer and record the layer of the last solid hit, which the ground check reads
 * to tell whether the player stands on the other player.
 */
using System;
using UnityEngine;

public class GroundDetector {
	public readonly EventBroadcaster HitGroundEvent = new EventBroadcaster();
	public readonly EventBroadcaster LeaveGroundEvent = new EventBroadcaster();

	private RaycastHit2D[] hits = new RaycastHit2D[20];
	private PlayerData playerData;
	private float detectorLength;
	private Vector2 sideRayDirection;
	private int layerMask;
	private bool touchingGround;
	private Vector2 groundSlope;
	private float slopeDetectorDistance;
	private float maxSlopeDetectorDistance;
	private float extendedDetectorLength;
	private float sideDetectorSpread;
	private float sideDetectorDistance;
	private int touchingLayer;
	private bool levelHasWater;

	public GroundDetector(PlayerData playerData, float detectorLength, float extendedDetectorLength, float detectorSideAngle,
		float slopeDetectorDistance, float maxSlopeDetectorDistance, float sideDetectorSpread, float sideDetectorDistance,
		int layerMask) {
		this.playerData = playerData;
		this.detectorLength = detectorLength;
		this.layerMask = layerMask;
		this.slopeDetectorDistance = slopeDetectorDistance;
		this.maxSlopeDetectorDistance = maxSlopeDetectorDistance;
		this.extendedDetectorLength = extendedDetectorLength;
		this.sideDetectorSpread = sideDetectorSpread;
		this.sideDetectorDistance = sideDetectorDistance;
		// Water surface checks run only in scenes whose name starts with "3".
		levelHasWater = SceneUtilities.CurrentSceneName.StartsWith("3");

		// The angle is measured from straight down: a side angle of 30 gives 300 degrees, so the
		// ray points to (0.5, -0.866), down and to the right; the left ray mirrors its x.
		sideRayDirection = new Vector2(
			Mathf.Cos((270f + detectorSideAngle) * Mathf.Deg2Rad),
			Mathf.Sin((270f + detectorSideAngle) * Mathf.Deg2Rad));
	}

	public bool TouchingGround {
		get {
			return touchingGround;
		}
	}

	public bool ExtendedTouchingGround {
		get;
		private set;
	}

	public bool TouchingRightSide {
		get;
		private set;
	}

	public bool TouchingLeftSide {
		get;
		private set;
	}

	public bool AtLeftLedge {
		get;
		private set;
	}

	public bool AtRightLedge {
		get;
		private set;
	}

	public bool AgainstLedge {
		get {
			return AtLeftLedge || AtRightLedge;
		}
	}

	public bool AgainstSurface {
		get {
			return touchingGround || TouchingRightSide || TouchingLeftSide;
		}
	}

	public Vector2 GroundSlope {
		get {
			return groundSlope;
		}
	}

	public bool OnOtherPlayer {
		get;
		private set;
	}

	public float GroundAngle {
		get {
			return Mathf.Atan2(groundSlope.y, groundSlope.x) * Mathf.Rad2Deg;
		}
	}

	/// <summary>
	/// Casts up to 200 units down and places the body half the standard collider's height above the
	/// hit point; nothing moves when the ray hits nothing.
	/// </summary>
	public void SnapToGround() {
		RaycastHit2D hitInfo = Physics2D.Raycast(playerData.Transform.position, Vector2.down, 200f,
			layerMask);
		if(hitInfo) {
			Vector2 moveTo = hitInfo.point;
			moveTo.y += playerData.PhysicsData.StandardCollider.bounds.size.y / 2;
			playerData.PhysicsData.MoveRigidBody(moveTo);
		}
	}

	public void Update() {
		bool isTouching = IsTouchingGround();
		UpdateSideTouching();
		// Events fire before touchingGround is updated, so listeners reading TouchingGround during
		// the broadcast see the previous frame's value.
		if(isTouching && !touchingGround) {
			HitGroundEvent.Broadcast(null);
		} else if(!isTouching && touchingGround) {
			LeaveGroundEvent.Broadcast(null);
		}
		touchingGround = isTouching;

		ExtendedTouchingGround = touchingGround || IsExtendedTouchingGround();
		// Reads TouchingGround, so it must run after the field is updated above.
		groundSlope = GetGroundSlope();
	}

	private bool IsTouchingGround() {
		if(AtWaterSurface() ||
		   RaycastIsTouching(-Vector2.up) ||
		   RaycastIsTouching(this.sideRayDirection) ||
		   RaycastIsTouching(new Vector2(-this.sideRayDirection.x, this.sideRayDirection.y))) {
			// touchingLayer holds the layer of the last solid hit recorded by RaycastIsTouching,
			// so OnOtherPlayer is set when that hit lies on either player layer.
			OnOtherPlayer = touchingLayer == LayerMask.NameToLayer("PlayerOne") ||
							touchingLayer == LayerMask.NameToLayer("PlayerTwo");
			return true;
		}
		//see if we're touching the other player
		PlayerData otherPlayer = PlayerInfo.Instance.GetOtherPlayerData(playerData);
		//Ignore the ground beneath the other player if they aren't grounded
		if(PlayerInfo.Instance.PlayersMerged && otherPlayer.State.InAir) {
			return false;
		}
		// As a fallback, a line of detectorLength straight down is cast against the jelly
		// reference point layer; a hit whose rigidbody belongs to the other player's object counts
		// as ground.
		int numHits = Physics2D.LinecastNonAlloc((Vector2)playerData.Transform.position, new Vector2(playerData.Transform.position.x, playerData.Transform.position.y - this.detectorLength), 
		                               this.hits, PlayerInfo.Instance.JellyReferencePointLayerMask);
		for(int i = 0; i < numHits && i < hits.Length; ++i) {
			RaycastHit2D hit = this.hits[i];
			if(otherPlayer.GameObject == hit.rigidbody.gameObject) {
				OnOtherPlayer = true;
				return true;
			}

		}
		OnOtherPlayer = false;
		return false;
	}

	private bool IsExtendedTouchingGround() {
		return RaycastIsTouching(-Vector2.up, this.extendedDetectorLength);
	}

	private Vector2 GetGroundSlope() {
		if(!TouchingGround) {
			return Vector2.right;
		}

		// Two rays are cast down from slopeDetectorDistance on either side; hits at (-1, 0) and
		// (1, 1) give (2, 1), normalized to about (0.894, 0.447), roughly 26.6 degrees. Flat (1,
		// 0) is returned when off the ground or when either ray misses.
		RaycastHit2D leftHit = Physics2D.Raycast((Vector2)playerData.Transform.position + new Vector2(-slopeDetectorDistance, 0),
			-Vector2.up, this.maxSlopeDetectorDistance, this.layerMask);
		RaycastHit2D rightHit = Physics2D.Raycast((Vector2)playerData.Transform.position + new Vector2(slopeDetectorDistance, 0),
			-Vector2.up, this.maxSlopeDetectorDistance, this.layerMask);

		if(!leftHit || !rightHit) {
			return Vector2.right;
		}

		return ( rightHit.point - leftHit.point ).normalized;
	}

	private void UpdateSideTouching() {
		bool topLeftHit = RaycastIsTouching(Vector2.left, this.sideDetectorDistance, Vector2.up * this.sideDetectorSpread);
		bool bottomLeftHit = RaycastIsTouching(Vector2.left, this.sideDetectorDistance, Vector2.down * this.sideDetectorSpread);
		bool topRightHit = RaycastIsTouching(Vector2.right, this.sideDetectorDistance, Vector2.up * this.sideDetectorSpread);
		bool bottomRightHit = RaycastIsTouching(Vector2.right, this.sideDetectorDistance, Vector2.down * this.sideDetectorSpread);

		TouchingLeftSide = topLeftHit || bottomLeftHit;
		TouchingRightSide = topRightHit || bottomRightHit;

		// A ledge is a lower side hit with no upper hit: a bottom hit alone gives a ledge, while a
		// top hit, with or without a bottom hit, does not.
		AtLeftLedge = topLeftHit ? false : bottomLeftHit;
		AtRightLedge = topRightHit ? false : bottomRightHit;
	}

	private bool RaycastIsTouching(Vector2 direction) {
		// The ray length doubles while the player's Trampoline state is set, so 0.5 becomes 1.
		return RaycastIsTouching(direction, this.detectorLength * (playerData.State.Trampoline ? 2 : 1));
	}

	static RaycastHit2D[] test = new RaycastHit2D[0];
	private bool RaycastIsTouching(Vector2 direction, float detectorLength, Vector2 offset = default(Vector2)) {
		int numHits = Physics2D.RaycastNonAlloc((Vector2)playerData.Transform.position + offset, direction, hits, detectorLength, layerMask);
		for(int i = 0; i < numHits && i < hits.Length; ++i) {
			RaycastHit2D hit = this.hits[i];
			// Trigger colliders are skipped; the first solid hit wins and records its layer in
			// touchingLayer.
			if(hit.collider != null && !hit.collider.isTrigger) {
				touchingLayer = hit.collider.gameObject.layer;
				return true;
			}
		}
		return false;
	}

	private bool AtWaterSurface() {
		if(!levelHasWater) {
			return false;
		}
		// The ray starts half of detectorLength above the player and spans detectorLength
		// downward, so with a length of 1 it covers from 0.5 above to 0.5 below; it counts only
		// when the start point is outside any "water" zone.
		Vector2 startPosition = (playerData.Transform.position + Vector3.up * detectorLength / 2.0f);
		if(!ZoneManager.Instance.ZoneAtPoint(startPosition, "water")) {
			if(Physics2D.Raycast(startPosition, Vector2.down, detectorLength, 1 << LayerMask.NameToLayer("Water"))) {
				return true;
			}
		}
		return false;
	}
}
