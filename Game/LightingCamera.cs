/*
 * Renders the Lighting and Shadow layers with two hidden cameras into downsampled textures,
 * published to shaders as LightPass and ShadowPass. It then post-processes the main image through
 * a shadow filter, a light filter and an optional screen-dust pass. OnPreRender refreshes both
 * textures before the main camera draws. OnRenderImage chains the filters. UpdateQualitySettings
 * rebuilds the textures when the shader quality level changes the downsample shift.
 */
using UnityEngine;

public class LightingCamera : MonoBehaviour {

	[SerializeField]
	private float ShadowSubtractiveLightingAmount;

	[SerializeField]
	private float LightIntensity = 1f;

	[SerializeField]
	private float ShadowIntensity = 1f;

	[SerializeField]
	private float LightClamp = 3f;

	[SerializeField]
	private Texture ScreenDustTexture;

	[SerializeField]
	private float DustIntensity;

	private Camera lightCamera;

	private Camera shadowCamera;

	private Camera mainCamera;

	private Material lightFilterMaterial;

	private Material shadowFilterMaterial;

	private Material dustPassMaterial;

	private RenderTexture lightRenderTexture;

	private RenderTexture shadowRenderTexture;

	private int downsampleAmount;

	private bool screenDustEnabled;

	private SkinnedMeshRendererManager meshManager;

	/// <summary>
	/// Textures are rebuilt only if the shift changed. For a 1920x1080 screen, Medium (shift 2)
	/// gives 480x270 and Low (shift 3) gives 240x135. The dust material is rebound because it
	/// samples the light texture directly.
	/// </summary>
	public void UpdateQualitySettings() {
		int oldDownsampleAmount = downsampleAmount;
		LoadCustomQualitySettings();

		if (downsampleAmount != oldDownsampleAmount) {
			if (lightRenderTexture != null) {
				Destroy(lightRenderTexture);
			}
			if (shadowRenderTexture != null) {
				Destroy(shadowRenderTexture);
			}

			lightRenderTexture = new RenderTexture(Screen.width >> downsampleAmount, Screen.height >> downsampleAmount, 16);

			lightRenderTexture.SetGlobalShaderProperty("LightPass");

			if (lightCamera != null) {
				lightCamera.targetTexture = lightRenderTexture;
			}

			dustPassMaterial.SetTexture("_Light", lightRenderTexture);

			shadowRenderTexture = new RenderTexture(Screen.width >> downsampleAmount, Screen.height >> downsampleAmount, 16);

			shadowRenderTexture.SetGlobalShaderProperty("ShadowPass");

			if (shadowCamera != null) {
				shadowCamera.targetTexture = shadowRenderTexture;
			}
		}
	}

	/// <summary>
	/// A quality level other than these three leaves downsampleAmount unchanged, and its first
	/// value is 0, which means full resolution.
	/// </summary>
	private void LoadCustomQualitySettings() {
		screenDustEnabled = CustomQuality.Instance.ScreenDust;

		switch (CustomQuality.Instance.ShaderQuality) {
		case CustomQuality.QualityLevel.Low:
			downsampleAmount = 3;
			break;
		case CustomQuality.QualityLevel.Medium:
			downsampleAmount = 2;
			break;
		case CustomQuality.QualityLevel.High:
			downsampleAmount = 0;
			break;
		default:
			break;
		}
	}
	
	void Start () {
		// This must run before CreateLightingCamera, which uses downsampleAmount to size the
		// textures.
		LoadCustomQualitySettings();

		mainCamera = Camera.main;
		meshManager = SkinnedMeshRendererManager.Instance;

		lightCamera = CreateLightingCamera("Lighting", "LightPass", out lightRenderTexture);
		shadowCamera = CreateLightingCamera("Shadow", "ShadowPass", out shadowRenderTexture);

		lightFilterMaterial = new Material(Shader.Find("Effects/Lightpass"));
		lightFilterMaterial.SetFloat("_Intensity", LightIntensity);

		shadowFilterMaterial = new Material(Shader.Find("Effects/DarkenLightpass"));
		shadowFilterMaterial.SetFloat("_Intensity", ShadowIntensity);
		shadowFilterMaterial.SetFloat("_LightIntensity", ShadowSubtractiveLightingAmount);


		dustPassMaterial = new Material(Shader.Find("Effects/ScreenDust"));
		dustPassMaterial.SetTexture("_Dust", ScreenDustTexture);
		dustPassMaterial.SetFloat("_DustIntensity", DustIntensity);
		dustPassMaterial.SetTexture("_Light", lightRenderTexture);

		// Applies the clamp and the other inspector values that the lines above do not set.
		OnValidate();
	}

