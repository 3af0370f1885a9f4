/*
 * Checks three things. The music slider should start at the saved volume, moving it should change
 * the volume of the music that is playing, and both slider values should be written to
 * quality.json.
 */
using System.IO;
using Host;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests.Options
{
    // Volumes
    public class VolumeTests : OptionsWorld
    {
        [Fact]
        public void MovingTheSlidersSetsThePlayingMusicAndSavesBothVolumes()
        {
            TestWorld.Fresh();
            MusicManagerComponent music = new GameObject("Music").AddComponent<MusicManagerComponent>();
            Serialized.Set(music, "levelCompleteMusic", Resources.Load<AudioClip>("Music/Level Complete"));
            // A zero fade time, so the playing source's volume can be compared directly with the
            // slider value.
            Serialized.Set(music, "levelCompleteFadeTime", 0f);
            Slider musicSlider = new GameObject("Music Volume").AddComponent<Slider>();
            musicSlider.gameObject.AddComponent<MusicVolumeSlider>();
            Slider effectsSlider = new GameObject("Effects Volume").AddComponent<Slider>();
            effectsSlider.gameObject.AddComponent<SoundEffectsVolumeSlider>();
            EngineLoop.Step();
            music.PlayLevelCompleteMusic();
            Assert.Equal(CustomQuality.Instance.MusicVolume, musicSlider.value);

            musicSlider.value = 0.25f;
            effectsSlider.value = 0.5f;

            // Of the manager's AudioSources, the first one that is playing is the one checked.
            AudioSource playing = System.Array.Find(music.GetComponents<AudioSource>(), s => s.isPlaying);
            Assert.Equal(0.25f, playing.volume);
            JObject saved = JObject.Parse(File.ReadAllText(DataFile("quality.json")));
            Assert.Equal(0.25f, (float)saved["musicVolume"]);
            Assert.Equal(0.5f, (float)saved["effectsVolume"]);
        }
    }
}
