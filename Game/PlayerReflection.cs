/*
 * Renders only the JellySpriteReferencePoint layer, from the main camera's view, into a
 * downsampled texture exposed to shaders as PlayerReflection. The hidden camera renders in
 * OnPreRender, so the texture is current before the main camera draws. UpdateQualitySettings
 * resizes the texture when the shader quality level changes.
 */
using UnityEngine;

public class PlayerReflection : MonoBehaviour {

	private int downsampleAmount;

	private Camera mainCamera;

	private Camera reflectionCamera;

	private RenderTexture reflectionTexture;

	private SkinnedMeshRendererManager meshManager;

	/// <summary>
	/// forceNew builds the texture even if the shift is unchanged, which Start relies on. The size
	/// is the screen shifted right: 1920 &gt;&gt; 1 = 960 on High.
	/// </summary>
	public void UpdateQualitySettings(bool forceNew = false) {
		int oldDownsampleAmount = downsampleAmount;
		LoadQualitySettings();

		if (oldDownsampleAmount != downsampleAmount || forceNew) {
			if (reflectionTexture != null) {
				Destroy(reflectionTexture);
			}

			reflectionTexture = new RenderTexture(Screen.width >> downsampleAmount, Screen.height >> downsampleAmount, 16);

			reflectionTexture.SetGlobalShaderProperty("PlayerReflection");
			reflectionCamera.targetTexture = reflectionTexture;
		}

		
	}

	private void LoadQualitySettings() {
		switch (CustomQuality.Instance.ShaderQuality) {
		case CustomQuality.QualityLevel.High:
			downsampleAmount = 1;
			break;
		case CustomQuality.QualityLevel.Medium:
			downsampleAmount = 2;
			break;
		case CustomQuality.QualityLevel.Low:
		// Low and any unrecognised level use the smallest texture, with a shift of 3.
		default:
			downsampleAmount = 3;
			break;
		}
	}
	
	void Start () {
		mainCamera = Camera.main;
		meshManager = SkinnedMeshRendererManager.Instance;

		GameObject newCamera = new GameObject("Reflection Camera");

		reflectionCamera = newCamera.AddComponent<Camera>();
		reflectionCamera.CopyFrom(mainCamera);
		reflectionCamera.cullingMask = 1 << LayerMask.NameToLayer("JellySpriteReferencePoint");
		reflectionCamera.clearFlags = CameraClearFlags.SolidColor;
		reflectionCamera.backgroundColor = Color.clear;

		UpdateQualitySettings(true);

		// Disabled so that it renders only through the manual Render call below.
		reflectionCamera.enabled = false;
	}

	private void OnPreRender() {
		reflectionCamera.transform.position = mainCamera.transform.position;
		reflectionCamera.orthographicSize = mainCamera.orthographicSize;
		reflectionCamera.Render();
	}
}
