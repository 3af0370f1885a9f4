/*
 * Builds and animates a 2D water mesh for a zone on the same object. Most zones get a strip of
 * paired top and bottom vertices across the zone's width; polygon zones get a static triangulated
 * mesh. Each fixed step a damped spring per column, spread to its neighbours, plus summed sine
 * turbulence moves the top vertices. Player enter and leave events and random splashes while the
 * water rises drive column velocities. Start sizes every array and builds the mesh before any
 * update uses them, and may clone the object as a back water copy that only renders.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(MeshRenderer))]
[RequireComponent(typeof(MeshFilter))]
[LinkedDocumentation("https://docs.example/water-effects")]
public class WaterEffects : MonoBehaviour
{
	[Serializable]
	private class WaveTurbulance
	{
		[UnityEngine.Tooltip("The amplitude of the wave")]
		[SerializeField]
		private float waveAmplitude;

		[UnityEngine.Tooltip("The frequency of the wave")]
		[SerializeField]
		private float waveFrequency;

		[UnityEngine.Tooltip("The speed of the wave")]
		[SerializeField]
		private float waveSpeed;

		[UnityEngine.Tooltip("Causes the wave to move in the opposite direction")]
		[SerializeField]
		private bool invertDirection;

		private float period;

		public float WaveSpeed
		{
			get
			{
				return waveSpeed;
			}
			set
			{
				waveSpeed = value;
			}
		}

		/// <summary>
		/// x is a column index when called from UpdateWaterMesh, so frequency is radians per
		/// column. Example: amplitude 0.2, frequency 0.5, period 1, x 3 gives sin(1)*0.2, about
		/// 0.168.
		/// </summary>
		public float GetValue(float x)
		{
			return Mathf.Sin((x - period) * waveFrequency) * waveAmplitude;
		}

		/// <summary>
		/// A rising period moves the sine toward higher x; negating dt makes period fall, so the
		/// wave travels the other way.
		/// </summary>
		public void UpdatePeriod(float dt)
		{
			if (invertDirection)
			{
				dt *= -1f;
			}
			period += dt * waveSpeed;
		}

		/// <summary>
		/// A random starting phase in [0, 100] keeps separate waves and water objects from moving
		/// in step.
		/// </summary>
		public void InitilisePeriod()
		{
			period = UnityEngine.Random.Range(0f, 100f);
		}
	}

	/// <summary>
	/// Columns per world unit of zone width; Start clamps it to 1 on Switch.
	/// </summary>
	[UnityEngine.Tooltip("The resolution of the water mesh. Higher values mean better wave fidelity but more processing required")]
	[SerializeField]
	private float waterResolution = 50f;

	[UnityEngine.Tooltip("The speed at which the water ripples")]
	[SerializeField]
	private float rippleSpeed;

	[UnityEngine.Tooltip("Scale of texture tiling in addition to tilling from water width / height")]
	[SerializeField]
	private Vector2 textureTilling = Vector2.one;

	[UnityEngine.Tooltip("Whether the component should update the scale of the texture tilling")]
	[SerializeField]
	private bool updateTextureTilling;

	[UnityEngine.Tooltip("The amount the texture gets offset on the x-axis each step")]
	[SerializeField]
	private float textureXOffsetAnim;

	[UnityEngine.Tooltip("Modifies how strong the created splash is when a blob hits the water")]
	[SerializeField]
	private float splashStrength = 0.5f;

	[UnityEngine.Tooltip("The width of the player splash")]
	[SerializeField]
	private int splashWidth = 5;

	[UnityEngine.Tooltip("How stiff or springy the generated waves are when a blob splashes into them")]
	[SerializeField]
	private float waveStiffness = 0.5f;

	[UnityEngine.Tooltip("Slows down oscillating waves. Higher values slow down waves faster")]
	[SerializeField]
	private float waveDampening = 0.025f;

	[UnityEngine.Tooltip("Alters the speed at which waves propogate. Higher values will cause waves to propogate faster")]
	[SerializeField]
	private int wavePropogationIterations = 8;

	[UnityEngine.Tooltip("Alters how fast the waves spread")]
	[SerializeField]
	[Range(0f, 0.5f)]
	private float waveSpread = 0.25f;

	[UnityEngine.Tooltip("The strength of the splashing water when the water level is rising")]
	[SerializeField]
	private float risingSplashStrength;

	[UnityEngine.Tooltip("The width of the rising ripples splashes")]
	[SerializeField]
	private int risingSplashWidth = 15;

	[UnityEngine.Tooltip("The amount of splashes when the water is rising")]
	[SerializeField]
	[Range(0f, 1f)]
	private float risingSplashesAmount;

	[UnityEngine.Tooltip("Collection of waves that always affect the surface of the water. Multiple waves are combined to create complex surface waves")]
	[SerializeField]
	private List<WaveTurbulance> baseTurbulanceWaves = new List<WaveTurbulance>();

	[UnityEngine.Tooltip("The layer of the terrain that will be used when setting the bottom of square water")]
	[SerializeField]
	private LayerMask terrainLayer;

	[UnityEngine.Tooltip("Whether the bottom of the box water should change to the curvature of the terrain or always remain a box")]
	[SerializeField]
	private bool MorphWaterBottomToTerrain;

	[UnityEngine.Tooltip("Whether to always render the mesh even when offscreen")]
	[SerializeField]
	private bool RenderWhenOffscreen;

	[UnityEngine.Tooltip("Whether this water should have back water")]
	[SerializeField]
	private bool AddBackWater;

	[UnityEngine.Tooltip("Whether the back water is animated or static")]
	[SerializeField]
	private bool backWaterAnimated = true;

	[UnityEngine.Tooltip("The material used for the back water")]
	[SerializeField]
	private Material backWaterMaterial;

	[UnityEngine.Tooltip("The colour of the back water")]
	[SerializeField]
	private Color backWaterColour = Color.blue;

	private Zone zone;

	private WaterZone waterZone;

	private MeshFilter meshFilter;

	private MeshRenderer renderer;

	private float ripplePeriod;

	/// <summary>
	/// Number of surface columns; column i owns mesh vertices 2i (top) and 2i+1 (bottom).
	/// </summary>
	private int waveVertexCount;

	private Mesh mesh;

	private float[] waveVelocities;

	private float[] wavePositions;

	private float[] leftWaveDelta;

	private float[] rightWaveDelta;

	private float[] baseTurbulancePositions;

	/// <summary>
	/// World y of each bottom vertex, recorded before vertices are made local.
	/// </summary>
	private float[] bottomVertexOffset;

	/// <summary>
	/// The same array handed to the mesh, rewritten in place every fixed step.
	/// </summary>
	private Vector3[] meshVerticies;

	private float leftXPosition;

	private float rightXPosition;

	/// <summary>
	/// Set only on the clone made by CreateBackWater; it stops the clone cloning itself and from
	/// subscribing to splash events.
	/// </summary>
	private bool isBackWater;

	private bool waterAnimated = true;

	private Transform Transform;

	/// <summary>
	/// Maps the world x to a column by its fraction of the zone width, then sets a triangular
	/// velocity profile. Example: zone 0 to 10, 500 columns, x 2.5 gives column 125; range 5 covers
	/// 123 to 127 with weights 0.2, 0.6, 1, 0.6, 0.2. Velocities are overwritten, not added, and
	/// column 0 is never touched.
	/// </summary>
	public void CreateSplash(float xPosition, int range, float speed)
	{
		int val = (int)Mathf.Lerp(0f, waveVertexCount, Mathf.InverseLerp(zone.LeftX, zone.RightX, xPosition));
		if (val > 0 && val < waveVertexCount)
		{
			for (int i = val - range / 2; i <= val + range / 2; i++)
			{
				float num = 1f - Mathf.Abs(i - val) / ((float)range / 2f);
				if (i > 0 && i < waveVertexCount)
				{
					waveVelocities[i] = speed * num;
				}
			}
		}
	}

	/// <summary>
	/// Adds a random force to one random column near the mapped one; the integer Random.Range
	/// excludes its upper bound.
	/// </summary>
	public void CreateSplashArea(float xPosition, int range, float minForce, float maxForce)
	{
		int val = (int)Mathf.Lerp(0f, waveVertexCount, Mathf.InverseLerp(zone.LeftX, zone.RightX, xPosition));
		int num = UnityEngine.Random.Range(val - range / 2, val + range / 2);
		if (num > 0 && num < waveVertexCount)
		{
			waveVelocities[num] += UnityEngine.Random.Range(minForce, maxForce);
		}
	}

	private void Start()
	{
		if (Application.platform == RuntimePlatform.Switch && waterResolution > 1f)
		{
			waterResolution = 1f;
		}
		Transform = base.transform;
		// The clone arrives with isBackWater already true, so it skips this and the zone lookups
		// below.
		if (!isBackWater && AddBackWater)
		{
			CreateBackWater();
		}
		if (!isBackWater)
		{
			zone = GetComponent<Zone>();
			waterZone = GetComponent<WaterZone>();
		}
		this.meshFilter = GetComponent<MeshFilter>();
		renderer = GetComponent<MeshRenderer>();
		MeshFilter meshFilter = this.meshFilter;
		Mesh mesh;
		// The back water always takes the wave mesh, even for a polygon zone.
		if (!isBackWater && zone.IsPolygonZone)
		{
			mesh = CreateWaterPolygonMesh();
		}
		else
		{
			mesh = CreateWaterWaveMesh();
		}
		meshFilter.mesh = mesh;
		if (!isBackWater)
		{
			waterZone.PlayerEnteredWater += WaterSplashCallback;
			waterZone.PlayerLeftWater += WaterSplashCallback;
		}
		foreach (WaveTurbulance baseTurbulanceWave in baseTurbulanceWaves)
		{
			baseTurbulanceWave.InitilisePeriod();
		}
		// Read after the mesh is assigned so the renderer bounds match it.
		leftXPosition = Transform.position.x - renderer.bounds.extents.x;
		rightXPosition = Transform.position.x + renderer.bounds.extents.x;
	}

	/// <summary>
	/// Clones this object as a child and strips it down to a rendering copy. Instantiate gives the
	/// clone its own serialized turbulence list, so negating speeds there reverses its waves
	/// without touching the original. The zone references are passed in because the clone's own
	/// Zone and WaterZone are destroyed below.
	/// </summary>
	private void CreateBackWater()
	{
		GameObject gameObject = UnityEngine.Object.Instantiate(base.gameObject);
		gameObject.transform.parent = base.transform;
		foreach (Transform item in gameObject.transform)
		{
			UnityEngine.Object.Destroy(item.gameObject);
		}
		WaterEffects component = gameObject.GetComponent<WaterEffects>();
		component.isBackWater = true;
		component.zone = GetComponent<Zone>();
		component.waterZone = GetComponent<WaterZone>();
		component.waterAnimated = backWaterAnimated;
		foreach (WaveTurbulance baseTurbulanceWave in component.baseTurbulanceWaves)
		{
			baseTurbulanceWave.WaveSpeed *= -1f;
		}
		// Water that applies forces puts its copy on the Background2 layer with the shared back
		// material; other water gets a tinted Sprites/Default material drawn on the Character
		// layer.
		gameObject.GetComponent<MeshSortingLayer>().SortingLayerName = (component.waterZone.ApplyWaterForces ? "Background2" : "Character");
		MeshRenderer component2 = gameObject.GetComponent<MeshRenderer>();
		if (component.waterZone.ApplyWaterForces)
		{
			component2.sharedMaterial = backWaterMaterial;
		}
		else
		{
			component2.material = new Material(Shader.Find("Sprites/Default"));
			component2.material.color = backWaterColour;
		}
		// Object.Destroy takes effect at the end of the frame, so these components still exist
		// while this method runs.
		DestroyComponentIfExists<ReverbTrigger>(gameObject);
		DestroyComponentIfExists<MusicZone>(gameObject);
		DestroyComponentIfExists<EmotionZone>(gameObject);
		DestroyComponentIfExists<WaterZone>(gameObject);
		DestroyComponentIfExists<Zone>(gameObject);
		DestroyComponentIfExists<Collider2D>(gameObject);
		DestroyComponentIfExists<AmbientAudioSource>(gameObject);
		DestroyComponentIfExists<AudioSource>(gameObject);
		DestroyComponentIfExists<SpawnParticlePoint>(gameObject);
		DestroyComponentIfExists<SpawnParticlePoint>(gameObject);
	}

	/// <summary>
	/// Destroys every component of type T on the object; does nothing when there are none.
	/// </summary>
	private void DestroyComponentIfExists<T>(GameObject gameobject) where T : Behaviour
	{
		T[] components = gameobject.GetComponents<T>();
		foreach (T val in components)
		{
			UnityEngine.Object.Destroy(val);
		}
	}

	/// <summary>
	/// Dead players make no splash. Speed is vertical velocity times splashStrength, so falling at
	/// -10 with strength 0.5 sets the nearby columns to at most -5.
	/// </summary>
	private void WaterSplashCallback(object sender, ZoneEventArguments e)
	{
		if (!e.Player.State.Dead)
		{
			CreateSplash(e.Player.Transform.position.x, splashWidth, e.Player.PhysicsData.Velocity.y * splashStrength);
		}
	}

	/// <summary>
	/// Ripple period and rising splashes advance only while the renderer is visible and this water
	/// is animated.
	/// </summary>
	private void Update()
	{
		if (renderer.isVisible && waterAnimated)
		{
			ripplePeriod += Time.deltaTime * rippleSpeed;
			renderer.material.SetFloat("_RipplePeriod", ripplePeriod);
			if (!isBackWater && waterZone.WaterRising && UnityEngine.Random.Range(0f, 1f) < risingSplashesAmount)
			{
				CreateSplash(UnityEngine.Random.Range(zone.LeftX, zone.RightX), risingSplashWidth, risingSplashStrength);
			}
		}
	}

	/// <summary>
	/// Polygon zones have no columns, so they skip the simulation.
	/// </summary>
	private void FixedUpdate()
	{
		if (renderer.isVisible && waterAnimated && !zone.IsPolygonZone)
		{
			UpdateWaterMesh();
			if (updateTextureTilling)
			{
				UpdateTextureTilling();
			}
		}
	}

	private void UpdateWaterMesh()
	{
		for (int i = 0; i < waveVertexCount; i++)
		{
			float num = wavePositions[i];
			// Spring toward rest with damping: with stiffness 0.5, height 1, velocity 0 and
			// damping 0.025, velocity becomes -0.5 and height 0.5.
			float num2 = (0f - waveStiffness) * num - waveVelocities[i] * waveDampening;
			waveVelocities[i] += num2;
			num += waveVelocities[i];
			wavePositions[i] = num;
		}
		// Every delta in a pass is taken from the heights before any are applied, because heights
		// change only in the second inner loop.
		for (int j = 0; j < wavePropogationIterations; j++)
		{
			for (int k = 0; k < waveVertexCount; k++)
			{
				if (k > 0)
				{
					leftWaveDelta[k] = waveSpread * (wavePositions[k] - wavePositions[k - 1]);
					waveVelocities[k - 1] += leftWaveDelta[k];
				}
				if (k < waveVertexCount - 1)
				{
					rightWaveDelta[k] = waveSpread * (wavePositions[k] - wavePositions[k + 1]);
					waveVelocities[k + 1] += rightWaveDelta[k];
				}
			}
			for (int l = 0; l < waveVertexCount; l++)
			{
				if (l > 0)
				{
					wavePositions[l - 1] += leftWaveDelta[l];
				}
				if (l < waveVertexCount - 1)
				{
					wavePositions[l + 1] += rightWaveDelta[l];
				}
			}
		}
		// Turbulence is summed fresh each step; each wave's phase moves after its values are
		// taken.
		for (int m = 0; m < waveVertexCount; m++)
		{
			baseTurbulancePositions[m] = 0f;
		}
		for (int n = 0; n < baseTurbulanceWaves.Count; n++)
		{
			WaveTurbulance waveTurbulance = baseTurbulanceWaves[n];
			for (int num3 = 0; num3 < waveVertexCount; num3++)
			{
				baseTurbulancePositions[num3] += waveTurbulance.GetValue(num3);
			}
			waveTurbulance.UpdatePeriod(Time.fixedDeltaTime);
		}
		float num4 = zone.TopY - zone.BottomY;
		Vector3 position = Transform.position;
		float bottomY = zone.BottomY;
		for (int num5 = 0; num5 < waveVertexCount; num5++)
		{
			Vector3 val = meshVerticies[num5 * 2];
			// TopY minus the object's y makes the rest height local; the spring and turbulence
			// offsets add to it.
			val.y = num4 + bottomY - position.y + wavePositions[num5] + baseTurbulancePositions[num5];
			meshVerticies[num5 * 2] = val;
			val = meshVerticies[num5 * 2 + 1];
			// The bottom stays fixed at its recorded world height, made local.
			val.y = bottomVertexOffset[num5] - position.y;
			meshVerticies[num5 * 2 + 1] = val;
		}
		mesh.vertices = meshVerticies;
		if (RenderWhenOffscreen)
		{
			// With huge bounds the mesh is never frustum culled.
			mesh.bounds = new Bounds(Vector3.zero, new Vector3(float.MaxValue, float.MaxValue, float.MaxValue));
		}
		else
		{
			mesh.RecalculateBounds();
		}
	}

	/// <summary>
	/// Shows the water volume in the editor: the box collider's bounds when one exists, else the
	/// polygon mesh moved to world space.
	/// </summary>
	private void OnDrawGizmos()
	{
		if (isBackWater)
		{
			return;
		}
		BoxCollider2D component = GetComponent<BoxCollider2D>();
		Gizmos.color = new Color(0.4f, 0.4f, 1f, 0.5f);
		if (component != null)
		{
			Gizmos.DrawCube(component.bounds.center, component.bounds.extents * 2f);
		}
		else
		{
			Gizmos.DrawMesh(CreateWaterPolygonMesh(base.transform.position));
		}
	}

	/// <summary>
	/// Example: resolution 50 over a width of 10 gives 500 columns, 1000 vertices, 499 quads and
	/// 2994 triangle indices.
	/// </summary>
	private Mesh CreateWaterWaveMesh()
	{
		mesh = new Mesh();
		waveVertexCount = (int)(waterResolution * (zone.RightX - zone.LeftX));
		waveVelocities = new float[waveVertexCount];
		wavePositions = new float[waveVertexCount];
		leftWaveDelta = new float[waveVertexCount];
		rightWaveDelta = new float[waveVertexCount];
		bottomVertexOffset = new float[waveVertexCount];
		baseTurbulancePositions = new float[waveVertexCount];
		int num = waveVertexCount * 2;
		int num2 = num - 2;
		int num3 = num2 * 3;
		Vector3[] vertices = new Vector3[num];
		Vector2[] uv = new Vector2[num];
		int[] indices = new int[num3];
		int num5 = 0;
		for (int i = 0; i < waveVertexCount; i++)
		{
			// u runs 0 to 1 across the width; v is 1 on top and 0 at the bottom.
			float num6 = Mathf.InverseLerp(0f, waveVertexCount - 1, i);
			float num7 = Mathf.Lerp(zone.LeftX, zone.RightX, num6);
			vertices[num5] = new Vector3(num7, zone.TopY);
			vertices[num5 + 1] = new Vector3(num7, zone.BottomY);
			uv[num5] = new Vector2(num6, 1f);
			uv[num5 + 1] = new Vector2(num6, 0f);
			num5 += 2;
		}
		if (MorphWaterBottomToTerrain)
		{
			for (int j = 0; j < waveVertexCount; j++)
			{
				// Casts down from each top vertex for the full zone height; on a terrain hit the
				// bottom moves to the hit point and v is rescaled. Example: top 10, bottom 0, hit
				// at 4 gives v 0.4.
				RaycastHit2D raycastHit2D = Physics2D.Raycast(vertices[j * 2], Vector2.down, zone.TopY - zone.BottomY, terrainLayer.value);
				if (raycastHit2D.collider != null)
				{
					Vector2 vector = vertices[j * 2 + 1];
					vertices[j * 2 + 1] = raycastHit2D.point;
					uv[j * 2 + 1].y = 1f - Mathf.InverseLerp(vertices[j * 2].y, vector.y, raycastHit2D.point.y);
				}
			}
		}
		for (int k = 0; k < waveVertexCount; k++)
		{
			bottomVertexOffset[k] = vertices[k * 2 + 1].y;
		}
		// Vertices become local to the transform, at z -1.
		for (int l = 0; l < num; l++)
		{
			vertices[l] -= base.transform.position;
			vertices[l].z = -1f;
		}
		int num8 = 0;
		// Each pair of columns forms a quad of two triangles over vertices m, m+1, m+2, m+3.
		for (int m = 0; m < num2; m += 2)
		{
			indices[num8] = m;
			indices[num8 + 1] = m + 2;
			indices[num8 + 2] = m + 1;
			indices[num8 + 3] = m + 1;
			indices[num8 + 4] = m + 2;
			indices[num8 + 5] = m + 3;
			num8 += 6;
		}
		mesh.vertices = vertices;
		mesh.uv = uv;
		mesh.SetIndices(indices, MeshTopology.Triangles, 0);
		mesh.RecalculateNormals();
		mesh.RecalculateBounds();
		meshVerticies = vertices;
		return mesh;
	}

	/// <summary>
	/// Uses the polygon collider's points with offset added and maps each point's place within the
	/// mesh bounds to UV. Example: bounds 4 wide, a point 1 right of the minimum x gets u 0.25.
	/// </summary>
	private Mesh CreateWaterPolygonMesh(Vector3 offset = default(Vector3))
	{
		PolygonCollider2D polycoll = GetComponent<PolygonCollider2D>();
		Triangulator triangulator = new Triangulator(polycoll.points);
		int[] array = triangulator.Triangulate();
		Mesh obj = new Mesh
		{
			vertices = polycoll.points.Select((Func<Vector2, Vector3>)((Vector2 v) => new Vector3(v.x, v.y) + offset)).ToArray()
		};
		obj.SetIndices(array, MeshTopology.Triangles, 0);
		obj.RecalculateNormals();
		obj.RecalculateBounds();
		Vector2[] array2 = new Vector2[obj.vertices.Length];
		Vector2[] array3 = obj.vertices.Select((Func<Vector3, Vector2>)((Vector3 v) => v - obj.bounds.center)).ToArray();
		Vector2 vector = new Vector2(array3.Min((Func<Vector2, float>)((Vector2 v) => v.x)), array3.Min((Func<Vector2, float>)((Vector2 v) => v.y)));
		for (int i = 0; i < array2.Length; i++)
		{
			Vector2 vector2 = array3[i] - vector;
			vector2.x /= obj.bounds.extents.x * 2f;
			vector2.y /= obj.bounds.extents.y * 2f;
			array2[i] = vector2;
		}
		obj.uv = array2;
		return obj;
	}

	/// <summary>
	/// Scales tiling by zone size, so (1, 1) over a 10 by 4 zone gives (10, 4). The x offset
	/// scrolls by textureXOffsetAnim per second, and the y offset is the negative y scale.
	/// </summary>
	private void UpdateTextureTilling()
	{
		Vector2 vector = textureTilling;
		vector.x *= zone.Bounds.extents.x * 2f;
		vector.y *= zone.Bounds.extents.y * 2f;
		renderer.material.mainTextureScale = vector;
		Vector2 mainTextureOffset = renderer.material.mainTextureOffset;
		mainTextureOffset.x += textureXOffsetAnim * Time.deltaTime;
		mainTextureOffset.y = (0f - vector.y);
		renderer.material.mainTextureOffset = mainTextureOffset;
	}
}
