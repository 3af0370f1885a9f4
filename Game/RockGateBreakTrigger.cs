/*
 * Breaks a rock gate into physics pieces when the event fires. Action hides the whole-gate sprite,
 * the glow and the colliders, then activates each child Rigidbody2D with a random impulse and
 * spin, and can shrink the pieces away later. Awake caches the pieces, their start positions and
 * the off-screen triggers, so ResetPieces, which puts the gate back together, depends on Awake
 * having run.
 */
using UnityEngine;
using System.Collections;
using DaltaFen.Extensions;

public class RockGateBreakTrigger : EventTrigger
{
    [SerializeField]
    private bool kinematicOnly;

	private Rigidbody2D[] pieces;
	private Vector2[] originalPositions;
	private OffScreenDestroy[] offScreenDestroyTriggers;
	private SpriteRenderer spriteRenderer;
    private Collider2D[] parentColliders;

    /// <summary>
    /// Length in seconds of the scale-down that follows the PieceShrinkTime wait.
    /// </summary>
    private float SHRINK_TIME = 0.5f;

	[SerializeField]
	private float ExplodeHorizontalForceStrength = 1.0f;
	[SerializeField]
	private float ExplodeVerticalForceStrength = 0.5f;
	[SerializeField]
	private float ExploadeRotationStrength = 1.0f;
	/// <summary>
	/// If this is not above zero, this class never shrinks or hides the pieces.
	/// </summary>
	[SerializeField]
	private float PieceShrinkTime = -1.0f;
    [SerializeField]
    private GameObject glowObject;
    [SerializeField]
    [Range(0.0f, 1.0f)]
    [Tooltip("The ratio of pieces that contain a sound clip event trigger")]
    private float piecesSoundsRatio = 1.0f;

	public void ResetPieces() {
		for (int pieceIndex = 0; pieceIndex < pieces.Length; ++pieceIndex) {
			Rigidbody2D piece = pieces[pieceIndex];
			piece.gameObject.SetActive (false);
			// Position is restored in local space, but rotation is set to identity in world space.
			piece.transform.localPosition = originalPositions[pieceIndex];
			piece.transform.rotation = Quaternion.identity;
		}

		foreach(var trigger in offScreenDestroyTriggers) {
			trigger.enabled = false;
		}

        SetKinematic();
        if (glowObject != null) {
            glowObject.SetActive(true);
        }

        spriteRenderer.enabled = true;
        for (int i = 0; i < parentColliders.Length; ++i) {
            parentColliders[i].enabled = true;
        }
    }

	void Awake() {
        // On Switch, pieces lose their colliders and always shrink away one second after the
        // break.
        if (Application.platform == RuntimePlatform.Switch) {
            kinematicOnly = true;
            PieceShrinkTime = 1.0f;
        }

        // The true argument includes inactive children, since pieces stay inactive until Action.
        pieces = GetComponentsInChildren<Rigidbody2D> (true);
		offScreenDestroyTriggers = GetComponentsInChildren<OffScreenDestroy> (true);
		spriteRenderer = GetComponent<SpriteRenderer> ();
		parentColliders = GetComponents<Collider2D>();

		foreach (var trigger in offScreenDestroyTriggers) {
			// DisableOnly is set on each trigger, and the triggers stay off until Action enables
			// them.
			trigger.DisableOnly = true;
			trigger.enabled = false;
		}

		originalPositions = new Vector2[pieces.Length];
		for (int pieceIndex = 0; pieceIndex < originalPositions.Length; ++pieceIndex) {
			originalPositions[pieceIndex] = pieces[pieceIndex].transform.localPosition;
		}

        // The cast truncates. For example, 10 pieces at 0.5 gives 5, so pieces 0 to 4 keep their
        // sound trigger.
        int numColliders = (int)(pieces.Length*piecesSoundsRatio);
        for (int i = numColliders; i < pieces.Length; ++i) {
            SoundClipEventTrigger soundClipTrigger = pieces[i].GetComponent<SoundClipEventTrigger>();
            if (soundClipTrigger != null) {
                Destroy(soundClipTrigger);
            }
        }

        SetKinematic();
    }

    /// <summary>
    /// With kinematicOnly set, the first Collider2D on each piece is destroyed.
    /// </summary>
    private void SetKinematic() {
        if (kinematicOnly) {
            foreach (var rBody in pieces) {
                Destroy(rBody.GetComponent<Collider2D>());
            }
        }
    }

	override public void Action () {
		spriteRenderer.enabled = false;
        if (glowObject != null) {
            glowObject.SetActive(false);
        }

        for (int i = 0; i < parentColliders.Length; ++i) {
			parentColliders[i].enabled = false;
		}

		foreach (var rBody in pieces) {
			rBody.gameObject.SetActive(true);

			// The horizontal impulse lies between minus and plus the horizontal strength, and the
			// vertical one runs from zero upward, so pieces never get a downward push.
			Vector2 force = new Vector2(Random.Range(-ExplodeHorizontalForceStrength, ExplodeHorizontalForceStrength), Random.Range(0.0f, ExplodeVerticalForceStrength));
			rBody.AddForce(force, ForceMode2D.Impulse);
			rBody.AddTorque(Random.Range(-ExploadeRotationStrength, ExploadeRotationStrength), ForceMode2D.Impulse);
		}

		foreach(var trigger in offScreenDestroyTriggers) {
			trigger.enabled = true;
		}

		if (PieceShrinkTime > 0) {
			StartCoroutine(ShrinkPiecesCoroutine());
		}
	}

	private IEnumerator ShrinkPiecesCoroutine() {
		yield return new WaitForSeconds(PieceShrinkTime);

		float time = 0.0f;
		while (time < SHRINK_TIME) {
			// InverseLerp from 0.5 to 0 gives scale 1 at the start, 0.5 at 0.25 s and near 0 at
			// the end.
			float shinkAmount = Mathf.InverseLerp(SHRINK_TIME, 0.0f, time);
			foreach (var rBody in pieces) {
				rBody.transform.SetScale(shinkAmount);
			}

			time += Time.deltaTime;
			yield return null;
		}

		// Scale is reset to 1 before hiding, so the pieces are full size if they are shown again.
		foreach (var rBody in pieces) {
			rBody.transform.SetScale(1.0f);
			rBody.gameObject.SetActive(false);
		}
	}
}
