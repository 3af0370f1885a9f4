/*
 * Pressing 5 sets a flag. The next OnRenderImage copies that frame's image into screenshotTexture
 * and clears the flag, so each press captures one frame.
 */
using UnityEngine;

public class ScreenshotCamera : MonoBehaviour {

	private RenderTexture screenshotTexture;

	private bool captureNext;
	
	void Start () {
		screenshotTexture = new RenderTexture(Screen.width, Screen.height, 16);
	}

	void Update() {
		if (Input.GetKeyDown(KeyCode.Alpha5)) {
			captureNext = true;
		}
	}

	void OnRenderImage(RenderTexture source, RenderTexture destination) {
		if (captureNext) {
			Graphics.Blit(source, screenshotTexture);
			captureNext = false;
		}
	}
}
