/*
 * Each frame, hands the surface's top edge to its material as a screen height from 0 at the bottom
 * to 1 at the top.
 */
using UnityEngine;

public class ReflectiveSurface : MonoBehaviour {

	[SerializeField]
	[Tooltip("The y offset of the top of the reflective surface from the position of the object")]
	private float ReflectiveSurfaceOffset;

	private Material reflectMaterial;

	private Renderer renderer;

	private Camera mainCamera;

	void Start () {
		mainCamera = Camera.main;
		renderer = GetComponent<Renderer>();
		// renderer.material gives this object its own material instance, so the value set each
		// frame does not affect other surfaces.
		reflectMaterial = renderer.material;
	}
	
	void Update () {
		Vector3 topPoint = transform.position;
		topPoint.y += ReflectiveSurfaceOffset;

		float topPointScreenSpacePos = mainCamera.WorldToScreenPoint(topPoint).y;

		// Normalises pixels to 0..1. For example, a top point at pixel y 540 on a 1080-pixel
		// screen gives 0.5.
		topPointScreenSpacePos /= Screen.height;

		reflectMaterial.SetFloat("_TopReflectionPosition", topPointScreenSpacePos);
	}

	private void OnDrawGizmos() {
		Gizmos.color = Color.cyan;
		Vector3 topPoint = transform.position;
		Gizmos.DrawLine(new Vector3(topPoint.x - 1, topPoint.y + ReflectiveSurfaceOffset), new Vector3(topPoint.x + 1, topPoint.y + ReflectiveSurfaceOffset));
	}
}
