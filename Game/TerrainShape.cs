/*
 * ScriptableObject asset storing a serialized list of Bezier shapes and a scale; SetResolution
 * writes one resolution value to every stored shape.
 */
using UnityEngine;
using System.Collections.Generic;

public class TerrainShape : ScriptableObject
{
	[SerializeField]
	private List<BezierShape> shapes = new List<BezierShape>();

	[SerializeField]
	private float scale = 1;

	public List<BezierShape> Shapes { get { return shapes; } set { shapes = value; } }

	public float Scale { get { return scale; } set { scale = value; } }

	public void SetResolution(float resolution)
	{
		foreach (var shape in Shapes)
		{
			shape.Resolution = resolution;
		}
	}
}
