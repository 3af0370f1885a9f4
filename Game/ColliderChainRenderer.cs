/*
 * Draws a ColliderChain as a smooth textured Vectrosity line and can place a set of particle
 * systems along it. Start picks the settings, preferring the owning player's merge-chain
 * parameters over the inspector values, then builds the line and spawns the particle systems. Each
 * Update reads the chain's points, fits a spline through them, redraws it and moves the particles,
 * or hides the line while the chain is inactive. Line widths narrow toward the middle and are
 * divided by the main camera's orthographic size.
 */
using UnityEngine;
using System.Collections.Generic;
using Vectrosity;
using DaltaFen.Helper;

[LinkedDocumentation("https://docs.example/document/collider-chain-renderer")]
public class ColliderChainRenderer : MonoBehaviour {
	[Tooltip("The resolution of the collider chain line")]
	[SerializeField]private int lineResolution = 10;

	[Tooltip("The width of the outer points of the collider chain")]
	[SerializeField]private float outerWidth = 1;

	[Tooltip("The width of the inner points of the collider chain")]
	[SerializeField]private float innerWidth = 0.5f;

	[Tooltip("The material to use for the collider chain")]
	[SerializeField]private Material material;

	[Tooltip("The texture to use for the collider chain")]
	[SerializeField]private Texture texture;

	[Tooltip("The start colour of the collider chain")]
	[SerializeField]private Color startColour = Color.white;

	[Tooltip("The end colour of the collider chain")]
	[SerializeField]private Color endColour = Color.white;

	public Color StartColour {
		get {
			return startColour;
		}
		set {
			startColour = value;
		}
	}

	public Color EndColour {
		get {
			return endColour;
		}
		set {
			endColour = value;
		}
	}

	public ColliderChain ColliderChain {
		get {
			return colliderChain;
		}
		set {
			colliderChain = value;
		}
	}
	public GameObject ChainParticleSystem { get; set; }

	private ColliderChain colliderChain;
	private Camera camera;
	private PlayerData player;

	private VectorLine line;
	private Vector3[] linePoints;
	private string lineObjectName;
	private bool initialised;

	private List<float> lineWidths;
	private Material mergeMaterial;

	private ParticleSystem[] particleSystems;
	private float emissionRate;

	/// <summary>
	/// Turns on a share of the systems in order: an amount of 0.5 over 7 systems gives 3.5, so
	/// systems 0 to 2 emit at the full rate, system 3 at half and systems 4 to 6 are off. An amount
	/// of zero disables them all, and the call does nothing before Start has created them.
	/// </summary>
	public void SetParticleSystemCoverage(float amount) {
		if (particleSystems == null) {
			return;
		}

		if (amount == 0) {
			for (int i = 0; i < particleSystems.Length; i++) {
				ParticleSystem.EmissionModule module = particleSystems[i].emission;
				module.enabled = false;
			}

			return;
		}

		float particleSections = particleSystems.Length * amount;
		for (int i = 0; i < particleSystems.Length; i++) {
			float currentParticleSystemAmount = particleSections - i;
			ParticleSystem.EmissionModule module = particleSystems[i].emission;

			ParticleSystem.MinMaxCurve emission = module.rate;
			if (currentParticleSystemAmount >= 1) {
				module.enabled = true;
				emission.constantMax = emissionRate;
			} else if (currentParticleSystemAmount < 0) {
				module.enabled = false;
			} else {
				module.enabled = true;
				emission.constantMax = emissionRate*(currentParticleSystemAmount%1);
			}

			module.rate = emission;
		}
	}

	public void SetParticlesColour(Color colour) {
		for (int i = 0; i < particleSystems.Length; i++) {
			particleSystems[i].startColor = colour;
		}
	}

