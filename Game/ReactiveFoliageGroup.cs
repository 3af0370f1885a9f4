/*
 * Manages one patch of grass. Start creates a non-emitting particle system and passes it, with
 * this group, to each child ReactiveFoliage, then adds four audio sources for the two players and
 * applies volume and quality. Update hides the grass child while the patch is outside the camera
 * range. PlayCollisionSound picks a random collision clip per player and overlaps a second source
 * near the end of a clip. Many serialized fields are not read in this class and are exposed only
 * through properties.
 */
using UnityEngine;

public class ReactiveFoliageGroup : MonoBehaviour {
	/// <summary>
	/// Grass stays active this many world units beyond either camera edge, so it is enabled just
	/// before it scrolls into view.
	/// </summary>
	private const float CAMERA_BUFFER_DISTANCE = 2.0f;
	/// <summary>
	/// Used twice: PlayCollisionSound drops about 20% of calls (Random.value above 0.8), and
	/// PlayRandomSound starts the overlapping clip once the playing one is past 80% of its samples.
	/// </summary>
	private const float SOUND_PLAY_CHANCE = 0.8f;

	[SerializeField]
	[Tooltip("The material to use for the grass")]
	private Material grassMaterial;
	public Material GrassMaterial { get { return grassMaterial; } }

	[SerializeField]
	[Tooltip("Whether this grass should be placed upside down on ceiling or standard on ground")]
	private bool ceilingGrass;
	public bool CeilingGrass { get { return ceilingGrass; } set { ceilingGrass = value; } }

	[SerializeField]
	[Tooltip("The sorting layer of the grass")]
	private string sortingLayer;
	public string SortingLayer { get { return sortingLayer; } }

	[SerializeField]
	[Tooltip("The sorting order of the grass")]
	private int sortingOrder;
	public int SortingOrder { get { return sortingOrder; } }

	[SerializeField]
	[Tooltip("Whether the sorting order should be incremented for each grass piece")]
	private bool incrementSortingOrder;
	public bool IncrementSortingOrder { get { return incrementSortingOrder; } }

	[SerializeField]
	[Tooltip("In front of player sorting layer")]
	private string foregroundSortingLayer;
	public string ForegroundSortingLayer { get { return foregroundSortingLayer; } }

	[SerializeField]
	[Range(0.0f, 1.0f)]
	[Tooltip("Chance the grass will be infront of the player")]
	private float foregroundChance;
	public float ForegroundChance { get { return foregroundChance; } }

	[SerializeField]
	[Tooltip("The relative start x pos the grass should generate between")]
	private float startXPos = -2.0f;
	public float StartXPos { get { return startXPos; } set { startXPos = value; } }

	[SerializeField]
	[Tooltip("The relative end x pos the grass should generate between")]
	private float endXPos = 2.0f;
	public float EndXPos { get { return endXPos; } set { endXPos = value; } }

	[SerializeField]
	[Tooltip("The number of grass strands per unit of x")]
	private float strandsPerUnit = 1.0f;
	public float StrandsPerUnit { get { return strandsPerUnit; } }

	[SerializeField]
	[Tooltip("The random variance in the strands position")]
	private float randomPositionVariance;
	public float RandomPositionVariance { get { return randomPositionVariance; } }

	[SerializeField]
	[Tooltip("The width of a strand")]
	private float strandWidth = 0.1f;
	public float StrandWidth { get { return strandWidth; } }

	[SerializeField]
	[Tooltip("Random variance for width of a strand")]
	private float widthRandomVariance;
	public float WidthRandomVariance { get { return widthRandomVariance; } }

	[SerializeField]
	[Tooltip("The height of the strands")]
	private float strandHeight = 1.0f;
	public float StrandHeight { get { return strandHeight; } }

	[SerializeField]
	[Tooltip("The random variance on the strand heights")]
	private float heightRandomVariance;
	public float HeightRandomVariance { get { return heightRandomVariance; } }

	[SerializeField]
	[Tooltip("The depth the strands move into the ground")]
	private float strandDepth = 0.1f;
	public float StrandDepth { get { return strandDepth; } }

