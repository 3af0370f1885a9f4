/*
 * Draws the layers in backgroundCullingMask with a separate, hidden camera into a screen-sized
 * texture, and can blur that image. The main camera stops drawing those layers and instead blends
 * the texture into its own image through a composite material. Start builds the second camera, the
 * material and the optional blur, in that order. Each frame, OnRenderImage moves the hidden camera
 * to match the main one, renders it, and then runs the composite pass.
 */
using UnityEngine;
using UnityStandardAssets.ImageEffects;

public class EnvironmentCamera : MonoBehaviour {

	[SerializeField]
	private LayerMask backgroundCullingMask;

	[SerializeField]
	private bool disableSkinnedMeshRenderers = true;

	[SerializeField]
	private bool blurBackground;

	[SerializeField]
	private int blurDownsample;

	[SerializeField]
	private float blurSize;

	[SerializeField]
	private int blurIterations;

	private Camera mainCamera;

	private Camera backgroundCamera;

	private RenderTexture backgroundTexture;

	private Material compositeMaterial;

	private SkinnedMeshRendererManager meshManager;

	/// <summary>
	/// Swaps in a new background texture of the given size. The camera target and the material's
	/// _BackgroundTex both change, so neither keeps pointing at the destroyed texture. This needs
	/// Start to have run first, because it uses backgroundCamera and compositeMaterial.
	/// </summary>
	public void RenewRenderTexture(int width, int height) {
		Destroy(backgroundTexture);
		backgroundTexture = new RenderTexture(width, height, 16);
		backgroundCamera.targetTexture = backgroundTexture;
		compositeMaterial.SetTexture("_BackgroundTex", backgroundTexture);
	}
	
	void Start () {
		mainCamera = GetComponent<Camera>();
		SetupNewCamera(backgroundCullingMask, out backgroundCamera, out backgroundTexture);

		SetupCompositeMaterial();

		// Clears the background bits from the main camera's mask. For example, a main mask of
		// 0b1111 and a background mask of 0b0100 give 0b1011, so those layers appear only through
		// the composite.
		mainCamera.cullingMask &= ~backgroundCullingMask;

		// Add blur if needed
		if (blurBackground) {
			BlurOptimized blurEffect = backgroundCamera.gameObject.AddComponent<BlurOptimized>();
			blurEffect.downsample = blurDownsample;
			blurEffect.blurSize = blurSize;
			blurEffect.blurIterations = blurIterations;
			blurEffect.blurShader = Shader.Find("Hidden/FastBlur");
		}

		meshManager = SkinnedMeshRendererManager.Instance;
	}

	/// <summary>
	/// The camera copies every main-camera setting once. Later frames sync only its position and
	/// orthographicSize. It is left disabled so it renders only when OnRenderImage calls Render.
	/// </summary>
	private void SetupNewCamera(LayerMask cullingMask, out Camera camera, out RenderTexture renderTexture) {
		renderTexture = new RenderTexture(Screen.width, Screen.height, 16);

		GameObject newCamera = new GameObject("Environment Camera");

		camera = newCamera.AddComponent<Camera>();
		camera.CopyFrom(mainCamera);
		camera.cullingMask = cullingMask;
		camera.targetTexture = renderTexture;

		camera.enabled = false;
	}

	private void SetupCompositeMaterial() {
		compositeMaterial = new Material(Shader.Find("Custom/EnvironmentComposite"));
		compositeMaterial.SetTexture("_BackgroundTex", backgroundTexture);
	}

	/// <summary>
	/// Renders the background first so that _BackgroundTex holds this frame's image when the blit
	/// combines it with src.
	/// </summary>
	private void OnRenderImage(RenderTexture src, RenderTexture dst) {
		backgroundCamera.transform.position = mainCamera.transform.position;
		backgroundCamera.orthographicSize = mainCamera.orthographicSize;
		backgroundCamera.Render();
		Graphics.Blit(src, dst, compositeMaterial);
	}

	/// <summary>
	/// During play, pushes inspector changes to the blur settings onto the live blur component.
	/// </summary>
	void OnValidate() {
		if (blurBackground && Application.isPlaying && backgroundCamera != null) {
			BlurOptimized blurEffect = backgroundCamera.GetComponent<BlurOptimized>();
			blurEffect.downsample = blurDownsample;
			blurEffect.blurSize = blurSize;
			blurEffect.blurIterations = blurIterations;
		}
	}

	void OnDestroy() {
		Destroy(backgroundTexture);
	}
}
