/*
 * Three level tests drive players through simulated Switch pads. Npad.SetInput holds a button
 * mask, and optionally a stick state, on a pad until it is set again. SwitchPads.Press sends one
 * press, and EngineLoop.Step advances frames so the game reads the input. Each test resets the
 * world and opens a SwitchPads scope, which the using declaration disposes when the test ends. It
 * then loads the level and checks movement, jumping, pausing, merging, the controller selector
 * popup and the Switch control art.
 */
using System;
using System.Collections;
using System.Reflection;
using Host;
using nn.hid;
using UnityEngine;
using Xunit;

namespace Game.Tests.Level
{
    // Switch controllers and remap
    public class SwitchPadTests : LevelWorld
    {
        [Fact]
        public void TwoProControllersDriveTheLevelAndALostPadAsksForPadsAgain()
        {
            TestWorld.Fresh();
            using SwitchPads pads = new SwitchPads();
            // The pads are set up before Load, so the level starts with both simulated controllers
            // present.
            Load();
            // Vector3 is a struct, so these are copies of the start positions, and later movement
            // does not change them.
            Vector3 one = One.Transform.position;
            Vector3 two = Two.Transform.position;
            // The 0 is an empty button mask. Player one's stick is pushed to +32767 on x and
            // player two's to -32767, so after 30 frames each must be more than 1 unit from its
            // start in its own direction.
            Npad.SetInput(NpadId.No1, 0, new AnalogStickState(32767, 0));
            Npad.SetInput(NpadId.No2, 0, new AnalogStickState(-32767, 0));
            EngineLoop.Step(30);
            Assert.True(One.Transform.position.x > one.x + 1f);
            Assert.True(Two.Transform.position.x < two.x - 1f);

            // With a full controller each, the Switch scheme's jump (the game's X input) reads R.
            Npad.SetInput(NpadId.No1, NpadButton.R);
            // Clears player two's stick, which has been held since the movement step, so only
            // player one's R takes effect.
            Npad.SetInput(NpadId.No2, 0);
            EngineLoop.Step(10);
            // This is an absolute height check (y above 1), not one relative to the start position
            // as the later Alt-layout jump is.
            Assert.True(One.Transform.position.y > 1f);
            // R is released and 60 frames pass before the pause checks begin.
            Npad.SetInput(NpadId.No1, 0);
            EngineLoop.Step(60);
            // Plus toggles pause. The state is asserted straight after each press, without a step,
            // and the second press 10 frames later must undo the first.
            SwitchPads.Press(NpadId.No1, NpadButton.Plus);
            Assert.True(PauseControl.Instance.IsPaused);
            EngineLoop.Step(10);
            SwitchPads.Press(NpadId.No1, NpadButton.Plus);
            Assert.False(PauseControl.Instance.IsPaused);
            EngineLoop.Step(20);

            // Player two's pad is lost: the selector asks for pads until each pad holds L and R
            // and confirms with A, then it closes and play goes on.
            Npad.Connect(NpadId.No2, NpadStyle.None);
            // Two frames pass after the disconnect before the popup is looked up by name. The
            // "(Clone)" suffix is the name Unity gives an instantiated prefab.
            EngineLoop.Step(2);
            GameObject popup = GameObject.Find("Switch Disconnected Controller Canvas(Clone)");
            Assert.True(popup.GetComponentInChildren<SwitchControllerSelector>().ControllerListenerActive);
            // The pad is reconnected as a full controller before any presses, so the selector sees
            // a pad in slot two when the presses arrive.
            Npad.Connect(NpadId.No2, NpadStyle.FullKey);
            foreach (NpadId pad in new[] { NpadId.No1, NpadId.No2 })
            {
                // Per pad, L and R are held together first and A confirms after them, in that
                // order.
                SwitchPads.Press(pad, NpadButton.L | NpadButton.R);
                SwitchPads.Press(pad, NpadButton.A);
            }
            EngineLoop.Step();
            // Unity destroys objects at the end of the frame, and its overloaded == reports a
            // destroyed object as null, so this passes only after the step above.
            Assert.True(popup == null);
            // The position is taken again after the popup has closed, so the check shows player
            // two's stick drives it once more.
            two = Two.Transform.position;
            Npad.SetInput(NpadId.No2, 0, new AnalogStickState(32767, 0));
            EngineLoop.Step(30);
            Assert.True(Two.Transform.position.x > two.x + 1f);
            AssertNoExceptions();
        }

