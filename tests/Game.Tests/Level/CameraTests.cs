/*
 * Checks the duel camera in a loaded level: following both players, framing a view box, leaving
 * out a player in a no-follow box, playing a cinematic from a camera trigger, and screen shake
 * from a trigger or a direct call. Each test starts with TestWorld.Fresh and loads the level,
 * building any extra objects inside the extras callback. It then drives keys and frame steps
 * through EngineLoop and reads Camera.main and the duel camera controller. Every test here ends
 * with AssertNoExceptions.
 */
using System;
using Host;
using UnityEngine;
using Xunit;

namespace Game.Tests.Level
{
    // Camera, Screen shake
    public class CameraTests : LevelWorld
    {
        /// <summary>
        /// Reads Camera.main on each access instead of caching it, so every assertion sees the
        /// camera of the level that is currently loaded.
        /// </summary>
        private static Camera Main
        {
            get { return Camera.main; }
        }

        private static DuelPlayerCameraController Controller
        {
            get { return DuelPlayerCameraManager.Instance.DuelCameraController; }
        }

        [Fact]
        public void TheCameraFollowsThePlayersAsTheyWalk()
        {
            // The first 30 steps let the controller start tracking before the start position is
            // taken; RightArrow and D are held together so both players walk right.
            TestWorld.Fresh();
            Load();
            EngineLoop.Step(30);
            Assert.True(Controller.CameraTrackingPlayers);
            float start = Main.transform.position.x;
            EngineLoop.SetKey(KeyCode.RightArrow, true);
            EngineLoop.SetKey(KeyCode.D, true);
            EngineLoop.Step(90);
            EngineLoop.SetKey(KeyCode.RightArrow, false);
            EngineLoop.SetKey(KeyCode.D, false);
            // The 60 steps after the keys are released let the camera settle before its x is
            // compared, within 0.5, with the midpoint of the two players; z is expected to stay at
            // -10.
            EngineLoop.Step(60);

            float middle = (One.Transform.position.x + Two.Transform.position.x) / 2f;
            Assert.True(Main.transform.position.x > start + 5f);
            Assert.InRange(Main.transform.position.x - middle, -0.5f, 0.5f);
            Assert.InRange(Main.orthographicSize, 6f, 12f);
            Assert.Equal(-10f, Main.transform.position.z);
            AssertNoExceptions();
        }

        [Fact]
        public void AViewBoxHoldingBothPlayersFramesItselfUntilOneLeaves()
        {
            TestWorld.Fresh();
            Load(extras: () =>
            {
                DuelPlayerViewBox box = Place("View Box", 0f, 3f).AddComponent<DuelPlayerViewBox>();
                box.Bounds = new Vector2(16f, 9f);
            });
            // The box sits at (0, 3) with bounds 16 by 9, so framing it means centring on (0, 3)
            // with an orthographic size near 9 / 2 = 4.5, since Unity's orthographic size is half
            // the visible height.
            EngineLoop.Step(120);
            Assert.True(Controller.ViewBoxActive);
            AssertNear(new Vector2(0f, 3f), Main.transform.position);
            Assert.InRange(Main.orthographicSize, 4.45f, 4.55f);

            // With half-width 8, the box reaches x = 8, so once player one passes 8.5 they have
            // left it, and one more step is given before the controller is expected to drop the
            // box and return to tracking.
            Hold(KeyCode.RightArrow, 120, () => One.Transform.position.x > 8.5f);
            EngineLoop.Step();
            Assert.False(Controller.ViewBoxActive);
            Assert.True(Controller.CameraTrackingPlayers);
            AssertNoExceptions();
        }

        [Fact]
        public void APlayerInANoFollowBoxIsLeftOutOfTheFraming()
        {
            TestWorld.Fresh();
            Load(extras: () =>
            {
                // The box spans x from -3.5 to -1.5 and y from -2 to 2; bounds is private, so it
                // is set by its serialized name.
                CameraNoFollowBox box = Place("No Follow", -2.5f, 0f).AddComponent<CameraNoFollowBox>();
                Serialized.Set(box, "bounds", new Vector2(2f, 4f));
            });
            // Only player one is moved out, so the camera is expected to centre on player one
            // alone, within 0.2 on both axes, and to leave out the player still inside the box.
            Hold(KeyCode.RightArrow, 40);
            EngineLoop.Step(90);
            Assert.InRange(Main.transform.position.x - One.Transform.position.x, -0.2f, 0.2f);
            Assert.InRange(Main.transform.position.y - One.Transform.position.y, -0.2f, 0.2f);
            AssertNoExceptions();
        }

