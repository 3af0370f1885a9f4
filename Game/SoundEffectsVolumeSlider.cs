/*
 * Binds a slider to the stored effects volume, saving each change and telling every foliage group
 * and ambient audio source in the scene to refresh its volume.
 */
using UnityEngine;
using UnityEngine.UI;

public class SoundEffectsVolumeSlider : MonoBehaviour
{
	private Slider slider;

	// Use this for initialization
	private void Start()
	{
		slider = GetComponent<Slider>();
		slider.value = CustomQuality.Instance.EffectsVolume;
		slider.onValueChanged.AddListener(delegate(float v) { 
			CustomQuality.Instance.EffectsVolume = v;
			// Saved on every change, including each step of a drag.
			CustomQuality.Instance.Save();

			// Refresh the foliage volume
			foreach (ReactiveFoliageGroup folliadeGroup in FindObjectsOfType(typeof(ReactiveFoliageGroup)))
			{
				folliadeGroup.UpdateVolume();
			}
			// Refresh the ambience volume
			foreach (AmbientAudioSource ambienceAudioSource in FindObjectsOfType(typeof(AmbientAudioSource)))
			{
				ambienceAudioSource.UpdateVolume();
			}
		});
	}
}
