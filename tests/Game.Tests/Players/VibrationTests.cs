/*
 * Checks controller rumble in two ways. One is an XInput pad, driven by an EventResponseManager
 * that responds to player one's jump. The other is the Switch pads, read through SwitchPads.
 * LoadWithJumpRumble adds the global preferences with vibration on or off and wires player one's
 * PlayerJumped event to a VibrationControllerEventResponder. XInputDevice then reads the motor
 * speeds the game set. The Switch test adds no objects and reads each pad's rumble amplitudes
 * instead.
 */
using System.Collections.Generic;
using Host;
using InControl;
using nn.hid;
using UnityEngine;
using Xunit;

namespace Game.Tests.Players
{
    // Vibration
    public class VibrationTests
    {
        private static PlayerData One
        {
            get { return PlayerLevel.One; }
        }

        /// <summary>
        /// The level with the scene's GlobalPreferencesComponent and, on player one, an
        /// EventResponseManager that rumbles the player's pad (0.8 left, 0.4 right, fading over
        /// 0.5 s) each time they jump.
        /// </summary>
        private static PlayerLevel LoadWithJumpRumble(bool vibrationOn)
        {
            return PlayerLevel.Load(() =>
            {
                GameObject preferences = new GameObject("Global Preferences");
                // This flag decides whether player one gets a VibrationController; the
                // vibration-off test below finds none.
                Serialized.Set(preferences.AddComponent<GlobalPreferencesComponent>(), "vibrationActive", vibrationOn);

                GameObject player = GameObject.Find(PlayerInfo.PLAYER_ONE_NAME);
                VibrationControllerEventResponder rumble = ScriptableObject.CreateInstance<VibrationControllerEventResponder>();
                Serialized.Set(rumble, "PlayerGameobjectIsParent", true);
                Serialized.Set(rumble, "LeftMotorStrength", 0.8f);
                Serialized.Set(rumble, "RightMotorStrength", 0.4f);
                Serialized.Set(rumble, "Time", 0.5f);
                Serialized.Set(rumble, "Dropoff", VibrationController.VibrationEvent.DropoffType.Linear);
                EventResponseManager responses = player.AddComponent<EventResponseManager>();
                // One wrapper links player one's MovementEvents PlayerJumped event to the rumble
                // responder.
                Serialized.Set(responses, "responses", new List<EventResponseWrapper>
                {
                    new EventResponseWrapper(player.GetComponent<MovementEvents>(), "PlayerJumped", rumble),
                });
            });
        }

        [Fact]
        public void AJumpRumblesThePlayersPadAndTheRumbleFadesOut()
        {
            TestWorld.Fresh();
            using PlayerLevel level = LoadWithJumpRumble(true);
            // Pad 0 is checked for the rumble, and pad 1 checks that no rumble reaches another
            // pad.
            XInputDevice pad = new XInputDevice(0);
            XInputDevice otherPad = new XInputDevice(1);
            Assert.Equal(0f, pad.LeftMotorSpeed);

            EngineLoop.Press(KeyCode.UpArrow);
            EngineLoop.Step(2);
            // Worked at 60 frames a second with a linear fade over 0.5 s (30 frames): after 2
            // frames the left motor is near 0.8 × (1 − 2/30), about 0.75. After 16 frames it is
            // near 0.8 × (1 − 16/30), about 0.37. By frame 46 both motors are off.
            Assert.InRange(pad.LeftMotorSpeed, 0.7f, 0.8f);
            Assert.InRange(pad.RightMotorSpeed, 0.35f, 0.4f);
            EngineLoop.Step(14);
            Assert.InRange(pad.LeftMotorSpeed, 0.3f, 0.5f);
            EngineLoop.Step(30);
            Assert.Equal(0f, pad.LeftMotorSpeed);
            Assert.Equal(0f, pad.RightMotorSpeed);
            Assert.Equal(0f, otherPad.LeftMotorSpeed);
            level.AssertNoExceptions();
        }

        [Fact]
        public void OnTheSwitchAJumpRumblesThePlayersPadOnlyAndAMergeBothPadsForTheSameTime()
        {
            TestWorld.Fresh();
            using SwitchPads pads = new SwitchPads();
            using PlayerLevel level = PlayerLevel.Load();

            // R on pad No1 makes player one jump, which rumbles pad No1 only, while pad No2 stays
            // at zero.
            SwitchPads.Press(NpadId.No1, NpadButton.R);
            Assert.Equal(0.3f, SwitchPads.Rumble(NpadId.No1).amplitudeHigh);
            Assert.Equal(0.3f, SwitchPads.Rumble(NpadId.No1, 1).amplitudeHigh);
            Assert.Equal(0.3f, SwitchVibrationController.Instance.PlayerOneHighAmpVibration);
            Assert.Equal(0f, SwitchPads.Rumble(NpadId.No2).amplitudeHigh);
            // The jump rumble must end within 30 frames, and 60 more pass before the merge so it
            // cannot overlap.
            Assert.True(PlayerLevel.StepUntil(() => SwitchPads.Rumble(NpadId.No1).amplitudeHigh == 0f, 30));
            EngineLoop.Step(60);

            // The merge rumbles both pads, each for the event's whole 0.2 s (12 frames).
            SwitchPads.Press(NpadId.No1, NpadButton.StickL);
            // StickL on pad No1 merges the players.
            Assert.True(PlayerLevel.StepUntil(() => PlayerInfo.Instance.PlayersMerged, 30));
            int oneFrames = 0;
            int twoFrames = 0;
            // Counting the frames in which each pad's low amplitude is above zero measures how
            // long each rumbles; the test accepts 11 or 12 and needs both pads equal.
            for (int i = 0; i < 30; i++)
            {
                oneFrames += SwitchPads.Rumble(NpadId.No1).amplitudeLow > 0f ? 1 : 0;
                twoFrames += SwitchPads.Rumble(NpadId.No2).amplitudeLow > 0f ? 1 : 0;
                EngineLoop.Step();
            }
            Assert.InRange(oneFrames, 11, 12);
            Assert.Equal(oneFrames, twoFrames);
            level.AssertNoExceptions();
        }

        [Fact]
        public void WithVibrationOffThePlayerHasNoRumbleAndTheResponderSkipsThem()
        {
            TestWorld.Fresh();
            using PlayerLevel level = LoadWithJumpRumble(false);
            // With vibration off, player one has no VibrationController, so the responder has
            // nothing to rumble.
            Assert.Null(One.GraphicsData.VibrationController);
            XInputDevice pad = new XInputDevice(0);

            EngineLoop.Press(KeyCode.UpArrow);
            EngineLoop.Step(5);
            // The jump itself still happens; only the rumble is skipped.
            Assert.True(One.Transform.position.y > 1f);
            Assert.Equal(0f, pad.LeftMotorSpeed);
            level.AssertNoExceptions();
        }
    }
}
