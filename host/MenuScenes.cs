using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using static Host.SceneKit;

namespace Host
{
    /// <summary>
    /// Builders of the menu scenes: "Main Menu" (title, buttons, save slots, options and the intro
    /// cinematic that an empty slot starts), "Loading Scene", "Credits" and "PuttopolisCutscenes".
    /// Each creates the game's components and sets their serialized fields as the scene file would.
    /// </summary>
    public static class MenuScenes
    {
        /// <summary>Length of the intro cinematic; any key skips it once 2 s have passed.</summary>
        public const float IntroLength = 30f;

        public static void MainMenu()
        {
            Object<InputHandlerComponent>("Input Handler");
            MainCamera();

            // The intro cinematic sits outside the menu canvas: SaveSelect hides the canvas and
            // sets the "runcinematic" trigger. The clip allows skipping at once (SkipCutscene
            // waits its own 2 s) and loads 1.1 at its end.
            GameObject cinematic = Object("Intro Cinematic");
            Animator cinematicAnimator = cinematic.AddComponent<Animator>();
            cinematicAnimator.AddState("Idle", null);
            cinematicAnimator.AddState("Cinematic", Clip("Intro", IntroLength,
                Event(0f, "AllowSkip"),
                Event(IntroLength, "LoadScene", "1.1")));
            cinematicAnimator.AddParameter("runcinematic", AnimatorControllerParameterType.Trigger);
            cinematicAnimator.AddTransition("runcinematic", "Cinematic");
            SkipCutscene skip = cinematic.AddComponent<SkipCutscene>();
            Serialized.Set(skip, "AnyKeyToSkipText", TextMesh("Skip Text", cinematic.transform, "Press any key to skip", 0f, -4f));
            cinematic.AddComponent<AnimationEventCallbacks>();

            Canvas canvas = Object<Canvas>("Menu Canvas");
            Transform root = canvas.transform;

            // The event system lives under the canvas, so hiding the canvas for the cinematic
            // also stops menu input.
            GameObject events = Object("EventSystem", root);
            events.AddComponent<EventSystem>();
            UIInputManager uiInput = events.AddComponent<UIInputManager>();
            SetUiSounds(uiInput);

            // Title: the buttons fade in when the "MenuScreen" animation ends.
            GameObject menuScreen = Object("Menu Screen", root);
            Animator menuAnimator = menuScreen.AddComponent<Animator>();
            menuAnimator.AddState("Title", null);
            menuAnimator.AddState("MenuScreen", Clip("MenuScreen", 1f, Event(1f, "FadeInButtons")));
            MainMenuButtonsFadeIn fadeIn = menuScreen.AddComponent<MainMenuButtonsFadeIn>();
            GameObject buttons = Object("Buttons", menuScreen.transform, 0f, -100f);
            Button play = MenuButton("Play", buttons.transform, "Play", 0f);
            Button options = MenuButton("Options", buttons.transform, "Options", -60f);
            Button quit = MenuButton("Quit", buttons.transform, "Quit", -120f);
            OptionsMenu.Localise(play, "Play");
            OptionsMenu.Localise(options, "Options");
            OptionsMenu.Localise(quit, "Quit");
            Serialized.Set(fadeIn, "buttonParent", buttons);
            Serialized.Set(fadeIn, "playButton", play);

            GameObject anyKey = Object("Any Key", root, 0f, -100f);
            MainMenuAnyKeyStart start = anyKey.AddComponent<MainMenuAnyKeyStart>();
            anyKey.AddComponent<Text>().text = "Press any key";
            Serialized.Set(start, "playButton", play);
            Serialized.Set(start, "menuScreenAnimator", menuAnimator);
            Serialized.Set(start, "selectedClip", Sound("Menu Start"));

            // Quit: the button's click reaches ExitApplicationEventTrigger through UIButtonEventTrigger.
            quit.gameObject.AddComponent<UIButtonEventTrigger>();
            ExitApplicationEventTrigger exit = quit.gameObject.AddComponent<ExitApplicationEventTrigger>();
            exit.Behaviour = quit.GetComponent<UIButtonEventTrigger>();
            exit.EventName = "ButtonPressed";

            SaveSelect saveSelect = BuildSaveSelect(root, buttons, play, cinematicAnimator, canvas);
            Serialized.Set(play.gameObject.AddComponent<ButtonClickNextSelect>(), "nextSelect", SlotButton(saveSelect, 0));
            play.onClick.AddListener(() => saveSelect.gameObject.SetActive(true));
            play.onClick.AddListener(() => buttons.SetActive(false));

            GameObject optionsPanel = OptionsMenu.Build(root, buttons, options);
            options.onClick.AddListener(() => optionsPanel.SetActive(true));
            options.onClick.AddListener(() => buttons.SetActive(false));
            Selectable firstOption = OptionsMenu.FirstSelectable(optionsPanel);
            options.onClick.AddListener(() => firstOption.Select());
        }

