using Host;
using nn.hid;
using UnityEngine;
using Xunit;

namespace Game.Tests.Level
{
    // G41 Switch controllers and remap
    public class SwitchPadTests : LevelWorld
    {
        private static void Press(NpadId pad, NpadButton buttons)
        {
            Npad.SetInput(pad, buttons);
            EngineLoop.Step();
            Npad.SetInput(pad, 0);
            EngineLoop.Step();
        }

        [Fact]
        public void TwoProControllersDriveTheLevelAndALostPadAsksForPadsAgain()
        {
            TestWorld.Fresh();
            using SwitchPads pads = new SwitchPads();
            Prefabs.RegisterAll();
            Load();
            Vector3 one = One.Transform.position;
            Vector3 two = Two.Transform.position;
            Npad.SetInput(NpadId.No1, 0, new AnalogStickState(32767, 0));
            Npad.SetInput(NpadId.No2, 0, new AnalogStickState(-32767, 0));
            EngineLoop.Step(30);
            Assert.True(One.Transform.position.x > one.x + 1f);
            Assert.True(Two.Transform.position.x < two.x - 1f);

            // With a full controller each, the game's A input (its jump) reads the left stick's button.
            Npad.SetInput(NpadId.No1, NpadButton.StickL);
            Npad.SetInput(NpadId.No2, 0);
            EngineLoop.Step(10);
            Assert.True(One.Transform.position.y > 1f);
            Npad.SetInput(NpadId.No1, 0);
            EngineLoop.Step(60);
            Press(NpadId.No1, NpadButton.Plus);
            Assert.True(PauseControl.Instance.IsPaused);
            EngineLoop.Step(10);
            Press(NpadId.No1, NpadButton.Plus);
            Assert.False(PauseControl.Instance.IsPaused);
            EngineLoop.Step(20);

            // Player two's pad is lost: the selector asks for pads until each pad holds L and R
            // and confirms with A, then it closes and play goes on.
            Npad.Connect(NpadId.No2, NpadStyle.None);
            EngineLoop.Step(2);
            GameObject popup = GameObject.Find("Switch Disconnected Controller Canvas(Clone)");
            Assert.True(popup.GetComponentInChildren<SwitchControllerSelector>().ControllerListenerActive);
            Npad.Connect(NpadId.No2, NpadStyle.FullKey);
            foreach (NpadId pad in new[] { NpadId.No1, NpadId.No2 })
            {
                Press(pad, NpadButton.L | NpadButton.R);
                Press(pad, NpadButton.A);
            }
            EngineLoop.Step();
            Assert.True(popup == null);
            two = Two.Transform.position;
            Npad.SetInput(NpadId.No2, 0, new AnalogStickState(32767, 0));
            EngineLoop.Step(30);
            Assert.True(Two.Transform.position.x > two.x + 1f);
            AssertNoExceptions();
        }
    }
}
