/*
 * Builds the options panel and the key binding panel as two sibling objects under the same root,
 * and leaves both inactive for the caller to show. Build lays out each setting as a row 50 units
 * below the previous one, attaches that setting's behaviour component and wires the UI events to
 * it. It builds the key binding panel last, because that panel's Back button needs the Controls
 * button. The two panels swap visibility through their Controls and Back buttons. FirstSelectable
 * and Localise look up children by the names the builders give them.
 */
using UnityEngine;
using UnityEngine.UI;
using static Host.SceneKit;

namespace Host
{
    /// <summary>
    /// The main menu's options panel (graphics selectors and checkboxes, colour-blind mode, volume
    /// sliders, language) and its key binding panel, built as the scene holds them.
    /// </summary>
    public static class OptionsMenu
    {
        /// <summary>
        /// Vertical step between rows: row n sits at y = Row * n, so row 0 is at 0 and row 13
        /// (Back) at -650. Its negation, 50, is also the row height in the key binding panel.
        /// </summary>
        private const float Row = -50f;

        /// <summary>Builds the (inactive) options panel under root; Back returns to menuButtons.</summary>
        public static GameObject Build(Transform root, GameObject menuButtons, Button optionsButton)
        {
            GameObject panel = Object("Options Menu", root, 0f, 250f);
            Transform p = panel.transform;
            // The counter is incremented after each use, so the statement order below is the
            // top-to-bottom row order, and inserting a row moves every later row down 50.
            int row = 0;

            OptionSelector resolution = Selector("Resolution", p, row++);
            // Kept in a local because the fullscreen checkbox is handed this selector below.
            ResolutionOptionSelector resolutionSelector = resolution.gameObject.AddComponent<ResolutionOptionSelector>();
            OptionSelector display = Selector("Display", p, row++);
            display.gameObject.AddComponent<DisplayOptionSelector>();

            Toggle fullscreen = Checkbox("Fullscreen", p, row++, Screen.fullScreen);
            FullscreenCheckbox fullscreenCheckbox = fullscreen.gameObject.AddComponent<FullscreenCheckbox>();
            // The fullscreen component gets the display selector's object and the resolution
            // selector by field name, so both rows must be built before this one.
            Serialized.Set(fullscreenCheckbox, "displayOptionSelector", display.gameObject);
            Serialized.Set(fullscreenCheckbox, "resolutionSelector", resolutionSelector);
            // The toggle's new value is discarded: ToggleFullscreen takes no argument. VSync and
            // Screen Dust are wired the same way.
            fullscreen.onValueChanged.AddListener(on => fullscreenCheckbox.ToggleFullscreen());

            // Only a vSyncCount of exactly 1 starts checked, so 0 and 2 both show as unchecked.
            Toggle vsync = Checkbox("VSync", p, row++, QualitySettings.vSyncCount == 1);
            VSyncCheckbox vsyncCheckbox = vsync.gameObject.AddComponent<VSyncCheckbox>();
            vsync.onValueChanged.AddListener(on => vsyncCheckbox.CheckboxToggled());

            Selector("Antialiasing", p, row++).gameObject.AddComponent<AntialiasingOptionSelector>();
            Selector("Particles", p, row++).gameObject.AddComponent<ParticlesOptionSelector>();
            Selector("Shaders", p, row++).gameObject.AddComponent<ShaderQualityOptionSelector>();

            // Reads CustomQuality.Instance while building, so that instance must already exist
            // when Build runs.
            Toggle dust = Checkbox("Screen Dust", p, row++, CustomQuality.Instance.ScreenDust);
            ScreenDustCheckbox dustCheckbox = dust.gameObject.AddComponent<ScreenDustCheckbox>();
            dust.onValueChanged.AddListener(on => dustCheckbox.CheckboxToggled());

            Selector("Colour Blind Mode", p, row++).gameObject.AddComponent<ColourBlindOptionSelector>();

            VolumeSlider("Music Volume", p, row++).gameObject.AddComponent<MusicVolumeSlider>();
            VolumeSlider("Effects Volume", p, row++).gameObject.AddComponent<SoundEffectsVolumeSlider>();

            // Starts with fixed text and gets no LanguageText, unlike Controls and Back. A click
            // goes to ToggleLanguageButton.
            Button language = Button("Language", p, "< English >", 0f, Row * row++);
            ToggleLanguageButton languageButton = language.gameObject.AddComponent<ToggleLanguageButton>();
            language.onClick.AddListener(languageButton.ToggleLanguage);

            Button controls = Button("Controls", p, "Controls", 0f, Row * row++);
            Localise(controls, "Controls");
            Button back = Button("Back", p, "Back", 0f, Row * row++);
            Localise(back, "Back");
            back.gameObject.AddComponent<CancelButton>();
            // Listeners run in the order they were added: this panel hides, the main menu buttons
            // show, then focus goes to the Options button that opened the panel.
            back.onClick.AddListener(() => panel.SetActive(false));
            back.onClick.AddListener(() => menuButtons.SetActive(true));
            back.onClick.AddListener(() => optionsButton.Select());

            // Built here because the key binding panel's Back button and its ButtonClickNextSelect
            // both need the Controls button. Controls then shows that panel and hides this one.
            GameObject keyBindings = BuildKeyBindings(root, panel, controls);
            controls.onClick.AddListener(() => keyBindings.SetActive(true));
            controls.onClick.AddListener(() => panel.SetActive(false));

            panel.SetActive(false);
            return panel;
        }

