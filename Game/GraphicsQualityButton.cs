/*
 * Switches between quality levels 1 and 2 and labels the button to match.
 */
using UnityEngine;
using UnityEngine.UI;

public class GraphicsQualityButton : MonoBehaviour {
  public void ToggleGraphicsSettings() {
    int quality = QualitySettings.GetQualityLevel();

    // Level 1 goes to 2, and every other level goes to 1, so from 0 the first press gives 1.
    int newQuality = quality == 1 ? 2 : 1;
    QualitySettings.SetQualityLevel(newQuality);

    Start();
  }

  private void Start() {
    Text text = GetComponentInChildren<Text>();

    int quality = QualitySettings.GetQualityLevel();

    if (quality == 1) {
      text.text = "Test";
    } else {
      text.text = "High";
    }
  }
}