        [Fact]
        public void BothPlayersInACameraTriggerPlayItsCinematicForItsTime()
        {
            TestWorld.Fresh();
            Load(extras: () =>
            {
                CinematicTrigger cinematic = Place("Cinematic", 10f, 5f).AddComponent<CinematicTrigger>();
                cinematic.Bounds = new Vector2(16f, 9f);
                Serialized.Set(cinematic, "disablePlayerControls", true);
                Serialized.Set(cinematic, "activateTime", 1f);

                GameObject trigger = Place("Camera Trigger", 1f, 1f);
                // A 5 by 2 trigger box centred at (1, 1) covers x from -1.5 to 3.5.
                Box(trigger, 5f, 2f, true);
                // CameraTrigger is looked up by name in the game assembly and configured through
                // its serialized field names.
                Type cameraTrigger = typeof(CinematicTrigger).Assembly.GetType("CameraTrigger");
                Component component = trigger.AddComponent(cameraTrigger);
                Serialized.Set(component, "TriggerOnBothPlayersTrigger", true);
                Serialized.Set(component, "FireOnce", true);
                Serialized.Set(component, "cinematic", cinematic);
            });
            EngineLoop.Step(10);
            Assert.Null(Controller.ActiveCameraTrigger);

            // Only the D key is held, which moves player two, until the controller reports an
            // active camera trigger.
            Hold(KeyCode.D, 60, () => Controller.ActiveCameraTrigger != null);
            Assert.NotNull(Controller.ActiveCameraTrigger);
            Assert.True(One.MovementData.PlayerInputDisabled);
            // After 50 steps the camera should be heading for the cinematic at x = 10, with an
            // orthographic size near 9 / 2 = 4.5 for its 16 by 9 bounds.
            EngineLoop.Step(50);
            Assert.True(Main.transform.position.x > 5f);
            Assert.InRange(Main.orthographicSize, 4.5f, 5.5f);

            // 15 more steps pass the one-second activateTime, so the trigger is expected to be
            // cleared and player input given back.
            EngineLoop.Step(15);
            Assert.Null(Controller.ActiveCameraTrigger);
            Assert.False(One.MovementData.PlayerInputDisabled);
            AssertNoExceptions();
        }

        /// <summary>
        /// Steps the given number of frames and returns the largest absolute z rotation of the
        /// camera, or 0 if it never tilts. DeltaAngle maps eulerAngles.z, which runs from 0 to 360,
        /// into -180 to 180, so 359 counts as a 1 degree tilt.
        /// </summary>
        private static float MaxTilt(int frames)
        {
            float tilt = 0f;
            for (int i = 0; i < frames; i++)
            {
                EngineLoop.Step();
                tilt = Mathf.Max(tilt, Mathf.Abs(Mathf.DeltaAngle(0f, Main.transform.eulerAngles.z)));
            }
            return tilt;
        }

        /// <summary>
        /// Builds a 1 by 2 trigger box at height 1 whose ScreenShakeEventTrigger answers the area's
        /// TriggerEnterEvent with a rotation intensity of 5.
        /// </summary>
        private static GameObject ShakeTrigger(string name, float x)
        {
            GameObject go = Place(name, x, 1f);
            Box(go, 1f, 2f, true);
            AreaTriggerComponent area = go.AddComponent<AreaTriggerComponent>();
            ScreenShakeEventTrigger shake = go.AddComponent<ScreenShakeEventTrigger>();
            shake.Behaviour = area;
            shake.EventName = "TriggerEnterEvent";
            Serialized.Set(shake, "RotationIntensity", 5f);
            return go;
        }

        [Fact]
        public void ANearbyShakeTriggerShakesTheCameraForItsTime()
        {
            TestWorld.Fresh();
            Load(extras: () => ShakeTrigger("Rumble", 1.5f));
            Assert.Equal(0f, MaxTilt(10));
            // The trigger centred at x = 1.5 reaches back to x = 1.0, so walking past 1.2 puts
            // player one inside it.
            Hold(KeyCode.RightArrow, 30, () => One.Transform.position.x > 1.2f);
            Assert.True(MaxTilt(15) > 0.5f);
            // The 30 steps after the shake are expected to outlast it, so the camera is level
            // again.
            EngineLoop.Step(30);
            Assert.Equal(0f, MaxTilt(10));
            AssertNoExceptions();
        }

        [Fact]
        public void AShakeBeyondItsDistanceIsNotFeltAndAnOverlongDropoffIsRefused()
        {
            TestWorld.Fresh();
            Load();
            GameObject far = Place("Far Rumble", 40f, 0f);
            // The shake source is at x = 40, far from the players, so no tilt is expected.
            ScreenShake.Instance.AddScreenShakeEvent(0.5f, 0f, 0.5f, 0.5f, 0.5f, 5f, far.transform, 10f);
            Assert.Equal(0f, MaxTilt(20));
            // This call differs in its third argument, 1 rather than 0.5, and passes no transform;
            // the test expects it to be refused with ArgumentException.
            Assert.Throws<ArgumentException>(() => ScreenShake.Instance.AddScreenShakeEvent(0.5f, 0f, 1f, 0.5f, 0.5f, 5f, null, 10f));
            AssertNoExceptions();
        }
    }
}