        [Fact]
        public void OnTheSwitchTheLeftStickButtonMergesAndPlayerOnesSavedAltLayoutMergesOnRAndJumpsOnA()
        {
            TestWorld.Fresh();
            using SwitchPads pads = new SwitchPads();
            Load();
            EngineLoop.Step(30);
            // On the default layout, the left stick button of player one's pad merges the players.
            // StepUntil allows up to 30 frames for this.
            SwitchPads.Press(NpadId.No1, NpadButton.StickL);
            Assert.True(StepUntil(() => PlayerInfo.Instance.PlayersMerged, 30));
            EngineLoop.Step(30);

            // Player one's saved Alt layout: R splits (and merges), A jumps; player two keeps the stick button.
            SaveSystem.Instance.SwitchRemap.SwitchRemapTwoPlayerFullPlayerOne = SwitchRemappingTwoPlayerFull.Alt;
            // Rebuilds the Switch schemes from the save, so the R press below is read with player
            // one's Alt layout.
            InputHandler.UpdateSwitchControllerSchemes();
            SwitchPads.Press(NpadId.No1, NpadButton.R);
            // While the players are merged, R on the Alt layout splits them.
            Assert.True(StepUntil(() => !PlayerInfo.Instance.PlayersMerged, 10));
            EngineLoop.Step(60);
            // The height is measured here, after 60 settling frames, so the A jump is checked
            // against this ground level with a 0.5 margin.
            float ground = One.Transform.position.y;
            Npad.SetInput(NpadId.No1, NpadButton.A);
            EngineLoop.Step(10);
            Assert.True(One.Transform.position.y > ground + 0.5f);
            Npad.SetInput(NpadId.No1, 0);
            EngineLoop.Step(60);
            // Player two's saved layout was never changed, so its stick button still merges.
            SwitchPads.Press(NpadId.No2, NpadButton.StickL);
            Assert.True(StepUntil(() => PlayerInfo.Instance.PlayersMerged, 30));
            AssertNoExceptions();
        }

        /// <summary>A child holding a sprite renderer with a blank sprite, as the scene's art.</summary>
        private static SpriteRenderer Art(GameObject parent, string name)
        {
            // The sprite is loaded from a Resources path built from the child's name, so a child
            // named "Controller" reads "Art/Controller".
            SpriteRenderer art = Place(name, 0f, 4f, parent).AddComponent<SpriteRenderer>();
            art.sprite = Resources.Load<Sprite>("Art/" + name);
            return art;
        }

