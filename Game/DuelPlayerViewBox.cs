/*
 * Describes a rectangular camera region centred on this object's position. It has the area the
 * camera must show, an optional larger area the camera may pan within, and an optional inner area
 * that a point must also lie in. ContainsPoint combines these: it uses the outer size on each axis
 * where motion is enabled, then requires the inner box when one is set. InnerBounds is rebuilt
 * from the serialized fields only in Awake and OnValidate. OnDrawGizmos draws the same three
 * rectangles in the scene view.
 */
using UnityEngine;
using System;
using DaltaFen;
[LinkedDocumentation("https://docs.example/document/player-view-box")]
public class DuelPlayerViewBox : MonoBehaviour
{
	[SerializeField]
	[Tooltip("The bounds the camera will ensure is all in view")]
	Vector2 bounds;
	public Vector2 Bounds { get { return bounds; }

		set{

			bounds = value; 
		}
	}
	[SerializeField]
	[Tooltip("Whether this component allows horizontal motion for the camera within the outer bounds")]
	bool horizontalMotion;
	public bool HorizontalMotion { get { return horizontalMotion; } 
		set{

			horizontalMotion = value;
		}
	}
	[SerializeField]
	[Tooltip("Whether this component allows vertical motion for the camera within the outer bounds")]
	bool verticalMotion;
	public bool VerticalMotion { get { return verticalMotion; }

		set{

			verticalMotion = value;
		}
	}
	[SerializeField]
	[Tooltip("The outer bounds that a camera can move around if horizontal or vertical motion is allowed")]
	Vector2 outerBounds;
	public Vector2 OuterBounds { get { return outerBounds; }

		set{

			outerBounds = value;
		}
	}
	[SerializeField]
	[Tooltip("Whether inner bouds should be used")]
	bool useInnerBounds;
	public bool UseInnerBounds { get { return useInnerBounds; }

		set{

			useInnerBounds = value;
		}
	}
	[SerializeField]
	[Tooltip("Optional inner bounds that both players must be inside for this viewbox to be active")]
	Vector2 innerBounds;
	public Vector2 InnerBoundsVec { get { return innerBounds; }

		set{

			innerBounds = value;
		}
	}
	[SerializeField]
	[Tooltip("The offset of the inner bounds from the center of this viewbox")]
	Vector2 innerBoundsOffset;
	public Vector2 InnerBoundsOffset { get { return innerBoundsOffset; }

		set{

			innerBoundsOffset = value;
		}
	}
	[SerializeField]
	[Tooltip("The previous camera box that comes before this one. Leave empty if this is the first camera box")]
	DuelPlayerViewBox previousCameraBox;
	[SerializeField]
	bool zoomLocked;
	[SerializeField]
	[Tooltip("Use reduced camera speed when moving to this view box")]
	bool reducedCameraSpeed = true;
	public bool ReducedCameraSpeed { get { return reducedCameraSpeed; }

		set{

			reducedCameraSpeed = value;
		}
	}
	public int Order { get; set; }

	public Bounds? InnerBounds { get; private set; }
	public DuelPlayerViewBox PreviousCameraBox { get { return previousCameraBox; } }
	public bool ZoomLocked { get { return zoomLocked; } 
		set{
			zoomLocked = value;
		}
	}
	/// <summary>
	/// Width over height of the view bounds; for example, bounds of 16 by 9 give about 1.78.
	/// </summary>
	public float AspectRatio { get { return bounds.x/bounds.y; } }

	public bool ContainsPoint(Vector2 point)
	{
		// Each axis uses the view size when motion on it is off and the outer size when it is on.
		// For example, with horizontal motion only, bounds (16, 9) and outer bounds (40, 20) test
		// against 40 by 9. A null InnerBounds means there is no inner restriction.
		return PointWithinBounds(point, new Vector2(!horizontalMotion ? bounds.x : outerBounds.x, !verticalMotion ? bounds.y : outerBounds.y))
			&& (InnerBounds == null || InnerBounds.Value.Contains(point));
	}

	/// <summary>
	/// Edges are inclusive and the rectangle is centred on the transform. A box at (0, 0) with size
	/// (10, 6) accepts x from -5 to 5 and y from -3 to 3, so (5, 3) counts as inside. The parameter
	/// hides the field of the same name.
	/// </summary>
	bool PointWithinBounds(Vector2 point, Vector2 bounds)
	{
		var boxPosition = transform.position;
		return point.y >= boxPosition.y - bounds.y/2f && point.y <= boxPosition.y + bounds.y/2f
			&& point.x >= boxPosition.x - bounds.x/2f && point.x <= boxPosition.x + bounds.x/2f;
	}


	void Awake()
	{
		UpdateInnerBounds();
	}
	private void OnValidate()
	{
		UpdateInnerBounds();
	}
	void UpdateInnerBounds()
	{
		// The inner box gets a depth of float.MaxValue, so Bounds.Contains in effect ignores z and
		// only the offset x and y rectangle decides.
		if(useInnerBounds)
			InnerBounds = new Bounds(transform.position + (Vector3)innerBoundsOffset, new Vector3(innerBounds.x, innerBounds.y, float.MaxValue));
		else
			InnerBounds = null;
	}


	private void OnDrawGizmos()
	{
		// Blue shows the area the camera may pan within, using the same per-axis choice as
		// ContainsPoint. Cyan shows the view bounds and pink the inner bounds at their offset.
		if (verticalMotion || horizontalMotion)
		{
			Gizmos.color = Color.blue;
			Gizmos.DrawWireCube(transform.position, new Vector3(!horizontalMotion ? bounds.x : outerBounds.x, !verticalMotion ? bounds.y : outerBounds.y, 0));
		}
		Gizmos.color = Color.cyan;
		Gizmos.DrawWireCube(transform.position, bounds);
		if (useInnerBounds)
		{
			Gizmos.color = new Color(1, 0.3f, 0.8f);
			Gizmos.DrawWireCube(transform.position + (Vector3)innerBoundsOffset, innerBounds);
		}
	}
}
