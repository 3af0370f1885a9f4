/*
 * Adds soft-body motion to a player's jelly sprite by pushing its reference points with forces.
 * Setup waits for two nested initialisation callbacks, then caches the player's reference points
 * and movement data and subscribes to the jump event. Every frame after that, it skews the top of
 * the body toward horizontal stick input while grounded and not on a trampoline. It also shakes
 * every point while Turbulance is positive, and a jump squashes the body for jumpTime seconds.
 */
using UnityEngine;
using System.Collections;
using System;

public class JellySpriteAnimationController : MonoBehaviour {

    [SerializeField]
    [Tooltip("The strength of the skew when the blob is walking")]
    private float walkingSkewStrength;
	[SerializeField]
	[Tooltip("The strength of the jump animation effect")]
	private float jumpStrength;
	[SerializeField]
	[Tooltip("The time over which the jump force is applied")]
	private float jumpTime;

	[SerializeField]
	[Tooltip("The strength of the players custom deform ability")]
	private float CustomDeformStrength;
	[SerializeField]
	[Tooltip("The angle range of the custom deform strength")]
	private float CustomDeformAngleRange;

	private JellyReferencePointsCache jellySprites;
	private PlayerMovementData movementData;
	private bool initialised;
	private PlayerData playerData;
	private bool isPlayerOne;

	public float Turbulance { get; set; }

    private void Start() {
		playerData = PlayerInfo.Instance.GetPlayerData(gameObject);
		playerData.GraphicsData.JellySprite.AddInitialisedCallback(() => {
			// The inner callback is registered only once the outer component reports initialised,
			// so Initalise runs after both.
			playerData.GraphicsData.JellySprite.JellySprite.AddInitialisedCallback(Initalise);
		});
    }

	private void Initalise() {
		try {
			isPlayerOne = playerData == PlayerInfo.Instance.PlayerOneData;
			jellySprites = playerData.GraphicsData.JellySprite.JellySpritePoints;
			movementData = playerData.MovementData;
			playerData.MovementData.MovementEvents.PlayerJumped.AddListener(() => {
				ApplyJumpForce();
			});
			initialised = true;
		}
		catch {
			initialised = false;
		}
	}

	private void Update() {
		if (initialised) {		
			if (playerData.State.OnGround && !playerData.State.Trampoline) {
				ApplySkewForce();
			}
			if (Turbulance > 0) {
				ApplyTurbulance();
			}
    	}
	}

	private void ApplySkewForce() {
		float inputValue = movementData.ThumbDirection.x;
		// Dead zone of 0.1. Example: input 0.5 with walkingSkewStrength 10 pushes the top corners
		// by 5 and the side points by 2.5, leaning the top more than the middle.
		if (Mathf.Abs(inputValue) > 0.1f) {
			var force = new Vector2(inputValue * walkingSkewStrength, 0);
			ApplyForce(JellyReferencePointsCache.ReferencePoint.TopLeft, force);
			ApplyForce(JellyReferencePointsCache.ReferencePoint.TopRight, force);
			force /= 2f;
			ApplyForce(JellyReferencePointsCache.ReferencePoint.Left, force);
			ApplyForce(JellyReferencePointsCache.ReferencePoint.Right, force);
		}
	}

	private void ApplyJumpForce() {
		StartCoroutine(JumpForceCoroutine());
	}

	private void ApplyTurbulance() {
		foreach (var point in jellySprites.ReferencePointOptions) {
			// Each component is drawn from -1 to 1 and scaled by Turbulance, giving a new random
			// push per point every frame.
			var force = new Vector2(UnityEngine.Random.Range(-1, 1f), UnityEngine.Random.Range(-1f, 1)) * Turbulance;
			ApplyForce(point, force);
		}
	}

	private IEnumerator JumpForceCoroutine() {
		float time = 0;
		while (time < jumpTime) {
			var force = new Vector2(0, -jumpStrength);
			ApplyForce(JellyReferencePointsCache.ReferencePoint.Bottom, force);
			// Dividing by -2 flips and halves the force: with jumpStrength 8 the bottom is pushed
			// down by 8 and the top up by 4 each frame.
			force /= -2;
			ApplyForce(JellyReferencePointsCache.ReferencePoint.Top, force);
			time += Time.deltaTime;
			yield return null;
		}
	}

    private void ApplyCustomDeform() {
        Vector2 input = movementData.RightThumbDirection;
		float inputMagnitude = input.normalized.magnitude;
        if (inputMagnitude > 0.1f) {
            float angle = Mathf.Atan2(movementData.RightThumbDirection.y, movementData.RightThumbDirection.x) * Mathf.Rad2Deg;
            foreach (var point in jellySprites.ReferencePointOptions) {
                float refAngle = jellySprites.GetReferncePointAngle(point);
                float angleDiff = Mathf.DeltaAngle(angle, refAngle);
                float forceMagnitude = Mathf.InverseLerp(CustomDeformAngleRange, -CustomDeformStrength, angleDiff);
                forceMagnitude = Mathf.Sin(forceMagnitude * Mathf.PI);
                refAngle *= Mathf.Deg2Rad;
                var forceDirection = new Vector2(Mathf.Cos(refAngle), Mathf.Sin(refAngle));
                ApplyForce(point, forceDirection * forceMagnitude * CustomDeformStrength);
            }
        }
    }

    private void ApplyForce(JellyReferencePointsCache.ReferencePoint point, Vector2 force) {
        // Every force ends here, applied to the Body2D of the named reference point.
        jellySprites.GetReferencePoint(point).Body2D.AddForce(force);
    }
}