        /// <summary>
        /// The controls display ("Single Player Mode" with its "Controller", "Two Player Mode" with
        /// "P1" and "P2", each a "Controller" and its controls) and Switch prompts for Jump (its
        /// "Text", "Single" over a sprite, "Double" with "Sprite1" and "Sprite2").
        /// </summary>
        private static void SwitchPrompts()
        {
            // The whole child tree is built before any component is added.
            GameObject display = Place("Controls", 0f, 4f);
            Art(Place("Single Player Mode", 0f, 4f, display), "Controller");
            GameObject two = Place("Two Player Mode", 0f, 4f, display);
            foreach (string player in new[] { "P1", "P2" })
            {
                GameObject controls = Place(player, 0f, 4f, two);
                foreach (string child in new[] { "Controller", "Move", "Jump", "Trampoline", "Merge" })
                {
                    Art(controls, child);
                }
            }
            // Added only once its children exist. AddComponent on an active object runs Awake at
            // once, so any child lookup in that method finds the tree.
            display.AddComponent<SwitchControlDisplay>();

            GameObject prompts = Place("Switch Prompts", 0f, 6f);
            GameObject jump = Place("Jump", 0f, 6f, prompts);
            Place("Text", 0f, 6f, jump).AddComponent<TextMesh>();
            Art(Place("Single", 0f, 6f, jump), "Button");
            GameObject both = Place("Double", 0f, 6f, jump);
            Art(both, "Sprite1");
            Art(both, "Sprite2");
            // Action is a private nested type, so it is fetched by reflection. The list is built
            // as List<Action> through MakeGenericType so that it matches the field's element type.
            Type actionType = typeof(SwitchButtonPrompts).GetNestedType("Action", BindingFlags.NonPublic);
            IList actions = (IList)Activator.CreateInstance(typeof(System.Collections.Generic.List<>).MakeGenericType(actionType));
            object action = Activator.CreateInstance(actionType);
            // The name "Jump" matches the "Jump" child under "Switch Prompts".
            actionType.GetField("Name").SetValue(action, "Jump");
            actions.Add(action);
            Serialized.Set(prompts.AddComponent<SwitchButtonPrompts>(), "actions", actions);
            new GameObject("Button Prompts").AddComponent<ButtonPromptsManager>();
        }

        [Fact]
        public void OnTheSwitchTheControlsAndPromptsShowPlayerTwosJoyConOnceTheSelectorGivesItThem()
        {
            TestWorld.Fresh();
            using SwitchPads pads = new SwitchPads();
            // SwitchPrompts runs inside the level build, so the display and prompts are part of
            // the loaded scene.
            Load(extras: SwitchPrompts);
            SwitchControlPrompts art = SwitchControlPrompts.Instance;
            Transform display = GameObject.Find("Controls").transform;
            Transform p2 = display.Find("Two Player Mode/P2");
            Transform jump = GameObject.Find("Switch Prompts/Jump").transform;
            // With two full controllers, the single-player art is hidden, player two shows the pro
            // controller sprite and the jump prompt uses its single-sprite form.
            Assert.False(display.Find("Single Player Mode").gameObject.activeSelf);
            Assert.Equal(art.ProController, p2.Find("Controller").GetComponent<SpriteRenderer>().sprite);
            Assert.True(jump.Find("Single").gameObject.activeSelf);

            // Player two's pad is lost and a single left Joy-Con (SL and SR, then its Down) takes its place.
            Npad.Connect(NpadId.No2, NpadStyle.None);
            EngineLoop.Step(2);
            Npad.Connect(NpadId.No2, NpadStyle.JoyLeft);
            // Pad one confirms with L and R, then A. Pad two, a left-only controller, uses SL and
            // SR, then Down.
            SwitchPads.Press(NpadId.No1, NpadButton.L | NpadButton.R);
            SwitchPads.Press(NpadId.No1, NpadButton.A);
            SwitchPads.Press(NpadId.No2, NpadButton.LeftSL | NpadButton.LeftSR);
            SwitchPads.Press(NpadId.No2, NpadButton.Down);
            // No frame is stepped after the presses, yet player two's art has already switched to
            // the left-controller sprites.
            Assert.Equal(art.LeftJoycon, p2.Find("Controller").GetComponent<SpriteRenderer>().sprite);
            Assert.Equal(art.JoyConControls.Jump, p2.Find("Jump").GetComponent<SpriteRenderer>().sprite);
            Assert.True(jump.Find("Double").gameObject.activeSelf);
            // The double prompt shows a second sprite for player two's jump.
            Assert.Equal(art.JoyConControls.Jump, jump.Find("Double/Sprite2").GetComponent<SpriteRenderer>().sprite);
            AssertNoExceptions();
        }
    }
}
