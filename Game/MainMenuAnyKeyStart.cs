/*
 * Shows a "press any key" state with UI input switched off. The first key press plays the menu
 * animation and a sound, hides this object so Update stops running, and turns UI input back on.
 */
using UnityEngine;
using UnityEngine.UI;

public class MainMenuAnyKeyStart : MonoBehaviour {
  [SerializeField]
  private Button playButton;
  [SerializeField]
  private Animator menuScreenAnimator;

  [SerializeField]
  private AudioClip selectedClip;

  [SerializeField]
  private SwitchControllerSelector switchControllerSelector;

  private UIInputManager uiInputManager;

  private void Start() {
    uiInputManager = FindObjectOfType<UIInputManager>();

    uiInputManager.DisableInput();
  }

  void Update () {
    if(Input.anyKeyDown) {
      ActivateAnimation();
    }
  }

  private void ActivateAnimation() {
    menuScreenAnimator.Play("MenuScreen");

    AudioUtilities.PlayClipAtPoint(selectedClip, Camera.main.transform.position, 1f, false, false);

    // Once deactivated, Update no longer runs, so later key presses do not restart the animation.
    gameObject.SetActive(false);

    uiInputManager.EnableInput();
  }
}