	private void Start(){
		player = PlayerInfo.Instance.GetPlayerData (this.gameObject);
		camera = Camera.main;

		MergeChainParameters mergeChainParams = player == null ? null : player.MovementData.MovementParameters.merge.MergeChain;

		if(colliderChain == null){
			colliderChain = GetComponent<ColliderChainComponent>().ColliderChain;
		}

		if(colliderChain != null){
			if (mergeChainParams != null) {
				this.lineResolution = mergeChainParams.Resolution;
				this.outerWidth = mergeChainParams.OuterWidth;
				this.innerWidth = mergeChainParams.InnerWidth;
			}

			// Sized to match GetPoints, which requires chainLinkCount + 2 entries.
			linePoints = new Vector3[colliderChain.ChainLinkCount+2];

			line = VectorLine.SetLine3D(Color.white,new Vector3[lineResolution]);

			if (mergeChainParams != null) {
				mergeMaterial = GameObject.Instantiate (mergeChainParams.Material);

				//We already have a texture, so use it
				Texture texture = player.GraphicsData.CharacterData.MergeArmSprite.texture;

				//Merge across a player -> use diamond texture
				if (PlayerInfo.Instance.IsPlayerGameObject(colliderChain.FirstConnectedBody.gameObject) && PlayerInfo.Instance.IsPlayerGameObject (colliderChain.SecondConnectedBody.gameObject)) {
					texture = mergeChainParams.Texture;

					line.material = mergeMaterial;
					line.material.mainTexture = texture;

					line.texture = texture;
				} else {
					Sprite sprite = player.GraphicsData.CharacterData.MergeArmSprite;
					Rect armRect = player.GraphicsData.CharacterData.MergeArmSprite.textureRect;

					line.material = mergeMaterial;
					line.material.mainTexture = texture;
					// Offset and scale are the sprite's rect as fractions of its texture, so only
					// the arm sprite's region is shown: a rect at x 64 in a 256-wide texture gives
					// an x offset of 0.25.
					line.material.mainTextureOffset = new Vector2 (armRect.x / sprite.texture.width, armRect.y / sprite.texture.height);
					line.material.mainTextureScale	= new Vector2 (armRect.width / sprite.texture.width, armRect.height / sprite.texture.height);

					line.texture = texture;
				}
			} else if (material != null) {
                line.material = material;
                line.material.mainTexture = texture;

                line.texture = texture;
            }
            

			// The name is kept so Update can find the line's GameObject with GameObject.Find.
			line.name = lineObjectName = "Collider chain line "+UnityEngine.Random.Range(0f,50);
			line.lineType = LineType.Continuous;
			line.SetWidths (this.GetLineWidths());
			line.smoothWidth = true;
			line.SetColors (this.GetLineColours());
			line.smoothColor = true;
			line.joins = Joins.None;
			line.continuousTexture = true;

			if(ChainParticleSystem != null){
				// Update positions these systems from linePoints[0] to [4]; on a chain of fewer
				// than 3 links the ones past its end sit on its last point.
				int amountOfParticleSystems = 7;

				particleSystems = new ParticleSystem[amountOfParticleSystems];

				//We have to create our own particle systems so we can set their start colour
				for(int i = 0;i < amountOfParticleSystems;i++){
					GameObject pSystem = PrefabHelper.Instantiate (ChainParticleSystem);

					particleSystems[i] = pSystem.GetComponent<ParticleSystem> ();

					ParticleSystem.EmissionModule module = particleSystems[i].emission;
					module.enabled = false;
				}

				// SetParticleSystemCoverage scales its rates from this maximum constant rate of
				// the first system.
				emissionRate = particleSystems[0].emission.rate.constantMax;
			}
		}
	}

