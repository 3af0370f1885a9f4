using UnityEngine;

// Stores triangle and vertex info
public class Polygon2D {
	public int[] triangles;
	public Vector2[] vertices;

	/// <summary>
	/// Keeps the arrays passed in, not copies, so later changes by the caller show here.
	/// </summary>
	public Polygon2D(int[] triangle, Vector2[] vertices) {
		this.triangles = triangle;
		this.vertices = vertices;
	}
}