	/// <summary>
	/// The camera renders only the layer with the given name, on a transparent clear, so untouched
	/// pixels stay empty in the texture. It stays disabled and renders only from OnPreRender.
	/// </summary>
	private Camera CreateLightingCamera(string layer, string shaderProperty, out RenderTexture renderTexture) {
		GameObject newCamera = new GameObject(layer + " Camera");

		Camera lightCamera = newCamera.AddComponent<Camera>();
		lightCamera.CopyFrom(mainCamera);
		lightCamera.cullingMask = 1 << LayerMask.NameToLayer(layer);
		lightCamera.clearFlags = CameraClearFlags.SolidColor;
		lightCamera.backgroundColor = Color.clear;
		lightCamera.enabled = false;
		lightCamera.depthTextureMode = DepthTextureMode.None;
		lightCamera.clearStencilAfterLightingPass = false;
		lightCamera.renderingPath = RenderingPath.VertexLit;



		renderTexture = new RenderTexture(Screen.width >> downsampleAmount, Screen.height >> downsampleAmount, 16);

		renderTexture.SetGlobalShaderProperty(shaderProperty);

		lightCamera.targetTexture = renderTexture;

		

		return lightCamera;
	}

	/// <summary>
	/// This runs before the main camera draws, so shaders that sample LightPass and ShadowPass see
	/// this frame's view. Only the size and position follow the main camera.
	/// </summary>
	private void OnPreRender() {
		lightCamera.orthographicSize = mainCamera.orthographicSize;
		lightCamera.transform.position = mainCamera.transform.position;
		lightCamera.Render();

		shadowCamera.orthographicSize = mainCamera.orthographicSize;
		shadowCamera.transform.position = mainCamera.transform.position;
		shadowCamera.Render();
	}

	/// <summary>
	/// The shadow filter always runs first. With dust on, the light filter writes to a second
	/// temporary, and the dust pass produces dest. With dust off, the light filter writes straight
	/// to dest. Both temporaries are returned to the pool after use.
	/// </summary>
	private void OnRenderImage(RenderTexture src, RenderTexture dest) {
		RenderTexture shadowMaterialResult = RenderTexture.GetTemporary(Screen.width, Screen.height);

		Graphics.Blit(src, shadowMaterialResult, shadowFilterMaterial);

		if (screenDustEnabled) {
			RenderTexture lightMaterialResult = RenderTexture.GetTemporary(Screen.width, Screen.height);

			Graphics.Blit(shadowMaterialResult, lightMaterialResult, lightFilterMaterial);

			Graphics.Blit(lightMaterialResult, dest, dustPassMaterial);

			RenderTexture.ReleaseTemporary(lightMaterialResult);
		} else {
			Graphics.Blit(shadowMaterialResult, dest, lightFilterMaterial);
		}

		RenderTexture.ReleaseTemporary(shadowMaterialResult);
	}

	void OnValidate() {
		if (lightFilterMaterial != null) {
			lightFilterMaterial.SetFloat("_Intensity", LightIntensity);
			lightFilterMaterial.SetFloat("_IntensityClamp", LightClamp);
		}

		if (shadowFilterMaterial != null) {
			shadowFilterMaterial.SetFloat("_Intensity", ShadowIntensity);
			shadowFilterMaterial.SetFloat("_LightIntensity", ShadowSubtractiveLightingAmount);
		}

		if (dustPassMaterial != null) {
			dustPassMaterial.SetTexture("_Dust", ScreenDustTexture);
			dustPassMaterial.SetFloat("_DustIntensity", DustIntensity);
		}
	}

	void OnDestroy() {
		Destroy(lightRenderTexture);
		Destroy(shadowRenderTexture);
		Destroy(lightFilterMaterial);
		Destroy(shadowFilterMaterial);
	}
}