	private void Update(){
		if(colliderChain.ChainActive){
			bool lineActiveState = line.active;
			line.active = true;

			colliderChain.GetPoints(linePoints);
			line.MakeSpline (linePoints);
			// Widths are recomputed every frame so they follow changes in the camera's
			// orthographic size.
			line.SetWidths (this.GetLineWidths());

			line.Draw3D();

			// The sorting layer component is added on the first frame and again whenever the line
			// returns after being hidden.
			if(!lineActiveState || !initialised){
				initialised = true;

				GameObject.Find(lineObjectName).AddComponent<MeshSortingLayer>().SortingLayerName = "Character";
			}

			if(particleSystems != null){
				// Systems alternate between span midpoints and chain points along the first four
				// spans, or as many as the chain has.
				int last = linePoints.Length - 1;
				particleSystems[0].transform.position = (linePoints[0] + linePoints[1]) / 2; 
				particleSystems[1].transform.position = linePoints[1];
				particleSystems[2].transform.position = (linePoints[1] + linePoints[2]) / 2;
				particleSystems[3].transform.position = linePoints[2];
				particleSystems[4].transform.position = (linePoints[2] + linePoints[Mathf.Min(3, last)]) / 2;
				particleSystems[5].transform.position = linePoints[Mathf.Min(3, last)];
				particleSystems[6].transform.position = (linePoints[Mathf.Min(3, last)] + linePoints[Mathf.Min(4, last)]) / 2;
			}
		}else{
			line.active = false;
		}
	}

	/// <summary>
	/// Reapplies only when the line exists and has points, so edits made before Start are skipped.
	/// </summary>
	private void OnValidate(){
		if(line != null && line.points3.Count > 0){
			line.SetWidths (this.GetLineWidths());
			line.SetColors (this.GetLineColours());
		}
	}

	/// <summary>
	/// The line, the material copy and the particle objects were all created by this component, so
	/// it destroys them here.
	/// </summary>
	private void OnDestroy() {
		VectorLine.Destroy(ref line);
		UnityEngine.GameObject.Destroy (mergeMaterial);

		if (particleSystems == null) {
			return;
		}

		for(int i = 0;i < particleSystems.Length;i++){
			if (particleSystems [i].gameObject != null) {
				GameObject.Destroy (particleSystems [i].gameObject);
			}
		}
	}

	/// <summary>
	/// Returns lineResolution - 1 widths, one per segment, on a cosine curve that starts at
	/// outerWidth, dips to innerWidth in the middle and rises back. With widths 1 and 0.5 and
	/// resolution 10, i = 0, 4 and 8 give 1, 0.5 and 1, and an orthographic size of 5 turns them
	/// into 0.2, 0.1 and 0.2. When both widths are equal, 2 / 0 is infinity and the cosine term
	/// drops to zero.
	/// </summary>
	private List<float> GetLineWidths(){
		if (lineWidths == null || lineWidths.Count != lineResolution) {
			lineWidths = new List<float> (lineResolution);
		}

		float baseWidth = (innerWidth + outerWidth) / 2;
		float widthDifference = (outerWidth - innerWidth);

		//Need to -1 twice -> taking x segments creates x-1 points, but the start and end points are outside the segments, so need to take another 1
		for (int i = 0; i < lineResolution-1; i++) {
			float lerp = Mathf.InverseLerp(0,lineResolution-2, i);

			float value = (Mathf.Cos(lerp*Mathf.PI*2) / (2f/widthDifference) + baseWidth);

			value /= camera.orthographicSize;

			lineWidths.Add(value);
		}

		return lineWidths;
	}

	/// <summary>
	/// Blends evenly from startColour at the first segment to endColour at the last, giving one
	/// colour per segment as the widths do.
	/// </summary>
	private List<Color32> GetLineColours(){
		List<Color32> colours = new List<Color32>();

		//Need to -1 twice -> taking x segments creates x-1 points, but the start and end points are outside the segments, so need to take another 1
		for(int i = 0;i < lineResolution-1;i++){
			float lerp = Mathf.InverseLerp(0,lineResolution-2,i);

			colours.Add(Color.Lerp(startColour,endColour,lerp));
		}

		return colours;
	}
}
