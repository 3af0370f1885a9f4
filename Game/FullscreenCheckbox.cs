/*
 * Flips fullscreen from a toggle and, two frames later, syncs the checkbox to Screen.fullScreen
 * and rebuilds the resolution list.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Toggle))]
public class FullscreenCheckbox : MonoBehaviour {
  [SerializeField]
  private GameObject displayOptionSelector;
  [SerializeField]
  private ResolutionOptionSelector resolutionSelector;

  private bool lockToggle;

  public void ToggleFullscreen() {
    if (lockToggle) return;

    Screen.fullScreen = !Screen.fullScreen;
    StartCoroutine(UpdateCheckbox());
  }

  private void Start() {
    // lockToggle makes any ToggleFullscreen call raised by setting isOn return early, so syncing
    // the checkbox does not flip fullscreen again.
    lockToggle = true;
    GetComponent<Toggle>().isOn = Screen.fullScreen;
    lockToggle = false;

    displayOptionSelector.SetActive(false);
  }

  private IEnumerator UpdateCheckbox() {
    yield return null;
    yield return null;
    // Start is reused to resync the checkbox; it also hides displayOptionSelector again.
    Start();

    resolutionSelector.RebuildDropdown();
  }
}
