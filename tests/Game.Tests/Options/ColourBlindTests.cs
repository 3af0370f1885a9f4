/*
 * Tests the colour-blind option selector. Choosing a mode with Click, SelectBack and Back applies
 * ColorCorrectionCurves from the world-one profile only when the selector closes, and saves the
 * mode to save.sav. After EngineLoop.Reset the saved mode is restored, and choosing None switches
 * the correction off.
 */
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityStandardAssets.ImageEffects;
using Xunit;

namespace Game.Tests.Options
{
    // Colour-blind modes
    public class ColourBlindTests : OptionsWorld
    {
        [Fact]
        public void ChosenModeIsSavedAndCorrectsTheCameraOfAWorldOneLevel()
        {
            TestWorld.Fresh();
            LoadWorldOneLevel();
            // As from the main menu's options: the selector loads the save itself.
            OptionSelector selector = Selector("Colour Blind Mode");
            selector.gameObject.AddComponent<ColourBlindOptionSelector>();
            // The step lets the new selector wake and load the save.
            EngineLoop.Step();

            // None, Protanopia, Protanomaly, Deuteranopia, ...; the choice applies when the selector closes.
            selector.Click();
            // As this test drives it, each SelectBack moves one place down the list: None, then
            // Protanopia, then Protanomaly, then Deuteranopia.
            selector.SelectBack();
            selector.SelectBack();
            selector.SelectBack();
            Assert.Null(Camera.main.GetComponent<ColorCorrectionCurves>());
            selector.Back();

            Assert.Equal("Deuteranopia", Label(selector.gameObject).text);
            ColorCorrectionCurves curves = Camera.main.GetComponent<ColorCorrectionCurves>();
            ColourBlindProfile profile = Resources.Load<ColourBlindProfileLibrary>("colourBlindProfiles").World1.GetProfile(ColorBlindMode.Deuteranopia);
            Assert.True(curves.enabled);
            Assert.Equal(profile.Saturation, curves.saturation);
            Assert.Equal(profile.KeyColour, curves.selectiveFromColor);
            Assert.Equal(profile.TargetColour, curves.selectiveToColor);
            JObject saved = JObject.Parse(ReadWhenWritten(DataFile("save.sav")));
            // The saved field holds the mode's enum value.
            Assert.Equal((int)ColorBlindMode.Deuteranopia, (int)saved["ColourBlindMode"]);

            // A new start: the first open shows the saved mode, and browsing goes on from it.
            EngineLoop.Reset();
            LoadWorldOneLevel();
            selector = Selector("Colour Blind Mode");
            selector.gameObject.AddComponent<ColourBlindOptionSelector>();
            EngineLoop.Step();
            Assert.Equal("Deuteranopia", Label(selector.gameObject).text);
            selector.Click();
            // SelectNext moves one place back up the list, to Protanomaly.
            selector.SelectNext();
            Assert.Equal("Protanomaly", Label(selector.gameObject).text);
            selector.SelectBack();
            selector.Back();
            // Fetched again, because the reload created a new camera.
            curves = Camera.main.GetComponent<ColorCorrectionCurves>();
            Assert.True(curves.enabled);
            Assert.Equal(profile.KeyColour, curves.selectiveFromColor);

            // Back to None: the correction is switched off, not removed.
            selector.Click();
            // Three steps up the list from Deuteranopia reach None.
            selector.SelectNext();
            selector.SelectNext();
            selector.SelectNext();
            selector.Back();
            Assert.False(curves.enabled);
            Assert.Equal(ColorBlindMode.None, SaveSystem.Instance.ColourBlindMode);
        }

        private static void LoadWorldOneLevel()
        {
            EngineLoop.RegisterScene("1.1", () =>
            {
                GameObject camera = new GameObject("Main Camera");
                camera.tag = "MainCamera";
                camera.AddComponent<Camera>();
            });
            SceneManager.LoadScene("1.1");
            EngineLoop.Step();
        }
    }
}