	[SerializeField]
	[Tooltip("The angle of the generated strands (in degrees)")]
	[Range(0.0f, 360.0f)]
	private float strandAngle;
	public float StrandAngle { get { return strandAngle; } }

	[SerializeField]
	[Tooltip("Whether reactive foliage should be enabled, or if to use static grass sprites")]
	private bool enableReactiveFoliage = true;
	public bool EnableReactiveFoliage { get { return enableReactiveFoliage; } }

	[Header("Reactive Foliage Settings")]
	[SerializeField]
	private float bendFactor = 1.0f;
	public float BendFactor { get { return bendFactor; } }

	[SerializeField]
	private float forceOnExit = 1.0f;
	public float ForceOnExit { get { return forceOnExit; } }

	[SerializeField]
	private float jumpForce = 1.0f;
	public float JumpForce { get { return jumpForce; } }

	[SerializeField]
	private float springCoefficient = 1.0f;
	public float SpringCoefficient { get { return springCoefficient; } }

	[SerializeField]
	private float springDampening = 0.1f;
	public float SpringDampening { get { return springDampening; } }

	[SerializeField]
	private bool upsideDown;
	public bool UpsideDown { get { return upsideDown; } }

	[SerializeField]
	[Tooltip("The particle effect to spawn when players collider with grass")]
	private GameObject particleEffectPrefab;
	public GameObject ParticleEffectPrefab { get { return particleEffectPrefab; } }

    [SerializeField]
    [Tooltip("The number of particles to spawn on each collider")]
    private int particleCount = 1;
    public int ParticleCount { get { return particleCount; } }

    /// <summary>
    /// Each player has a main source and a blend source. The matching playerXBlending flag says
    /// which of the pair currently acts as main, and it flips each time the blend source is
    /// started.
    /// </summary>
    private AudioSource playerOneSource;
	private AudioSource playerOneBlendSource;
	private AudioSource playerTwoSource;
	private AudioSource playerTwoBlendSource;
	private DuelPlayerCameraManager camera;
	private GameObject grassParent;
	private bool playerOneBlending;
	private bool playerTwoBlending;
	private GlobalGrassSounds globalSounds;

    public void PlayCollisionSound(PlayerData player) {
		if (Random.value > SOUND_PLAY_CHANCE) {
			return;
		}

		// Any player other than player one is treated as player two. The roles swap while blending
		// is set, so the source started most recently is passed as the main source.
		if (player == PlayerInfo.Instance.PlayerOneData) {
			PlayRandomSound (!playerOneBlending ? playerOneSource : playerOneBlendSource, !playerOneBlending ? playerOneBlendSource : playerOneSource, ref playerOneBlending);
		} else {
			PlayRandomSound (!playerTwoBlending ? playerTwoSource : playerTwoBlendSource, !playerTwoBlending ? playerTwoBlendSource : playerTwoSource, ref playerTwoBlending);
		}
	}

	public void UpdateVolume() {
		if (globalSounds == null) {
			return;
		}
		// globalSounds is set only in Start, so a call before Start returns early instead of
		// touching sources that don't exist yet.
		playerOneBlendSource.volume = playerOneSource.volume = playerTwoSource.volume = playerTwoBlendSource.volume = globalSounds.Volume * CustomQuality.Instance.EffectsVolume;
	}

	/// <summary>
	/// Colliders follow ParticlesQuality. High enables all of them, Medium enables every third by
	/// index (with 7 colliders, indices 0, 3 and 6), and Low disables all. ReactiveFoliage scripts
	/// run at any level except Low. GetComponentsInChildren skips inactive objects, so grass under
	/// an inactive parent is not updated here.
	/// </summary>
	public void UpdateQuality() {
		BoxCollider2D[] boxColliders = GetComponentsInChildren<BoxCollider2D> ();
		int i = 0;
		foreach (var boxCollider in boxColliders) {
			if (CustomQuality.Instance.ParticlesQuality == CustomQuality.QualityLevel.High) {
				boxCollider.enabled = true;
			} else if (CustomQuality.Instance.ParticlesQuality == CustomQuality.QualityLevel.Medium) {
				if (i % 3 == 0) {
					boxCollider.enabled = true;
				} else {
					boxCollider.enabled = false;
				}
			} else {
				boxCollider.enabled = false;
			}
			++i;
		}

		ReactiveFoliage[] reactiveFoliages = base.GetComponentsInChildren<ReactiveFoliage> ();
		foreach (var reactiveFoliage in reactiveFoliages) {
			reactiveFoliage.enabled = CustomQuality.Instance.ParticlesQuality != CustomQuality.QualityLevel.Low;
		}
	}

