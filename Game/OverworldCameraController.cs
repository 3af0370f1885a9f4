using UnityEngine;
using DaltaFen.Extensions;
using DaltaFen.Helper;
using System.Collections.Generic;


/// <summary>
/// Orthographic camera that shows either the box around all worlds or the selected level inside one
/// world.
/// </summary>
public class OverworldCameraController : MonoBehaviour {

	[SerializeField]
	private OverworldWorldManager worldManager;
	[SerializeField]
	private BoxCollider2D worldView;
	[SerializeField]
	private BoxCollider2D world1View;
	[SerializeField]
	private BoxCollider2D world2View;
	[SerializeField]
	private BoxCollider2D world3View;
	[SerializeField]
	private float worldZoomSize;
	[SerializeField]
	private float moveSpeed = 0.1f;
	[SerializeField]
	private GameObject worldStats;	// the detailing in the world selection
	[SerializeField]
	private List<TextMesh> fadeText;
	[SerializeField]
	private List<SpriteRenderer> fadeSprites;

	private float targetZoom;
	private float zoomVelocity;

	private Vector2 targetPosition;
	private Vector2 positionVelocity;

	private Camera camera;

	private List<SpriteRenderer> worldStatSprites;
	private List<TextMesh> worldStatText;
	private Bounds world1ViewBounds;
	private Bounds world2ViewBounds;
	private Bounds world3ViewBounds;
	private Bounds worldViewBounds;

	private Bounds constrictBounds;

	private World? currentWorld;

	private Coroutine holdWorldViewRoutine;

	/// <summary>
	/// Snaps to the all-worlds view, then after the given time eases back to the world that was
	/// current when this was called.
	/// </summary>
	public void HoldWorldView(float time) {

		// save the current world
		var holdWorld = currentWorld;

		// move to world view
		SetWorldTarget(null);
		SnapToTarget();

		// after the time specified, move back to the current world.
		holdWorldViewRoutine = LifetimeManager.Instance.DelayedCallback(time, () => {
			holdWorldViewRoutine = null;
			SetWorldTarget(holdWorld);
			//NOTE: Dont snap-to-target, instead let it transition over as there is no other move going on.
		});
	}

	public void Init () {

		// cache world bounds
		worldViewBounds = GetColliderBounds(worldView);
		world1ViewBounds = GetColliderBounds(world1View);
		world2ViewBounds = GetColliderBounds(world2View);
		world3ViewBounds = GetColliderBounds(world3View);

		// Save all the colour fade objects
		worldStatSprites = new List<SpriteRenderer>(worldStats.GetComponentsInChildren<SpriteRenderer>());
		worldStatSprites.AddRange(fadeSprites);

		worldStatText = new List<TextMesh>(worldStats.GetComponentsInChildren<TextMesh>());
		worldStatText.AddRange(fadeText);

		camera = GetComponent<Camera>();

		// update when world is selected
		// start view in current selected level, or world boundary if none
		SetWorldTarget(worldManager.WorldSelected ? (World?)worldManager.CurrentSelected : null);
		// SetWorldTarget has just set constrictBounds, which this call reads.
		if (currentWorld.HasValue) {
			UpdateSelectedTargetPoint();
		}
		SnapToTarget();

		// track changes in the world selection
		worldManager.NewWorldSelected.AddListener(delegate() {
			// if there is a hold world view request going on, stop it.
			if (holdWorldViewRoutine != null) {
				LifetimeManager.Instance.StopCoroutine(holdWorldViewRoutine);
				holdWorldViewRoutine = null;
			}

			SetWorldTarget(worldManager.WorldSelected ? (World?)worldManager.CurrentSelected : null);
		});
	}

