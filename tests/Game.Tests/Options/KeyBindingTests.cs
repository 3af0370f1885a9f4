/*
 * Exercises the key-binding panel reached through the main menu, and the keyboard bindings that
 * gameplay reads. The first test walks the rows with the arrow keys, rebinds player one's Right to
 * L, and checks the label and quality.json. It then reloads settings through the private static
 * Load and expects the saved lists to replace the defaults; the original settings object is put
 * back in finally. The second test binds player one's Jump and Trampoline to J and K and expects a
 * player's control mapping to fire those actions on those keys.
 */
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Game.Tests.Flow;
using Host;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests.Options
{
    // Key binding (and the keyboard bindings that Jump and Trampoline read)
    public class KeyBindingTests : OptionsWorld
    {
        [Fact]
        public void ARebindingMadeInTheMenuIsShownSavedAndKeptAfterARestart()
        {
            MenuFlow.StartAtMainMenu();
            CustomQuality before = CustomQuality.Instance;
            // A fresh bindings object built with true. Each row is compared against it, and player
            // one's Right is expected to show Right Arrow.
            before.KeyBindings = new CustomQuality.PlayerKeyBindings(true);
            try
            {
                // Main Menu, Options, Controls: the panel as the host builds it.
                MenuFlow.PastTitle();
                // One Down from the first main-menu entry, then Return, opens Options.
                MenuFlow.Press(KeyCode.DownArrow);
                MenuFlow.Press(KeyCode.Return);
                MenuFlow.Find("Controls").GetComponent<Button>().onClick.Invoke();
                EngineLoop.Step(2);
                Transform settings = MenuFlow.Find("Settings").transform;
                // No child named Control Template should remain under Settings once the rows are
                // built.
                Assert.Null(settings.Find("Control Template"));

                // One row a command with both players' keys; Down moves from row to row.
                Transform row = null;
                // Every command in KeyBindingValues needs its own row. The first row is entered by
                // an explicit Select on its player-one button, and each later row by one Down
                // press.
                foreach (KeyBindingValues command in System.Enum.GetValues(typeof(KeyBindingValues)))
                {
                    Transform next = settings.Find("Binding - " + command);
                    Assert.Equal(before.KeyBindings.GetBinding(1, command, true), next.Find("Player two").GetComponentInChildren<Text>().text);
                    if (row != null)
                    {
                        MenuFlow.Press(KeyCode.DownArrow);
                    }
                    else
                    {
                        next.Find("Player one").GetComponent<Button>().Select();
                    }
                    // The selected button's parent is the row, so this proves the selection landed
                    // on this command's row.
                    Assert.Equal("Binding - " + command, EventSystem.current.currentSelectedGameObject.transform.parent.name);
                    row = next;
                }
                // Five Up presses from the last row should reach the Right row, which sits five
                // rows before the end of the enum order.
                for (int i = 0; i < 5; i++)
                {
                    MenuFlow.Press(KeyCode.UpArrow);
                }
                Transform rightRow = settings.Find("Binding - Right");
                Assert.Equal("Right:", rightRow.Find("Label").GetComponent<Text>().text);
                Assert.Equal(rightRow.Find("Player one").gameObject, EventSystem.current.currentSelectedGameObject);
                Text playerOneKey = rightRow.Find("Player one").GetComponentInChildren<Text>();
                Assert.Equal("Right Arrow", playerOneKey.text);

                // Return starts a capture, and the label shows the prompt until a key arrives.
                MenuFlow.Press(KeyCode.Return);
                Assert.Equal("<Press any key>", playerOneKey.text);
                // Ten idle frames, then L, and K one frame later. Only the first key of the
                // capture should be taken, so the label becomes L, not K.
                EngineLoop.Step(10);
                EngineLoop.Press(KeyCode.L);
                EngineLoop.Step(1);
                EngineLoop.Press(KeyCode.K);
                EngineLoop.Step(3);

                Assert.Equal("L", playerOneKey.text);
                JObject saved = JObject.Parse(File.ReadAllText(DataFile("quality.json")));
                // Bindings are saved as a list of Command and Key pairs, compared here as ints.
                Assert.Contains(saved["keyBindings"]["PlayerOneBindings"], b => (int)b["Command"] == (int)KeyBindingValues.Right && (int)b["Key"] == (int)KeyCode.L);

                // A key released just after the bound one is not taken by the next capture.
                MenuFlow.Press(KeyCode.Return);
                // With no new key pressed, the second capture is still waiting after ten frames,
                // so the earlier K did not end it.
                EngineLoop.Step(10);
                Assert.Equal("<Press any key>", playerOneKey.text);

                // The next run reads quality.json: its lists replace the defaults.
                typeof(CustomQuality).GetMethod("Load", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);
                CustomQuality.PlayerKeyBindings loaded = CustomQuality.Instance.KeyBindings;
                // Nine commands per player are expected. Player one's Right now reads L, while
                // player two's keeps D.
                Assert.Equal(9, loaded.PlayerOneBindings.Count);
                Assert.Equal("L", loaded.GetBinding(0, KeyBindingValues.Right));
                Assert.Equal("D", loaded.GetBinding(1, KeyBindingValues.Right));
            }
            finally
            {
                // Instance is set through reflection to put back the original object, so later
                // tests do not see the rebound keys.
                typeof(CustomQuality).GetProperty("Instance").SetValue(null, before);
            }
        }

        // Mend 11: the keyboard jump and trampoline keys come from their own bindings.
        [Fact]
        public void APlayerJumpsAndFlattensOnTheKeysBoundToJumpAndTrampoline()
        {
            TestWorld.Fresh();
            CustomQuality.Instance.KeyBindings = new CustomQuality.PlayerKeyBindings(true);
            CustomQuality.Instance.KeyBindings.SetBinding(0, KeyBindingValues.Jump, KeyCode.J);
            CustomQuality.Instance.KeyBindings.SetBinding(0, KeyBindingValues.Trampoline, KeyCode.K);
            new GameObject("Input Handler").AddComponent<InputHandlerComponent>();
            GameObject player = new GameObject("PlayerOne");
            // The object is inactive while the serialized field is set, so the component already
            // sees UnlockAllAbilities as true when the object is activated.
            player.SetActive(false);
            ControlMappingComponent controls = player.AddComponent<ControlMappingComponent>();
            Serialized.Set(controls, "UnlockAllAbilities", true);
            player.SetActive(true);
            List<string> pressed = new List<string>();
            // Only events whose new value is 1 are recorded, so releases add no entries.
            controls.ControlMapping.ActionTriggeredEvent.AddListener(data =>
            {
                ControlMapping.ActionTriggeredEventArguments action = (ControlMapping.ActionTriggeredEventArguments)data;
                if (action.NewValue == 1f)
                {
                    pressed.Add(action.ActionTriggered.Name);
                }
            });

            EngineLoop.Press(KeyCode.J);
            EngineLoop.Step(2);
            EngineLoop.Press(KeyCode.K);
            EngineLoop.Step(2);
            EngineLoop.Press(KeyCode.UpArrow);
            EngineLoop.Step(2);

            // UpArrow is expected to trigger Vertical, so the rebound Jump and Trampoline keys
            // leave movement on its usual key.
            Assert.Equal(new[] { "Jump", "Trampoline", "Vertical" }, pressed);
        }
    }
}
