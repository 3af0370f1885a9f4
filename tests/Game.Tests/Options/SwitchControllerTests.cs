/*
 * Covers Switch controllers: joining by holding L and R, and the per-player remap selector. The
 * first test has two pads hold L and R in the same frame and expects only No1 to join. The second
 * test remaps a right Joy-Con player one from Normal to Alt, so that SR reads as Y, and checks the
 * value saved in save.sav. It then checks that player two's label follows the language, and that
 * after a restart the mapping returns once the save is loaded. The finally block restores the
 * language, pad, platform and input.
 */
using System.Collections.Generic;
using Host;
using Newtonsoft.Json.Linq;
using nn.hid;
using UnityEngine;
using Xunit;

namespace Game.Tests.Options
{
    // Switch controllers and remap
    public class SwitchControllerTests : OptionsWorld
    {
        [Fact]
        public void WhenTwoPadsHoldLAndRInTheSameFrameOnlyTheFirstJoinsAndListeningStops()
        {
            TestWorld.Fresh();
            using SwitchPads pads = new SwitchPads();
            List<NpadId> joined = new List<NpadId>();
            // The callback records each joining pad id and returns true to accept it.
            SwitchControllerManager.ActivateBumperListeningMode((id, id2, style) => { joined.Add(id); return true; });
            Npad.SetInput(NpadId.No1, NpadButton.L | NpadButton.R);
            Npad.SetInput(NpadId.No2, NpadButton.L | NpadButton.R);
            SwitchControllerManager.HandleControllerInput();
            // A second call would let a manager that is still listening add No2, whose buttons are
            // still held.
            SwitchControllerManager.HandleControllerInput();
            Assert.Equal(new[] { NpadId.No1 }, joined);
        }

        [Fact]
        public void AJoyConPlayerRemappedToAltReadsItsButtonFromTheNewPlaceAlsoAfterTheNextStart()
        {
            TestWorld.Fresh();
            EngineLoop.Platform = RuntimePlatform.Switch;
            try
            {
                // Mend 14: on the Switch, InputHandler adds both players' Switch sources.
                InputHandler.ResetInput();
                SwitchControllerInputSource one = InputHandler.PlayerOneSwitchInputSource;
                Assert.Contains(one, InputHandler.GetInputSources());
                Assert.Contains(InputHandler.PlayerTwoSwitchInputSource, InputHandler.GetInputSources());

                // A lone right Joy-Con on No1, two-player mode, and player one's source bound to
                // No1: the case that the Joy-Con remap applies to.
                Npad.Connect(NpadId.No1, NpadStyle.JoyRight);
                SwitchControllerManager.SetSinglePlayerMode(false);
                one.SetNPadId(NpadId.No1);
                SaveSystem.Instance.Load();
                CustomQuality.Instance.UpdateLanguage(Language.English);
                OptionSelector selector = Selector("Player One Remap");
                // Inactive while playerOne is set, so the selector starts up already serving
                // player one.
                selector.gameObject.SetActive(false);
                Serialized.Set(selector.gameObject.AddComponent<SwitchRemapOptionSelector>(), "playerOne", true);
                selector.gameObject.SetActive(true);
                EngineLoop.Step();
                Assert.Equal("Normal", Label(selector.gameObject).text);
                InputMethod y = one.GetInputMethods().Find(m => m.InputName == "Y");
                Npad.SetInput(NpadId.No1, NpadButton.RightSR);
                SwitchControllerManager.HandleControllerInput();
                // Under Normal, SR does not drive Y.
                Assert.Equal(0f, one.GetInputValue(y));

                // Normal, Alt, Alt2: Alt puts Y on the Joy-Con's SR button.
                selector.Click();
                selector.SelectBack();
                // The new mapping takes effect as soon as Alt is selected, before Back confirms
                // it. Back then saves.
                Assert.Equal(1f, one.GetInputValue(y));
                selector.Back();
                JObject saved = JObject.Parse(ReadWhenWritten(DataFile("save.sav")));
                Assert.Equal((int)SwitchRemappingTwoPlayerJoycon.Alt, (int)saved["SwitchRemapping"]["SwitchRemapTwoPlayerJoyConPlayerOne"]);

                // Player two, on no Joy-Con, gets the full-controller scheme; its labels follow the language.
                OptionSelector two = Selector("Player Two Remap");
                two.gameObject.SetActive(false);
                // playerOne is left unset here, so this selector serves player two.
                two.gameObject.AddComponent<SwitchRemapOptionSelector>();
                two.gameObject.SetActive(true);
                EngineLoop.Step();
                Assert.Equal("Right Stick Jump", Label(two.gameObject).text);
                CustomQuality.Instance.UpdateLanguage(Language.Italian);
                two.gameObject.SetActive(false);
                // Deactivating and reactivating makes the selector rebuild its label in the new
                // language.
                two.gameObject.SetActive(true);
                Assert.Equal("Salto con levetta destra", Label(two.gameObject).text);

                // The next start: once the save is loaded, SR already reads as Y.
                EngineLoop.Reset();
                // After the reset, prefabs are registered again and the platform is set again
                // before input is rebuilt.
                Prefabs.RegisterAll();
                EngineLoop.Platform = RuntimePlatform.Switch;
                InputHandler.ResetInput();
                one = InputHandler.PlayerOneSwitchInputSource;
                y = one.GetInputMethods().Find(m => m.InputName == "Y");
                Npad.Connect(NpadId.No1, NpadStyle.JoyRight);
                one.SetNPadId(NpadId.No1);
                Npad.SetInput(NpadId.No1, NpadButton.RightSR);
                SwitchControllerManager.HandleControllerInput();
                // Before Load, the fresh source still uses the default scheme, so SR gives 0.
                // After Load it gives 1.
                Assert.Equal(0f, one.GetInputValue(y));
                SaveSystem.Instance.Load();
                Assert.Equal(1f, one.GetInputValue(y));
            }
            finally
            {
                // Puts the language back, disconnects No1 and refreshes styles, then returns to
                // the Windows platform so other tests get the usual input sources.
                CustomQuality.Instance.UpdateLanguage(Language.English);
                Npad.Connect(NpadId.No1, NpadStyle.None);
                SwitchControllerManager.UpdateStyles();
                EngineLoop.Platform = RuntimePlatform.WindowsPlayer;
                InputHandler.ResetInput();
            }
        }
    }
}