	void Update()
	{
		// if is looking at a level, check for a new target point
		if (currentWorld != null) {
			UpdateSelectedTargetPoint();
		}

		// smooth zoom settings
		camera.orthographicSize = Mathf.SmoothDamp(camera.orthographicSize, targetZoom, ref zoomVelocity, 1 / moveSpeed);
		camera.transform.SetXY(Vector2.SmoothDamp(camera.transform.position, targetPosition, 
		                                           ref positionVelocity, 1 / moveSpeed, float.MaxValue, Time.deltaTime));
	}

	// snap to the target view
	private void SnapToTarget() {
		camera.orthographicSize = targetZoom;
		camera.transform.SetXY(targetPosition);
		
		// Clears the velocities so the next SmoothDamp does not carry over old motion.
		positionVelocity = Vector2.zero;
		zoomVelocity = 0;
	}

	// Move the camera to view the given world
	private void SetWorldTarget(World? world) {

		currentWorld = world;

		// if null, world not selected so move to box around all worlds
		if (world == null) {

			SetTargetBox(worldViewBounds);
			// Fade the stats of the worlds back in
			if (worldStatSprites[0].color.a < 1) {
				FadeInWorldStats();
			}

		} else {

			// if selecting a world, constrict view to points inside that world
			if (world == World.World1) {
				// For any other World value, constrictBounds keeps its previous value.
				constrictBounds = world1ViewBounds;
			}
			else if (world == World.World2) {
				constrictBounds = world2ViewBounds;
			}
			else if (world == World.World3) {
				constrictBounds = world3ViewBounds;
			}

			// set zoom in specific points inside of the world itself
			targetZoom = worldZoomSize;
			// Fade out the stats of the worlds
			FadeOutWorldStats();
		}

	}

	private void SetTargetBox(Bounds bound) {

		// set the target viewpoint to look in a specific bound
		Vector3 size = bound.extents * 2;
		// orthographicSize is half the view height. A 40x10 box on a 1920x1080 screen is
		// width-bound, giving 40 * 1080 / 1920 / 2 = 11.25.
		if (size.x / Screen.width > size.y / Screen.height) {
			targetZoom = size.x * Screen.height / Screen.width / 2;
		} else {
			targetZoom = size.y / 2;
		}
		targetPosition = bound.center;
	}

	// Move the camera to the level
	private void UpdateSelectedTargetPoint() {
		// take the bounds of the level, and use worldView bounds to restrict it so the camera doesnt go too far out
		Vector2 viewMin = constrictBounds.center - constrictBounds.extents;
		Vector2 viewMax = constrictBounds.center + constrictBounds.extents;

		// get the camera view bounds
		Vector2 viewSize = new Vector2(worldZoomSize * 2 * camera.aspect, worldZoomSize * 2);

		// rebound the target point so it doesnt go outside the viewable area
		targetPosition = new Vector2(
			Mathf.Clamp(worldManager.SelectedLevel.transform.position.x, viewMin.x + viewSize.x / 2, viewMax.x - viewSize.x / 2),
			Mathf.Clamp(worldManager.SelectedLevel.transform.position.y, viewMin.y + viewSize.y / 2, viewMax.y - viewSize.y / 2)
		);
	}


	private void FadeInWorldStats() {
		CoroutineUtilities.TransitionCallback(1f, SetWorldStatOpacity);
	}

	private void FadeOutWorldStats() {
		// The transition runs from 0 to 1, so it is inverted here to fade from opaque to clear.
		CoroutineUtilities.TransitionCallback(1f, f => SetWorldStatOpacity(1.0f - f));
	}

	private void SetWorldStatOpacity(float opacity) {

		foreach (SpriteRenderer sprite in worldStatSprites) {
			Color c = sprite.color;
			c.a = opacity;
			sprite.color = c;
		}

		foreach (TextMesh text in worldStatText) {
			Color c = text.color;
			c.a = opacity;
			text.color = c;
		}
	}

	private Bounds GetColliderBounds(BoxCollider2D collider) {
		Bounds bounds = collider.bounds;
		return bounds;
	}
}