        /// <summary>The selectable that the panel opens on.</summary>
        public static Selectable FirstSelectable(GameObject panel)
        {
            // Find searches only direct children by name, so this relies on Selector naming the
            // first row "Resolution". If that child is missing, the call throws.
            return panel.transform.Find("Resolution").GetComponent<Selectable>();
        }

        /// <summary>
        /// KeyBindingMenu's panel: child 0 holds "Settings", whose first child is "Controllers"
        /// (the gamepad choice for each player), then the row template that the menu clones per
        /// command ("Label", "Player one" and "Player two" buttons); Settings' VerticalLayoutGroup
        /// stacks the rows down from its top.
        /// </summary>
        private static GameObject BuildKeyBindings(Transform root, GameObject optionsPanel, Button controls)
        {
            GameObject panel = Object("Key Binding Menu", root, 0f, 250f);
            KeyBindingMenu menu = panel.AddComponent<KeyBindingMenu>();
            GameObject content = Object("Menu", panel.transform);
            GameObject settings = Object("Settings", content.transform);
            ((RectTransform)settings.transform).pivot = new Vector2(0.5f, 1f);
            // With forced expansion off, each row keeps its own 50-unit height instead of being
            // stretched to fill Settings.
            settings.AddComponent<VerticalLayoutGroup>().childForceExpandHeight = false;

            GameObject controllers = Object("Controllers", settings.transform);
            ((RectTransform)controllers.transform).sizeDelta = new Vector2(800f, -Row);
            for (int i = 0; i < 2; i++)
            {
                // i = 0 gives x -150 and i = 1 gives x 150, the same columns as the template's two
                // key buttons.
                Button pad = Button(i == 0 ? "Player One Controller" : "Player Two Controller", controllers.transform, "None", -150f + 300f * i, 0f);
                Serialized.Set(pad.gameObject.AddComponent<ControllerSelectorMenu>(), "playerIndex", i);
            }

            // The row that KeyBindingMenu clones for each command. Its "Player one" and "Player
            // two" buttons sit at -150 and 150.
            GameObject template = Object("Control Template", settings.transform, 0f, Row);
            ((RectTransform)template.transform).sizeDelta = new Vector2(800f, -Row);
            Label("Label", template.transform, "Command:", -300f, 0f);
            Button("Player one", template.transform, "Key", -150f, 0f);
            Button("Player two", template.transform, "Key", 150f, 0f);

            // Reset and Back are children of the panel, not of Settings, so the layout group does
            // not move them. Row * 11 and Row * 12 put them at -550 and -600.
            Button reset = Button("Reset", panel.transform, "Reset to default", 0f, Row * 11);
            reset.onClick.AddListener(menu.ResetToDefault);
            Button back = Button("Back", panel.transform, "Back", 0f, Row * 12);
            Localise(back, "Back");
            back.gameObject.AddComponent<CancelButton>();
            back.onClick.AddListener(() => panel.SetActive(false));
            back.onClick.AddListener(() => optionsPanel.SetActive(true));
            back.onClick.AddListener(() => controls.Select());
            // Added to the options panel's Controls button, with this panel's Back button as its
            // nextSelect.
            Serialized.Set(controls.gameObject.AddComponent<ButtonClickNextSelect>(), "nextSelect", back);

            panel.SetActive(false);
            return panel;
        }

        /// <summary>An OptionSelector with its "Label", "Arrows" and "Text" children.</summary>
        private static OptionSelector Selector(string name, Transform parent, int row)
        {
            GameObject go = Object(name, parent, 0f, Row * row);
            Label("Label", go.transform, name, -300f, 0f);
            Object("Arrows", go.transform);
            Label("Text", go.transform, name);
            // The label child shows the row name; "Arrows" is an empty child.
            return go.AddComponent<OptionSelector>();
        }

        /// <summary>A Toggle with a label; isOn as the scene saved it.</summary>
        private static Toggle Checkbox(string name, Transform parent, int row, bool isOn)
        {
            GameObject go = Object(name, parent, 0f, Row * row);
            Label("Label", go.transform, name, -300f, 0f);
            Toggle toggle = go.AddComponent<Toggle>();
            // Set before Build adds any onValueChanged listener, so this initial state does not
            // call the checkbox components.
            toggle.isOn = isOn;
            return toggle;
        }

        /// <summary>A 0..1 Slider with a label.</summary>
        private static Slider VolumeSlider(string name, Transform parent, int row)
        {
            GameObject go = Object(name, parent, 0f, Row * row);
            Label("Label", go.transform, name, -300f, 0f);
            Slider slider = go.AddComponent<Slider>();
            // Volume range: 0 is the left end and 1 the right end.
            slider.minValue = 0f;
            slider.maxValue = 1f;
            return slider;
        }

        /// <summary>The button's label follows the language (LanguageText with the string's key).</summary>
        internal static void Localise(Button button, string key)
        {
            // Relies on the Button helper creating a child named "Text". Without one, Find returns
            // null and this line throws.
            GameObject text = button.transform.Find("Text").gameObject;
            Serialized.Set(text.AddComponent<LanguageText>(), "stringName", key);
        }
    }
}
