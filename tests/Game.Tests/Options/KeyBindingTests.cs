using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Host;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests.Options
{
    // G39 Key binding (and the keyboard bindings that G12 Jump and G18 Trampoline read)
    public class KeyBindingTests : OptionsWorld
    {
        [Fact]
        public void ARebindingMadeInTheMenuIsShownSavedAndKeptAfterARestart()
        {
            TestWorld.Fresh();
            CustomQuality before = CustomQuality.Instance;
            before.KeyBindings = new CustomQuality.PlayerKeyBindings(true);
            try
            {
                GameObject panel = new GameObject("Key Binding Menu");
                GameObject settings = Child(Child(panel, "Menu"), "Settings");
                GameObject template = Child(settings, "Control Template");
                template.AddComponent<RectTransform>();
                Child(template, "Label").AddComponent<Text>();
                foreach (string player in new[] { "Player one", "Player two" })
                {
                    GameObject button = Child(template, player);
                    button.AddComponent<Button>();
                    Child(button, "Text").AddComponent<Text>();
                }
                panel.AddComponent<KeyBindingMenu>();
                EngineLoop.Step();
                Transform jumpRow = settings.transform.Find("Binding - Jump");
                Assert.Equal("Jump:", jumpRow.Find("Label").GetComponent<Text>().text);
                Text playerOneKey = jumpRow.Find("Player one").GetComponentInChildren<Text>();
                Assert.Equal("Up Arrow", playerOneKey.text);

                jumpRow.Find("Player one").GetComponent<Button>().onClick.Invoke();
                Assert.Equal("<Press any key>", playerOneKey.text);
                EngineLoop.Step(10);
                EngineLoop.Press(KeyCode.J);
                EngineLoop.Step(3);

                Assert.Equal("J", playerOneKey.text);
                JObject saved = JObject.Parse(File.ReadAllText(DataFile("quality.json")));
                Assert.Contains(saved["keyBindings"]["PlayerOneBindings"], b => (int)b["Command"] == (int)KeyBindingValues.Jump && (int)b["Key"] == (int)KeyCode.J);

                // The next run reads quality.json: its lists replace the defaults.
                typeof(CustomQuality).GetMethod("Load", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);
                CustomQuality.PlayerKeyBindings loaded = CustomQuality.Instance.KeyBindings;
                Assert.Equal(9, loaded.PlayerOneBindings.Count);
                Assert.Equal("J", loaded.GetBinding(0, KeyBindingValues.Jump));
                Assert.Equal("W", loaded.GetBinding(1, KeyBindingValues.Jump));
            }
            finally
            {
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
            player.SetActive(false);
            ControlMappingComponent controls = player.AddComponent<ControlMappingComponent>();
            Serialized.Set(controls, "UnlockAllAbilities", true);
            player.SetActive(true);
            List<string> pressed = new List<string>();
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

            Assert.Equal(new[] { "Jump", "Trampoline", "Vertical" }, pressed);
        }

        private static GameObject Child(GameObject parent, string name)
        {
            GameObject child = new GameObject(name);
            child.transform.SetParent(parent.transform, false);
            return child;
        }
    }
}