        /// <summary>
        /// The three slots with their delete buttons, the confirm panel and the panel that the
        /// confirm panel replaces (title and back button). The slots stay active meanwhile, as
        /// SaveSelect relabels them while the confirm panel is up.
        /// </summary>
        private static SaveSelect BuildSaveSelect(Transform root, GameObject menuButtons, Button play, Animator cinematic, Canvas canvas)
        {
            GameObject panel = Object("Save Select", root, 0f, -100f);
            SaveSelect saveSelect = panel.AddComponent<SaveSelect>();
            Button[] saveButtons = new Button[3];
            Button[] deleteButtons = new Button[3];
            for (int i = 0; i < 3; i++)
            {
                int index = i;
                saveButtons[i] = MenuButton("Slot " + (i + 1), panel.transform, "Empty", -60f * i);
                saveButtons[i].onClick.AddListener(() => saveSelect.SetSaveProfile(index));
                deleteButtons[i] = Button("Delete " + (i + 1), panel.transform, "Delete", 300f, -60f * i);
                deleteButtons[i].onClick.AddListener(() => saveSelect.ShowDeleteConfirmPanel(index));
            }

            GameObject slots = Object("Save Menu", panel.transform);
            Label("Title", slots.transform, "Choose a save", 0f, 80f);
            Button back = MenuButton("Back", slots.transform, "Back", -200f);
            OptionsMenu.Localise(back, "Back");
            back.gameObject.AddComponent<CancelButton>();
            back.onClick.AddListener(() => panel.SetActive(false));
            back.onClick.AddListener(() => menuButtons.SetActive(true));
            back.onClick.AddListener(() => play.Select());

            GameObject confirm = Object("Delete Confirm", panel.transform, 0f, 100f);
            Label("Question", confirm.transform, "Delete this save?", 0f, 60f);
            Button yes = Button("Yes", confirm.transform, "Yes", -100f, 0f);
            Button no = Button("No", confirm.transform, "No", 100f, 0f);
            Navigation toNo = new Navigation { mode = Navigation.Mode.Explicit, selectOnRight = no };
            Navigation toYes = new Navigation { mode = Navigation.Mode.Explicit, selectOnLeft = yes };
            yes.navigation = toNo;
            no.navigation = toYes;
            no.gameObject.AddComponent<CancelButton>();
            yes.onClick.AddListener(() => saveSelect.DeleteSaveProfile());
            no.onClick.AddListener(() => confirm.SetActive(false));
            no.onClick.AddListener(() => slots.SetActive(true));
            for (int i = 0; i < 3; i++)
            {
                Serialized.Set(deleteButtons[i].gameObject.AddComponent<ButtonClickNextSelect>(), "nextSelect", no);
            }
            Serialized.Set(yes.gameObject.AddComponent<ButtonClickNextSelect>(), "nextSelect", saveButtons[0]);
            Serialized.Set(no.gameObject.AddComponent<ButtonClickNextSelect>(), "nextSelect", saveButtons[0]);
            confirm.SetActive(false);

            Serialized.Set(saveSelect, "SaveButtons", saveButtons);
            Serialized.Set(saveSelect, "DeleteButtons", deleteButtons);
            Serialized.Set(saveSelect, "DeleteConfirmPanel", confirm);
            Serialized.Set(saveSelect, "SaveButtonsPanel", slots);
            Serialized.Set(saveSelect, "CinematicAnimator", cinematic);
            Serialized.Set(saveSelect, "MenuCanvas", canvas);

            // A slot with progress goes to the overworld.
            SceneLoadEventTrigger toOverworld = panel.AddComponent<SceneLoadEventTrigger>();
            toOverworld.Behaviour = saveSelect;
            toOverworld.EventName = "SaveSelected";
            Serialized.Set(toOverworld, "sceneTitle", "Overworld");

            panel.SetActive(false);
            return saveSelect;
        }

        private static Button SlotButton(SaveSelect saveSelect, int index)
        {
            return saveSelect.transform.Find("Slot " + (index + 1)).GetComponent<Button>();
        }

