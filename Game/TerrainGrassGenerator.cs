/*
 * Builds grass strips along the walkable tops of a 2D terrain's Bezier shapes. GenerateGrass first
 * destroys earlier grass children, then turns each shape into a temporary polygon collider and
 * samples it with downward raycasts at fixed x steps. Runs of samples that are not too steep
 * become GrassRegion objects, collected in the shared regions list. Each region then yields a main
 * strip mesh, whose vertices and UVs feed a left cap, a right cap and a shadow mesh, and the list
 * is emptied for the next call.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using LibNoise;

public class TerrainGrassGenerator
{
	/// <summary>
	/// Supplies every tuning value and the target Terrain2D, which must be set before GenerateGrass
	/// is called.
	/// </summary>
	private GrassParameters parameters;
	/// <summary>
	/// Filled by CreateRegions and read by CreateGrassGameobjects, so those two calls must run in
	/// that order.
	/// </summary>
	private List<GrassRegion> regions = new List<GrassRegion>();

	#region Initialisation

	public TerrainGrassGenerator(GrassParameters parameters)
	{
		this.parameters = parameters;
	}

	public void GenerateGrass()
	{
		// Clearing first keeps repeated generation from stacking duplicate grass objects under the
		// terrain.
		ClearOldGrassObjects();
		CreateRegions();
		CreateGrassGameobjects();
		// Reset so the next call does not rebuild meshes for regions from this run.
		regions = new List<GrassRegion>();
	}

	private void ClearOldGrassObjects()
	{
		// Matches any child whose name contains "grass", which covers the strip, both caps and the
		// shadow objects made below.
		for (int i = 0; i < parameters.Terrain.transform.childCount; i++)
		{
			if (parameters.Terrain.transform.GetChild(i).gameObject.name.Contains("grass"))
			{
				Object.DestroyImmediate(parameters.Terrain.transform.GetChild(i).gameObject);
				// Destroying a child shifts the remaining child indices, so the scan restarts from
				// index 0 instead of continuing.
				ClearOldGrassObjects();
				return;
			}
		}
	}

	#endregion

	#region Region calculation

	private void CreateRegions()
	{
		foreach (var shape in parameters.Terrain.Shapes)
		{
			CreateShapeRegions(shape);
		}
	}

	private void CreateShapeRegions(BezierShape shape)
	{
		// Create a temp version of the collider.
		PolygonCollider2D tempCollider = CreateTempCollider(shape);

		// Create the regions based on the collider.
		float minX = tempCollider.points.Select(v => v.x).Min();
		// Sampling covers the collider's full x extent; the samples at the very edges fail the
		// neighbour check in TakeSample and close any open region.
		float maxX = tempCollider.points.Select(v => v.x).Max();
		CreateColliderRegions(tempCollider, minX, maxX);

		// The collider exists only for raycasting and is removed once its regions are recorded.
		Object.DestroyImmediate(tempCollider.gameObject);
	}

	/// <summary>
	/// Walks left to right in SampleDistance steps, growing the current run of valid samples and
	/// closing it whenever a sample misses the collider or is steeper than SurfaceAngleThreshold.
	/// </summary>
	private void CreateColliderRegions(Collider2D collider, float sampleStartX, float sampleEndX)
	{
		List<Vector2> regionPoints = new List<Vector2>();

		float xPos = sampleStartX;
		while (xPos <= sampleEndX)
		{
			float surfaceAngle;
			float? surfaceHeight = TakeSample(collider, xPos, out surfaceAngle);

			// If the surface height or angle is not valid complete the current region
			if (!surfaceHeight.HasValue || Mathf.Abs(surfaceAngle) > parameters.SurfaceAngleThreshold)
			{
				CompleteRegion(regionPoints);
				// Safe to clear because GrassRegion copies the list it receives.
				regionPoints.Clear();
			}
			else
			{
				regionPoints.Add(new Vector2(xPos, surfaceHeight.Value));
			}

			xPos += parameters.SampleDistance;
		}

		// Closes the run still open when the sweep reaches the right end.
		CompleteRegion(regionPoints);
	}

	private void CompleteRegion(List<Vector2> regionPoints)
	{
		// A run must have strictly more than MinimumRegionPoints samples; with the default 5, six
		// samples are the least that are kept.
		if (regionPoints.Count > parameters.MinimumRegionPoints)
		{
			regions.Add(new GrassRegion(regionPoints));
		}
	}

	/// <summary>
	/// Returns the height at xPos and sets the slope from a central difference of the heights one
	/// step to each side. Example: step 0.1, left height 1.0, right height 1.2 gives atan2(0.2,
	/// 0.2) = 45 degrees, which exceeds the default 30 and ends a region. If any of the three rays
	/// misses, the result is null and the angle stays 0.
	/// </summary>
	private float? TakeSample(Collider2D collider, float xPos, out float surfaceAngle)
	{
		float? sampleA = GetSurfaceHeight(collider, xPos);
		float? sampleB = GetSurfaceHeight(collider, xPos - parameters.SampleDistance);
		float? sampleC = GetSurfaceHeight(collider, xPos + parameters.SampleDistance);

		surfaceAngle = 0;

		if (!sampleA.HasValue || !sampleB.HasValue || !sampleC.HasValue)
			return null;

		surfaceAngle = Mathf.Atan2(sampleC.Value - sampleB.Value, parameters.SampleDistance * 2) * Mathf.Rad2Deg;

		return sampleA;
	}

	private float? GetSurfaceHeight(Collider2D collider, float xPos)
	{
		// Casts from y = 5000 downward through every collider, so only surface below that height
		// can be found.
		RaycastHit2D[] hits = Physics2D.RaycastAll(new Vector2(xPos, 5000), Vector2.down, float.MaxValue);

		foreach (var t in hits)
		{
			// Other colliders in the scene are skipped; only hits on the temporary collider count.
			if (t.collider == collider)
			{
				return t.point.y;
			}
		}
		return null;
	}

	private PolygonCollider2D CreateTempCollider(BezierShape shape)
	{
		GameObject temp = new GameObject { name = "Terrain temp" };
		// The temporary object is not parented, so the shape points are used directly as raycast
		// coordinates.
		temp.layer = LayerMask.NameToLayer("Environment");
		PolygonCollider2D collider = temp.AddComponent<PolygonCollider2D>();
		collider.points = shape.GetShapePoints().ToArray();
		return collider;
	}

	#endregion

	#region Grass generation

	private void CreateGrassGameobjects()
	{
		foreach (var region in regions)
		{
			CreateGrassSegment(region);
		}
	}

	private void CreateGrassSegment(GrassRegion region)
	{
		// A strip needs more than two surface points to be built.
		if (region.SurfacePoints.Count - 2 > 0)
		{
			// Caps and shadow are derived from the strip mesh returned here, so it must be created
			// first.
			GrassRegion newRegion = new GrassRegion(region.SurfacePoints.Take(region.SurfacePoints.Count + 2).ToList());
			Mesh mesh = CreateGrassGameobject(newRegion);
			CreateGrassCapGameobject(newRegion, mesh, false);
			CreateGrassCapGameobject(newRegion, mesh, true);
			CreateGrassShadowGameobject(newRegion, mesh);
		}
	}

	private Mesh CreateGrassGameobject(GrassRegion region)
	{
		GameObject grassGameobject = new GameObject("grass");
		grassGameobject.layer = ((Component)parameters.Terrain).gameObject.layer;
		grassGameobject.transform.parent = parameters.Terrain.transform;

		Mesh mesh = CreateGrassMesh(region, parameters.TextureTileAmount);
		grassGameobject.AddComponent<MeshFilter>().mesh = mesh;
		grassGameobject.AddComponent<MeshRenderer>().material = parameters.GrassMaterial;

		// Even indices are the top vertices of the strip, so the edge collider follows the grass
		// top after noise has been applied.
		Vector2[] colliderpoints = mesh.vertices.Where((x, i) => i % 2 == 0).Select(v => (Vector2)v).ToArray();

		if (parameters.GenerateCollider)
			grassGameobject.AddComponent<EdgeCollider2D>().points = colliderpoints;

		MeshSortingLayer sortingLayer = grassGameobject.AddComponent<MeshSortingLayer>();
		sortingLayer.SortingLayerName = parameters.SortingLayer;
		sortingLayer.SortingOrder = parameters.SortingOrder;

		if (parameters.Terrain.GenerateSlipperySurface)
		{
			SlipperySurface slippery = grassGameobject.AddComponent<SlipperySurface>();
			slippery.ModifiedGravityScale = parameters.Terrain.SlipperySurfaceGravityScale;
			slippery.Friction = parameters.Terrain.SlipperySurfaceFriction;
		}

		return mesh;
	}

	private void CreateGrassCapGameobject(GrassRegion region, Mesh mainStripMesh, bool rightSide)
	{
		GameObject capGameobject = new GameObject("grass cap - " + (rightSide ? "right" : "left"));
		capGameobject.layer = ((Component)parameters.Terrain).gameObject.layer;
		capGameobject.transform.parent = parameters.Terrain.transform;

		Mesh mesh = CreateGrassCapMesh(region, mainStripMesh, rightSide);
		capGameobject.AddComponent<MeshFilter>().mesh = mesh;
		capGameobject.AddComponent<MeshRenderer>().material = parameters.GrassMaterial;

		MeshSortingLayer sortingLayer = capGameobject.AddComponent<MeshSortingLayer>();
		sortingLayer.SortingLayerName = parameters.SortingLayer;
		sortingLayer.SortingOrder = parameters.SortingOrder;
	}

	private void CreateGrassShadowGameobject(GrassRegion region, Mesh mainStripMesh)
	{
		GameObject shadowGameobject = new GameObject("grass shadow");
		// The shadow's layer comes from PlaceOnShadowLayer rather than from the terrain, unlike
		// the strip and caps.
		shadowGameobject.layer = parameters.PlaceOnShadowLayer ? LayerMask.NameToLayer("Shadow") : LayerMask.NameToLayer("Default");
		shadowGameobject.transform.parent = parameters.Terrain.transform;

		Mesh mesh = CreateGrassShadowMesh(region, mainStripMesh);
		shadowGameobject.AddComponent<MeshFilter>().mesh = mesh;
		shadowGameobject.AddComponent<MeshRenderer>().material = parameters.ShadowMaterial;

		MeshSortingLayer sortingLayer = shadowGameobject.AddComponent<MeshSortingLayer>();
		sortingLayer.SortingLayerName = parameters.SortingLayer;
		sortingLayer.SortingOrder = parameters.SortingOrder;
	}

	private Mesh CreateGrassMesh(GrassRegion region, float tileAmount)
	{
		Mesh mesh = new Mesh();

		mesh.vertices = region.GetMeshVerticies(parameters.GrassDepth, parameters.GrassHeight, parameters.DisturbFrequency, parameters.DisturbAmplitude, parameters.NoiseSeed);
		mesh.SetIndices(region.GetIndicies(), MeshTopology.Triangles, 0);
		mesh.uv = region.GetMeshUvs(tileAmount);

		mesh.RecalculateBounds();
		mesh.RecalculateNormals();

		return mesh;
	}

	private Mesh CreateGrassCapMesh(GrassRegion region, Mesh mainStripMesh, bool rightSide)
	{
		Mesh mesh = new Mesh();

		mesh.vertices = region.GetEndCapVerticies(parameters.EndCapResolution, parameters.EndCapBaseLength, parameters.EndCapRoundLength, parameters.EndCapRoundOffAmount, parameters.EndCapRoundness, mainStripMesh.vertices, rightSide);
		mesh.SetIndices(region.GetEndCapIndicies(parameters.EndCapResolution, rightSide), MeshTopology.Triangles, 0);
		mesh.uv = region.GetEndCapUVs(parameters.EndCapResolution, parameters.TextureTileAmount, parameters.EndCapBaseLength, parameters.EndCapRoundLength, mainStripMesh.uv, rightSide);

		mesh.RecalculateBounds();
		mesh.RecalculateNormals();

		return mesh;
	}

	private Mesh CreateGrassShadowMesh(GrassRegion region, Mesh mainStripMesh)
	{
		Mesh mesh = new Mesh();

		mesh.vertices = region.GetShadowMeshVerticies(parameters.ShadowHeight, parameters.ShadowDropoffDistance, mainStripMesh.vertices, parameters.ShadowHeightOffset);
		// The shadow has the same vertex count and pairing as the strip, so the strip's triangle
		// indices are reused unchanged.
		mesh.SetIndices(mainStripMesh.GetIndices(0), MeshTopology.Triangles, 0);
		mesh.uv = region.GetShadowMeshUVs();

		mesh.RecalculateBounds();
		mesh.RecalculateNormals();

		return mesh;
	}

	#endregion

	/// <summary>
	/// Tuning values shown in the Unity inspector; Terrain is a property and is not serialized, so
	/// it is assigned in code.
	/// </summary>
	[System.Serializable]
	public class GrassParameters
	{
		[Tooltip("The angle of the surface at which a grass region ends")]
		public float SurfaceAngleThreshold = 30;

		[Tooltip("The distance at which individual point samples are made for the grass")]
		public float SampleDistance = 0.1f;

		[Tooltip("The minimum number of required contigious samples needed for a grass region to be accepted")]
		public int MinimumRegionPoints = 5;

		[Tooltip("The height that the grass rises out of the terrain")]
		public float GrassDepth = 0.1f;

		[Tooltip("The frequency at which the grass material tiles")]
		public float GrassHeight = 1;

		[Tooltip("The frequency of the vertex disturb noise")]
		public float DisturbFrequency;

		[Tooltip("The amplitude of the vertex disturb noise")]
		public float DisturbAmplitude;

		[Tooltip("The seed to use for the noise generation")]
		public int NoiseSeed;

		[Tooltip("The sorting layer of the grass")]
		public string SortingLayer = "Platforms";

		[Tooltip("The sorting order of the grass")]
		public int SortingOrder = 3;

		[Tooltip("The depth of the grass")]
		public Material GrassMaterial;

		[Tooltip("Whether a collider should be generated for the grass")]
		public bool GenerateCollider;

		[Tooltip("The material of the grass")]
		public float TextureTileAmount = 1;

		[Header("Grass end caps")]
		[Tooltip("Resolution of grass end cap")]
		public int EndCapResolution = 25;

		[Tooltip("The length of the grass end cap before it starts rounding off")]
		public float EndCapBaseLength = 1;

		[Tooltip("The length of the rounding off portion of the grass end cap")]
		public float EndCapRoundLength = 0.5f;

		[Tooltip("The amount the end cap rounds off")]
		public float EndCapRoundOffAmount = 1;

		[Tooltip("The roundness of the end cap")]
		public float EndCapRoundness = 2;

		[Tooltip("The material for the grass shadow")]
		public Material ShadowMaterial;

		[Header("Shadow")]
		[Tooltip("The height of the shadow")]
		public float ShadowHeight = 1;

		[Tooltip("How much the shadow is pushed up over the grass so we don't get an artifact line at the very bottom")]
		public float ShadowHeightOffset = 0.1f;

		[Tooltip("The distance the shadow starts dropping off on either side")]
		public float ShadowDropoffDistance = 1;

		[Tooltip("Whether to place the grass shadow on the shadow layer")]
		public bool PlaceOnShadowLayer = true;

		public Terrain2D Terrain { get; set; }
	}

	/// <summary>
	/// Holds one run of surface samples and computes strip, cap and shadow geometry from it.
	/// Vertices are stored in pairs: even index is the top vertex, odd index the bottom one, for
	/// surface point index / 2.
	/// </summary>
	public class GrassRegion
	{
		/// <summary>
		/// Number of points at each end that are replaced by straight extrapolation, and the span
		/// of points used to measure that direction.
		/// </summary>
		private const int cutoffCount = 4;
		private const int normalMeasure = 4;

		public GrassRegion(List<Vector2> surfacePoints)
		{
			// Copies the points so the caller can clear and reuse its list.
			SurfacePoints = new List<Vector2>(surfacePoints);
			StartX = surfacePoints.Select(v => v.x).Min();
			EndX = surfacePoints.Select(v => v.x).Max();
		}

		public float StartX { get; private set; }
		public float EndX { get; private set; }
		public List<Vector2> SurfacePoints { get; private set; }

		public int VertexCount
		{
			get { return SurfacePoints.Count * 2; }
		}

		public int QuadCount
		{
			get { return SurfacePoints.Count - 1; }
		}

		public int TriCount
		{
			get { return QuadCount * 2; }
		}

		public int IndicieCount
		{
			get { return TriCount * 3; }
		}

		public float RegionLength
		{
			// Polyline length summed over consecutive points; it is recomputed on each access.
			get
			{
				float length = 0;
				for (int i = 0; i < SurfacePoints.Count - 1; i++)
				{
					length += Vector2.Distance(SurfacePoints[i], SurfacePoints[i + 1]);
				}
				return length;
			}
		}

		/// <summary>
		/// Builds the strip vertices in four passes: offset pairs along each point's normal,
		/// straighten both ends when there are more than eight points, keep the bottom row from
		/// moving leftward, then add Perlin noise.
		/// </summary>
		public Vector3[] GetMeshVerticies(float depth, float height, float noiseFrequency, float noiseAmplitude, int noiseSeed)
		{
			Vector3[] verticies = new Vector3[VertexCount];

			// Set up the perlin noise generation
			Perlin perlinNoise = new Perlin();
			perlinNoise.Seed = noiseSeed;
			perlinNoise.Frequency = noiseFrequency;

			for (int i = 0; i < VertexCount; i += 2)
			{
				GetVerticiePairs(i, out verticies[i], out verticies[i + 1], height, depth);

				// Normalise the end of the grass.
				if (SurfacePoints.Count > cutoffCount * 2 && i / 2 > SurfacePoints.Count - cutoffCount)
				{
					Vector2 normal = SurfacePoints[SurfacePoints.Count - cutoffCount] - SurfacePoints[SurfacePoints.Count - cutoffCount - normalMeasure];
					normal.Normalize();
					float distance = Vector2.Distance(SurfacePoints[i / 2], SurfacePoints[i / 2 - 1]);
					verticies[i] = (Vector2)verticies[i - 2] + normal * distance;
					verticies[i + 1] = (Vector2)verticies[i - 1] + normal * distance;
				}

				// Floor all the verticies so they are on the same line
				for (int j = i + 1; j > 0; j -= 2)
				{
					if (verticies[i + 1].x < verticies[j].x)
					{
						verticies[i + 1] = verticies[j];
					}
				}
			}

			// Normalise the other end of the grass
			if (SurfacePoints.Count > cutoffCount * 2)
			{
				// Rebuilds points 3 down to 0 from the pair after each one, heading along the
				// direction from point 8 to point 4, so this end runs straight as well.
				for (int i = cutoffCount * 2 - 2; i >= 0; i -= 2)
				{
					Vector2 normal = SurfacePoints[cutoffCount] - SurfacePoints[cutoffCount * 2];
					normal.Normalize();
					float distance = Vector2.Distance(SurfacePoints[i / 2], SurfacePoints[i / 2 + 1]);
					verticies[i] = (Vector2)verticies[i + 2] + normal * distance;
					verticies[i + 1] = (Vector2)verticies[i + 3] + normal * distance;
				}
			}

			for (int i = 0; i < VertexCount; i++)
			{
				Vector3 vertex = verticies[i];
				// X is displaced by noise sampled at the vertex x and y by noise sampled at the
				// vertex y; an amplitude of 0 leaves the vertices unchanged.
				Vector3 disturbance = new Vector3((float)perlinNoise.GetValue(vertex.x, 0, 0), (float)perlinNoise.GetValue(0, vertex.y, 0)) * noiseAmplitude;
				verticies[i] += disturbance;
			}

			return verticies;
		}

		/// <summary>
		/// For each strip pair, keeps the bottom vertex and adds a second one pushed away from the
		/// top by shadowDepth, scaled by a factor that rises from 0 at either end of the region to
		/// 1 at dropoffDistance from it.
		/// </summary>
		public Vector3[] GetShadowMeshVerticies(float shadowDepth, float dropoffDistance, Vector3[] verticies, float heightOffset)
		{
			Vector3[] modifiedVerticies = new Vector3[verticies.Length];

			for (int i = 0; i < verticies.Length; i += 2)
			{
				Vector2 topVert = verticies[i];
				Vector2 botVert = verticies[i + 1];

				Vector2 shadowDir = (topVert - botVert).normalized;

				float lerp = Mathf.InverseLerp(0, verticies.Length - 1, i);
				// Distance along the region is estimated from the vertex index, not measured.
				// Example: length 4, dropoff 1, a pair at 10% of the array gives 0.4, so the
				// shadow there is 40% of full depth.
				float regionLength = RegionLength * lerp;
				float shadowDropoffPoint;
				if (lerp < 0.5f)
				{
					shadowDropoffPoint = Mathf.InverseLerp(0, dropoffDistance, regionLength);
				}
				else
				{
					shadowDropoffPoint = Mathf.InverseLerp(0, dropoffDistance, RegionLength - regionLength);
				}

				modifiedVerticies[i] = botVert;
				modifiedVerticies[i + 1] = botVert + shadowDir * -shadowDepth * shadowDropoffPoint;

				// Same rightward clamp as the strip's bottom row, applied to the shadow's outer
				// row.
				for (int j = i + 1; j > 0; j -= 2)
				{
					if (modifiedVerticies[i + 1].x < modifiedVerticies[j].x)
					{
						modifiedVerticies[i + 1] = modifiedVerticies[j];
					}
				}
			}

		// Lifts the whole shadow by heightOffset.
		for (int i = 0; i < modifiedVerticies.Length; i++)
		{
			modifiedVerticies[i].y += heightOffset;
		}

			return modifiedVerticies;
		}

		public Vector2[] GetShadowMeshUVs()
		{
			Vector2[] uvs = new Vector2[VertexCount];

			for (int i = 0; i < uvs.Length; i += 2)
			{
				uvs[i] = new Vector2(0, 0);
				uvs[i + 1] = new Vector2(0, 1);
			}

			return uvs;
		}

		public Vector2[] GetMeshUvs(float tileAmount)
		{
			Vector2[] uvs = new Vector2[VertexCount];

			float regionLength = RegionLength;
			// Truncated to an integer, so a length of 3.7 with tileAmount 1 gives 3 tiles, and
			// anything under 1 gives 0, leaving every u at 0.
			int textureTileCount = (int)(regionLength * tileAmount);

			for (int i = 0; i < VertexCount; i += 2)
			{
				// U is spread evenly by vertex index, not by distance along the surface; v stays
				// just inside 0 and 1 for the top and bottom rows.
				float percentage = Mathf.InverseLerp(0, VertexCount - 2, i);
				uvs[i] = new Vector2(percentage * textureTileCount, 0.99f);
				uvs[i + 1] = new Vector2(uvs[i].x, 0.01f);

			}

			return uvs;
		}

		public int[] GetIndicies()
		{
			int[] indicies = new int[IndicieCount];

			int iIndex = 0;
			// Emits two triangles per quad between pair i/2 and the next pair. Example: 3 points
			// give 6 vertices, 2 quads and 12 indices.
			for (int i = 0; i < TriCount; i += 2)
			{
				indicies[iIndex] = i;
				indicies[iIndex + 1] = i + 2;
				indicies[iIndex + 2] = i + 1;
				indicies[iIndex + 3] = i + 1;
				indicies[iIndex + 4] = i + 2;
				indicies[iIndex + 5] = i + 3;
				iIndex += 6;
			}

			return indicies;
		}

		private void GetVerticiePairs(int index, out Vector3 top, out Vector3 bottom, float height, float depth)
		{
			Vector3 point = SurfacePoints[index / 2];

			Vector2 vertexNormal = GetVertexNormal(index / 2);
			top = point + (Vector3)vertexNormal * height;
			bottom = point + (Vector3)vertexNormal * -depth;
		}

		private Vector2 GetVertexNormal(int vertexIndex)
		{
			// At either end the point itself replaces the missing neighbour, giving a one-sided
			// difference.
			Vector2 prev = (vertexIndex == 0) ? SurfacePoints[0] : SurfacePoints[vertexIndex - 1];
			Vector2 next = (vertexIndex == SurfacePoints.Count - 1) ? SurfacePoints[SurfacePoints.Count - 1] : SurfacePoints[vertexIndex + 1];

			Vector2 diff = next - prev;
			// Rotates the difference a quarter turn anticlockwise; a rightward run (1, 0) gives an
			// upward normal (0, 1).
			Vector2 normal = new Vector2(-diff.y, diff.x);
			return normal.normalized;
		}

		/// <summary>
		/// Produces 4 + 2 * resolution vertices: the strip's end pair, that pair pushed outward by
		/// extendLength, then resolution pairs reaching capLength further while the top and bottom
		/// are pulled toward each other.
		/// </summary>
		public Vector3[] GetEndCapVerticies(int resolution, float extendLength, float capLength, float roundAmount, float roundCurvature, Vector3[] stripVerticies, bool rightSide)
		{
			Vector3[] verticies = new Vector3[4 + resolution * 2];

			// Points to extend from.
			Vector3 startPoint = stripVerticies[(!rightSide) ? 0 : stripVerticies.Length - 2];
			Vector3 startPointBot = stripVerticies[(!rightSide) ? 1 : stripVerticies.Length - 1];

			// Get direction of start point
			Vector3 capDirection = (startPoint - startPointBot).normalized;

			// Get perpendicular direction
			Vector3 perpendicular = new Vector3(-capDirection.y, capDirection.x);
			// Flipped so both caps point away from the strip, left for the start and right for the
			// end.
			if (rightSide)
			{
				perpendicular *= -1;
			}

			// Set verticies
			verticies[0] = startPoint;
			verticies[1] = startPointBot;
			verticies[2] = startPoint + perpendicular * extendLength;
			verticies[3] = startPointBot + perpendicular * extendLength;

			// Set outer verticies
			Vector3 outerStart = verticies[2];
			Vector3 outerStartBot = verticies[3];
			for (int i = 4; i < verticies.Length; i += 2)
			{
				float lerp = Mathf.InverseLerp(4, verticies.Length - 1, i);
				verticies[i] = outerStart + perpendicular * capLength * lerp;
				verticies[i + 1] = outerStartBot + perpendicular * capLength * lerp;

				// Pinch grows as (lerp * roundAmount) ^ roundCurvature; with amount 1 and
				// curvature 2, halfway out the edges move 0.25 inward each.
				float roundedOffAmount = Mathf.Pow(lerp * roundAmount, roundCurvature);
				verticies[i] += -capDirection * roundedOffAmount;
				verticies[i + 1] += capDirection * roundedOffAmount;
			}

			return verticies;
		}

		/// <summary>
		/// Builds resolution + 1 quads, swapping the winding on the right cap because it extends in
		/// the opposite direction. Example: resolution 25 gives 156 indices with a highest index of
		/// 53, within the 54 cap vertices.
		/// </summary>
		public int[] GetEndCapIndicies(int resolution, bool rightSide)
		{
			int vertCount = 2 + 2 * resolution;
			int[] indicies = new int[vertCount * 3];
			int iIndex = 0;
			for (int i = 0; i < vertCount; i += 2)
			{
				indicies[iIndex] = i;
				indicies[iIndex + 1] = i + ((!rightSide) ? 1 : 2);
				indicies[iIndex + 2] = i + ((!rightSide) ? 2 : 1);
				indicies[iIndex + 3] = i + 1;
				indicies[iIndex + 4] = i + ((!rightSide) ? 3 : 2);
				indicies[iIndex + 5] = i + ((!rightSide) ? 2 : 3);
				iIndex += 6;
			}
			return indicies;
		}

		public Vector2[] GetEndCapUVs(int resolution, float tileAmount, float baseCapLength, float roundLength, Vector2[] mainUvs, bool rightSide)
		{
			Vector2[] uvs = new Vector2[4 + resolution * 2];

			// Ratio of the uvs that will be stretched
			float stretchRatio = baseCapLength / (baseCapLength + roundLength);

			// Points to extend from.
			Vector2 startPoint = mainUvs[(!rightSide) ? 0 : mainUvs.Length - 2];
			Vector2 startPointBot = mainUvs[(!rightSide) ? 1 : mainUvs.Length - 1];

			// U continues from the strip's end u so the texture lines up across the join.
			uvs[0] = new Vector2(startPoint.x, 1);
			uvs[1] = new Vector2(startPointBot.x, 0);
			uvs[2] = new Vector2(stretchRatio + startPoint.x, 1);
			uvs[3] = new Vector2(stretchRatio + startPointBot.x, 0);

			for (int i = 4; i < uvs.Length; i += 2)
			{
				float lerp = Mathf.InverseLerp(4, uvs.Length - 1, i) + stretchRatio;
				uvs[i] = new Vector2(startPoint.x + lerp, 1);
				uvs[i + 1] = new Vector2(startPointBot.x + lerp, 0);
			}

			return uvs;
		}
	}
}
