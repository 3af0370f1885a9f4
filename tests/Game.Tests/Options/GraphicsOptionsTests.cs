using System.IO;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests.Options
{
    // G35 Graphics options
    public class GraphicsOptionsTests : OptionsWorld
    {
        [Fact]
        public void ChosenResolutionAndParticleQualityAreAppliedAndTheQualitySaved()
        {
            TestWorld.Fresh();
            OptionSelector resolution = Selector("Resolution");
            resolution.gameObject.AddComponent<ResolutionOptionSelector>();
            OptionSelector particles = Selector("Particles");
            particles.gameObject.AddComponent<ParticlesOptionSelector>();
            EngineLoop.Step();
            Assert.Equal("1920 x 1080", Label(resolution.gameObject).text);
            Assert.Equal("High", Label(particles.gameObject).text);

            // Largest first: 1920 x 1080, 1600 x 900, 1366 x 768, 1280 x 720.
            resolution.Click();
            resolution.SelectBack();
            resolution.SelectBack();
            resolution.Back();
            particles.Click();
            particles.SelectBack();
            particles.SelectBack();
            particles.Back();

            Assert.Equal(new Vector2(1366, 768), new Vector2(Screen.width, Screen.height));
            Assert.Equal("Low", Label(particles.gameObject).text);
            Assert.Equal(4, QualitySettings.particleRaycastBudget);
            JObject saved = JObject.Parse(File.ReadAllText(DataFile("quality.json")));
            Assert.Equal((int)CustomQuality.QualityLevel.Low, (int)saved["particlesQuality"]);
        }
    }
}