        /// <summary>
        /// The loading screen: the rotating players, the percentage and the three world titles.
        /// </summary>
        public static void LoadingScene()
        {
            MainCamera();
            Canvas canvas = Object<Canvas>("Loading Canvas");
            LoadingScreenTransition loading = canvas.gameObject.AddComponent<LoadingScreenTransition>();
            GameObject rotation = Object("Player Rotation", canvas.transform, 0f, 0f);
            Object<SpriteRenderer>("Players", rotation.transform);
            Serialized.Set(loading, "loadingText", Label("Loading Text", canvas.transform, "0%", 0f, -150f));
            Serialized.Set(loading, "playerRotation", rotation.transform);
            Serialized.Set(loading, "world1Players", Resources.Load<Sprite>("Loading/World1Players"));
            Serialized.Set(loading, "world2Players", Resources.Load<Sprite>("Loading/World2Players"));
            Serialized.Set(loading, "world3Players", Resources.Load<Sprite>("Loading/World3Players"));
            Serialized.Set(loading, "world1Text", Label("World 1 Text", canvas.transform, "World 1", 0f, 150f).gameObject);
            Serialized.Set(loading, "world2Text", Label("World 2 Text", canvas.transform, "World 2", 0f, 150f).gameObject);
            Serialized.Set(loading, "world3Text", Label("World 3 Text", canvas.transform, "World 3", 0f, 150f).gameObject);
        }

        /// <summary>
        /// The credits: each page fades in and out; at the end, or on any key, back to the main menu.
        /// </summary>
        public static void Credits()
        {
            Object<InputHandlerComponent>("Input Handler");
            MainCamera();
            Canvas canvas = Object<Canvas>("Credits Canvas");
            GameObject pages = Object("Credits", canvas.transform);
            Credits credits = pages.AddComponent<Credits>();
            Serialized.Set(credits, "fadeTime", 1f);
            Serialized.Set(credits, "displayTime", 3f);
            string[] lines = { "Thanks for playing", "Made by the team", "The end" };
            for (int i = 0; i < lines.Length; i++)
            {
                GameObject page = Object("Page " + (i + 1), pages.transform);
                Label("Text", page.transform, lines[i]);
            }
            SceneLoadEventTrigger done = pages.AddComponent<SceneLoadEventTrigger>();
            done.Behaviour = credits;
            done.EventName = "CreditsComplete";
            Serialized.Set(done, "sceneTitle", "Main Menu");

            GameObject anyKey = Object("Any Key", canvas.transform);
            AnyKeyEvents keys = anyKey.AddComponent<AnyKeyEvents>();
            SceneLoadEventTrigger skip = anyKey.AddComponent<SceneLoadEventTrigger>();
            skip.Behaviour = keys;
            skip.EventName = "AnyKeyPressed";
            Serialized.Set(skip, "sceneTitle", "Main Menu");
        }

        /// <summary>Length of each homecoming cutscene after a world's last level.</summary>
        public const float HomecomingLength = 10f;

        /// <summary>
        /// The homecoming cutscenes after a world's last level: PuttopolisCutscene picks one by
        /// trigger; when it ends, the next world's first level (or the credits) loads.
        /// </summary>
        public static void PuttopolisCutscenes()
        {
            Object<InputHandlerComponent>("Input Handler");
            MainCamera();
            GameObject cutscene = Object("Puttopolis Cutscene");
            Animator animator = cutscene.AddComponent<Animator>();
            animator.AddState("Idle", null);
            foreach (string home in new[] { "BlueGreenHome", "YellowOrangeHome", "PinkPurpleHome" })
            {
                animator.AddState(home, Clip(home, HomecomingLength));
                animator.AddParameter(home, AnimatorControllerParameterType.Trigger);
                animator.AddTransition(home, home);
            }
            cutscene.AddComponent<PuttopolisCutscene>();
            cutscene.AddComponent<AnimationEventCallbacks>();
        }

        /// <summary>A menu button: a Button with a disabled Animator (the fade-in enables it).</summary>
        internal static Button MenuButton(string name, Transform parent, string label, float y)
        {
            Button button = Button(name, parent, label, 0f, y);
            Animator animator = button.gameObject.AddComponent<Animator>();
            animator.AddState("Normal", null);
            animator.AddState("Highlighted", null);
            animator.AddParameter("Highlighted", AnimatorControllerParameterType.Trigger);
            animator.AddTransition("Highlighted", "Highlighted");
            animator.enabled = false;
            return button;
        }

        internal static void SetUiSounds(UIInputManager uiInput)
        {
            Serialized.Set(uiInput, "navigateSound", Sound("UI Navigate"));
            Serialized.Set(uiInput, "selectSound", Sound("UI Select"));
            Serialized.Set(uiInput, "backSound", Sound("UI Back"));
        }

        /// <summary>A UI sound: a short (0.2 s) clip.</summary>
        internal static AudioClip Sound(string name)
        {
            return AudioClip.Create(name, 8820, 1, 44100, false);
        }
    }
}