	private void PlayRandomSound(AudioSource source, AudioSource blend, ref bool blending) {
		if (globalSounds == null) {
			return;
		}

		// An idle main source gets a random clip and plays it; if the collision sound list is
		// empty, nothing starts.
		if (!source.isPlaying && globalSounds.CollisionSounds.Length > 0) {
			source.clip = globalSounds.CollisionSounds[Random.Range(0, globalSounds.CollisionSounds.Length)];
			source.Play ();
		} else if (source.isPlaying) {
			// Progress is the fraction of samples played. For example, 40000 of a 44100-sample
			// clip is about 0.91, which is above 0.8, so the blend source starts if it is idle and
			// blending flips, making it the main source on the next call.
			float timeProgress = (float)source.timeSamples / (float)source.clip.samples;
			if (timeProgress > SOUND_PLAY_CHANCE && !blend.isPlaying) {
				blend.clip = globalSounds.CollisionSounds[Random.Range(0, globalSounds.CollisionSounds.Length)];
				blend.Play ();
				blending = !blending;
			}
		}
	}

	protected void Start() {
		globalSounds = GlobalGrassSounds.Instance;
		camera = Camera.main.GetComponent<DuelPlayerCameraManager>();
		// The first child is taken as the grass container that Update shows and hides.
		grassParent = transform.GetChild (0).gameObject;
		// Without a prefab, or with a particle count of zero, no particle system is made and
		// neither InitParticleSystem nor InitFoliageGroup is called on the children.
		if (particleEffectPrefab != null && particleCount > 0) {
			ParticleSystem psSpawner = Instantiate (particleEffectPrefab).GetComponent<ParticleSystem> ();
            psSpawner.transform.parent = gameObject.transform;

			ParticleSystem.EmissionModule em = psSpawner.emission;
			// Emission is switched off so the system emits nothing on its own.
			em.enabled = false;
			ReactiveFoliage[] reactiveFoliages = base.GetComponentsInChildren<ReactiveFoliage> ();
			foreach (var reactiveFoliage in reactiveFoliages) {
				reactiveFoliage.InitParticleSystem(psSpawner,particleCount);
				reactiveFoliage.InitFoliageGroup(this);
			}
		}

		playerOneSource = gameObject.AddComponent<AudioSource> ();
		playerOneBlendSource = gameObject.AddComponent<AudioSource> ();
		playerTwoSource = gameObject.AddComponent<AudioSource> ();
		playerTwoBlendSource = gameObject.AddComponent<AudioSource> ();

		// The sources don't loop, so isPlaying turns false at the end of a clip and
		// PlayRandomSound can start a new one.
		playerOneSource.loop = playerOneBlendSource.loop = playerTwoSource.loop = playerTwoBlendSource.loop = false;
		playerOneSource.Stop();
		playerTwoSource.Stop();
		playerOneBlendSource.Stop();
		playerTwoBlendSource.Stop();

		UpdateVolume();
		UpdateQuality ();
	}

	protected void Update() {
		// Example: at x 10 with a range of -2 to 2, the patch spans 8 to 12. With the camera's
		// right edge at 7 it is active, since 8 is below 7 + 2.
		float xStartPos = transform.position.x + startXPos;
		float xEndPos = transform.position.x + endXPos;
		bool grassActive = (xStartPos < camera.CameraRightX + CAMERA_BUFFER_DISTANCE) && (xEndPos > camera.CameraLeftX - CAMERA_BUFFER_DISTANCE);
		bool wasActive = grassParent.activeSelf;
		grassParent.SetActive(grassActive);
		// Running UpdateQuality again on reactivation applies the current quality to colliders
		// that were skipped while the parent was inactive.
		if (!wasActive && grassParent.activeSelf)
			UpdateQuality ();
	}

}
