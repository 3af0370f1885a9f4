/*
 * Binds a slider to the saved music volume, saving each change and applying it to the music
 * manager if one exists.
 */
using UnityEngine;
using UnityEngine.UI;

public class MusicVolumeSlider : MonoBehaviour {

  private Slider slider;

  private void Start() {
    slider = GetComponent<Slider>();
    // The value is set before the listener is added, so loading the saved volume does not save it
    // again.
    slider.value = CustomQuality.Instance.MusicVolume;

    slider.onValueChanged.AddListener(v => {
      CustomQuality.Instance.MusicVolume = v;
      CustomQuality.Instance.Save();

      MusicManagerComponent music = FindObjectOfType<MusicManagerComponent>();
      if(music != null) {
        music.UpdateVolume(false);
      }
    });
  }
}
