/*
 * Fades the main menu buttons in from fully transparent. Start gathers every Image, Text and
 * Animator under buttonParent and sets their alpha to 0. FadeInButtons passes each value from a
 * timed transition to SetOpacity. When the transition ends, it selects and highlights the play
 * button, forces full opacity, disables this object's Animator and enables the button Animators.
 */
using DaltaFen.Helper;
using UnityEngine;
using UnityEngine.UI;

public class MainMenuButtonsFadeIn : MonoBehaviour {
  [SerializeField]
  private GameObject buttonParent;
  [SerializeField]
  private Button playButton;
  private Image[] images;
  private Text[] text;
  private Animator[] animators;

  [SerializeField]
  private float fadeInTime = 0.3f;

  public void FadeInButtons() {
    CoroutineUtilities.TransitionCallback(fadeInTime, (float a) => {
      SetOpacity(a);
    }, () => {
      playButton.Select();
      playButton.GetComponent<Animator>().SetTrigger("Highlighted");

      // Forces alpha to exactly 1 in case the transition's last value fell short.
      SetOpacity(1);

      GetComponent<Animator>().enabled = false;

      foreach (var animator in animators)
        animator.enabled = true;
    });
  }

  private void Start() {
    images = buttonParent.GetComponentsInChildren<Image>();
    text = buttonParent.GetComponentsInChildren<Text>();
    animators = buttonParent.GetComponentsInChildren<Animator>();

    SetOpacity(0f);
  }

  /// <summary>
  /// Only the alpha channel changes, so each element keeps its own colour.
  /// </summary>
  private void SetOpacity(float a) {
    foreach (var img in images) {
      Color c = img.color;
      c.a = a;

      img.color = c;
    }

    foreach (var t in text) {
      Color c = t.color;
      c.a = a;

      t.color = c;
    }
  }
}
