/*
 * Drives the graphics options as the panel wires them: a resolution selector with its fullscreen
 * checkbox, plus a particle-quality selector. Each choice is expected to apply at once, changing
 * the screen size or the particle raycast budget, and the quality to be written to quality.json.
 * After EngineLoop.Reset, a freshly built resolution selector and checkbox are expected to show
 * the resolution and windowed state that were left.
 */
using System.IO;
using Host;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests.Options
{
    // Graphics options
    public class GraphicsOptionsTests : OptionsWorld
    {
        /// <summary>The options panel's resolution selector and, beside it, its fullscreen checkbox.</summary>
        private static OptionSelector ResolutionAndFullscreen(out Toggle fullscreen)
        {
            OptionSelector resolution = Selector("Resolution");
            ResolutionOptionSelector resolutionSelector = resolution.gameObject.AddComponent<ResolutionOptionSelector>();
            fullscreen = new GameObject("Fullscreen").AddComponent<Toggle>();
            FullscreenCheckbox checkbox = fullscreen.gameObject.AddComponent<FullscreenCheckbox>();
            // The checkbox needs both serialized references. The Display reference is an empty
            // GameObject here.
            Serialized.Set(checkbox, "displayOptionSelector", new GameObject("Display"));
            Serialized.Set(checkbox, "resolutionSelector", resolutionSelector);
            // The listener connects the toggle to the checkbox, so setting isOn later runs
            // ToggleFullscreen.
            fullscreen.onValueChanged.AddListener(on => checkbox.ToggleFullscreen());
            return resolution;
        }

        [Fact]
        public void ChosenResolutionAndParticleQualityAreAppliedAndTheQualitySaved()
        {
            TestWorld.Fresh();
            Toggle fullscreen;
            OptionSelector resolution = ResolutionAndFullscreen(out fullscreen);
            OptionSelector particles = Selector("Particles");
            particles.gameObject.AddComponent<ParticlesOptionSelector>();
            EngineLoop.Step();
            Assert.Equal("1920 x 1080", Label(resolution.gameObject).text);
            Assert.Equal("High", Label(particles.gameObject).text);

            // Largest first: 1920 x 1080, 1600 x 900, 1366 x 768, 1280 x 720.
            resolution.Click();
            // From 1920 x 1080, two SelectBack steps reach 1366 x 768 and Back confirms it. The
            // particles selector does the same, going from High to Low.
            resolution.SelectBack();
            resolution.SelectBack();
            resolution.Back();
            particles.Click();
            particles.SelectBack();
            particles.SelectBack();
            particles.Back();

            Assert.Equal(new Vector2(1366, 768), new Vector2(Screen.width, Screen.height));
            Assert.Equal("Low", Label(particles.gameObject).text);
            // A raycast budget of 4 is the value expected once Low particle quality is applied.
            Assert.Equal(4, QualitySettings.particleRaycastBudget);
            JObject saved = JObject.Parse(File.ReadAllText(DataFile("quality.json")));
            Assert.Equal((int)CustomQuality.QualityLevel.Low, (int)saved["particlesQuality"]);

            // Windowed, then the next start on the same data folder shows both as they were left.
            fullscreen.isOn = false;
            EngineLoop.Step(3);
            // After the reset only the resolution selector and checkbox are rebuilt, so only their
            // label and toggle state are checked against the saved data.
            EngineLoop.Reset();
            resolution = ResolutionAndFullscreen(out fullscreen);
            EngineLoop.Step();
            Assert.Equal("1366 x 768", Label(resolution.gameObject).text);
            Assert.False(fullscreen.isOn);
        }
    }
}
