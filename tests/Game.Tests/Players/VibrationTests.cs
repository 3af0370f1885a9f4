using System.Collections.Generic;
using Host;
using InControl;
using UnityEngine;
using Xunit;

namespace Game.Tests.Players
{
    // G47 Vibration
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
                Serialized.Set(preferences.AddComponent<GlobalPreferencesComponent>(), "vibrationActive", vibrationOn);

                GameObject player = GameObject.Find(PlayerInfo.PLAYER_ONE_NAME);
                VibrationControllerEventResponder rumble = ScriptableObject.CreateInstance<VibrationControllerEventResponder>();
                Serialized.Set(rumble, "PlayerGameobjectIsParent", true);
                Serialized.Set(rumble, "LeftMotorStrength", 0.8f);
                Serialized.Set(rumble, "RightMotorStrength", 0.4f);
                Serialized.Set(rumble, "Time", 0.5f);
                Serialized.Set(rumble, "Dropoff", VibrationController.VibrationEvent.DropoffType.Linear);
                EventResponseManager responses = player.AddComponent<EventResponseManager>();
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
            XInputDevice pad = new XInputDevice(0);
            XInputDevice otherPad = new XInputDevice(1);
            Assert.Equal(0f, pad.LeftMotorSpeed);

            EngineLoop.Press(KeyCode.UpArrow);
            EngineLoop.Step(2);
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
        public void WithVibrationOffThePlayerHasNoRumbleAndTheResponderSkipsThem()
        {
            TestWorld.Fresh();
            using PlayerLevel level = LoadWithJumpRumble(false);
            Assert.Null(One.GraphicsData.VibrationController);
            XInputDevice pad = new XInputDevice(0);

            EngineLoop.Press(KeyCode.UpArrow);
            EngineLoop.Step(5);
            Assert.True(One.Transform.position.y > 1f);
            Assert.Equal(0f, pad.LeftMotorSpeed);
            level.AssertNoExceptions();
        }
    }
}
