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
        public void TwoProControllersDriveTheLevel()
        {
            TestWorld.Fresh();
            using SwitchPads pads = new SwitchPads();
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

            AssertNoExceptions();
        }
    }
}
