/*
 * Holds the game's user settings (particle and shader quality, screen dust, volumes, language and
 * both players' key bindings) in one static Instance that the static constructor fills from a JSON
 * file in the persistent data path, falling back to defaults when reading fails. Setting a quality
 * property pushes the values to the dependent scene objects, sets the particle raycast budget and
 * rewrites the file. After deserializing, Load rebuilds both binding lists straight from the raw
 * JSON. Changing the language saves, refreshes every LanguageText found in the scene and then
 * broadcasts LanguageUpdated.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using DaltaFen.Helper;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;

[Serializable]
public class CustomQuality
{
    /// <summary>
    /// High is declared first, so it is the value 0; a new instance, or a file without the field,
    /// starts at High.
    /// </summary>
    public enum QualityLevel
    {
        High,
        Medium,
        Low
    }

    [Serializable]
    public class KeyBinding
    {
        [JsonProperty]
        public KeyBindingValues Command;
        [JsonProperty]
        public KeyCode Key;
    }

    [Serializable]
    public class PlayerKeyBindings
    {
        /// <summary>
        /// Shown in place of KeyCode names, but only when the language is not English; both shift
        /// keys share one glyph.
        /// </summary>
        private static Dictionary<KeyCode, string> KeyCodeSymbols = new Dictionary<KeyCode, string>()
        {
            { KeyCode.UpArrow, "↑" },
            { KeyCode.DownArrow, "↓" },
            { KeyCode.LeftArrow, "←" },
            { KeyCode.RightArrow, "→" },
            { KeyCode.Return, "↲" },
            { KeyCode.LeftShift, "⇑" },
            { KeyCode.RightShift, "⇑" },
            { KeyCode.LeftControl, "Left Ctrl" },
            { KeyCode.RightControl, "Right Ctrl" },
            { KeyCode.Escape, "Esc" },
            { KeyCode.Backspace, "⇦" },
            { KeyCode.RightParen, ")" },
            { KeyCode.LeftParen, "(" },
            { KeyCode.LeftBracket, "[" },
            { KeyCode.RightBracket, "]" },
            { KeyCode.Backslash, "\\" },
            { KeyCode.Plus, "+" },
            { KeyCode.Minus, "-" },
            { KeyCode.BackQuote, "~" },
            { KeyCode.Colon, ":" },
            { KeyCode.Quote, "'" },
            { KeyCode.DoubleQuote, "\"" },
            { KeyCode.Comma, "," },
            { KeyCode.Period, "." },
            { KeyCode.Question, "?" },
            { KeyCode.Slash, "/" },
        };

        [JsonProperty]
        public List<KeyBinding> PlayerOneBindings;
        [JsonProperty]
        public List<KeyBinding> PlayerTwoBindings;

        /// <summary>
        /// With false both lists stay null. With true, Jump and Trampoline share their keys with Up
        /// and Down for each player.
        /// </summary>
        public PlayerKeyBindings(bool initDefaultBindings)
        {
            if (initDefaultBindings == true)
            {
                PlayerOneBindings = new List<KeyBinding>()
                {
                    new KeyBinding() { Command = KeyBindingValues.Up, Key = KeyCode.UpArrow },
                    new KeyBinding() { Command = KeyBindingValues.Down, Key = KeyCode.DownArrow },
                    new KeyBinding() { Command = KeyBindingValues.Left, Key = KeyCode.LeftArrow },
                    new KeyBinding() { Command = KeyBindingValues.Right, Key = KeyCode.RightArrow },
                    new KeyBinding() { Command = KeyBindingValues.Jump, Key = KeyCode.UpArrow },
                    new KeyBinding() { Command = KeyBindingValues.Trampoline, Key = KeyCode.DownArrow },
                    new KeyBinding() { Command = KeyBindingValues.Merge, Key = KeyCode.Space },
                    new KeyBinding() { Command = KeyBindingValues.ThumbsUp, Key = KeyCode.Backslash },
                    new KeyBinding() { Command = KeyBindingValues.ThumbsDown, Key = KeyCode.RightBracket },
                };

                PlayerTwoBindings = new List<KeyBinding>()
                {
                    new KeyBinding() { Command = KeyBindingValues.Up, Key = KeyCode.W },
                    new KeyBinding() { Command = KeyBindingValues.Down, Key = KeyCode.S },
                    new KeyBinding() { Command = KeyBindingValues.Left, Key = KeyCode.A },
                    new KeyBinding() { Command = KeyBindingValues.Right, Key = KeyCode.D },
                    new KeyBinding() { Command = KeyBindingValues.Jump, Key = KeyCode.W },
                    new KeyBinding() { Command = KeyBindingValues.Trampoline, Key = KeyCode.S },
                    new KeyBinding() { Command = KeyBindingValues.Merge, Key = KeyCode.F },
                    new KeyBinding() { Command = KeyBindingValues.ThumbsUp, Key = KeyCode.E },
                    new KeyBinding() { Command = KeyBindingValues.ThumbsDown, Key = KeyCode.Q },
                };
            }
        }

        /// <summary>
        /// Index 0 picks player one and any other index picks player two; the first binding with
        /// the command wins, and if there is none the method logs and returns an empty string.
        /// </summary>
        public string GetBinding(int playerIndex, KeyBindingValues command, bool prettyPrint = false)
        {
            var bindings = playerIndex == 0 ? PlayerOneBindings : PlayerTwoBindings;
            var keyBinding = bindings.FirstOrDefault(b => b.Command == command);

            if (keyBinding != null)
            {
                if (prettyPrint)
                {
                    string value;
                    if (Instance.Language != Language.English && KeyCodeSymbols.ContainsKey(keyBinding.Key))
                    {
                        value = KeyCodeSymbols[keyBinding.Key];
                    }
                    else
                    {
                        // Splits words at a lowercase-to-uppercase change and then drops "Alpha",
                        // so LeftShift becomes "Left Shift" and Alpha1 becomes "1".
                        value = Regex.Replace(keyBinding.Key.ToString(), @"([a-z])([A-Z])", @"$1 $2");
                        value = value.Replace("Alpha", string.Empty);
                    }

                    return value;
                }

                return keyBinding.Key.ToString();
            }

            Debug.Log("No key binding found for command: " + command + " for player " + (playerIndex + 1));

            return string.Empty;
        }

        /// <summary>
        /// Changes only the first binding for the command; if no binding matches, nothing is added
        /// and the call has no effect.
        /// </summary>
        public void SetBinding(int playerIndex, KeyBindingValues command, KeyCode keycode)
        {
            var bindings = playerIndex == 0 ? PlayerOneBindings : PlayerTwoBindings;

            for (int i = 0; i < bindings.Count; i++)
            {
                if (bindings[i].Command == command)
                {
                    bindings[i].Key = keycode;
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Runs Load before the class is first used, so Instance is ready as soon as any static member
    /// is touched.
    /// </summary>
    static CustomQuality()
    {
        Load();
    }

    /// <summary>
    /// Every new instance gets default bindings here. Json.NET by default adds to an existing list
    /// instead of replacing it, so Load afterwards replaces both lists with ones built from the
    /// file.
    /// </summary>
    public CustomQuality()
    {
        if (keyBindings == null)
        {
            keyBindings = new PlayerKeyBindings(true);
        }
    }

    /// <summary>
    /// Set only by Load, which ends by filling it with a default instance if it is still null.
    /// </summary>
    public static CustomQuality Instance { get; private set; }
    [NonSerialized]
    [JsonIgnore]
    public readonly EventBroadcaster LanguageUpdated = new EventBroadcaster();

    /// <summary>
    /// The private fields marked JsonProperty are what gets saved; the public wrappers are
    /// JsonIgnore so that no value is written twice.
    /// </summary>
    [JsonProperty]
    private QualityLevel particlesQuality;
    [JsonIgnore]
    public QualityLevel ParticlesQuality
    {
        get { return particlesQuality; }
        // Each quality setter runs PropogateChanges, which re-applies all quality values and saves
        // the file.
        set { particlesQuality = value; PropogateChanges(); }
    }

    [JsonProperty]
    private bool screenDust = true;
    [JsonIgnore]
    public bool ScreenDust
    {
        get { return screenDust; }
        set { screenDust = value; PropogateChanges(); }
    }

    [JsonProperty]
    private QualityLevel shaderQuality;
    [JsonIgnore]
    public QualityLevel ShaderQuality
    {
        get { return shaderQuality; }
        set { shaderQuality = value; PropogateChanges(); }
    }

    /// <summary>
    /// The volume setters neither propagate nor save; a new volume reaches the file only when
    /// something else calls Save.
    /// </summary>
    [JsonProperty]
    private float musicVolume = 1;
    [JsonIgnore]
    public float MusicVolume
    {
        get { return musicVolume; }
        set { musicVolume = value; }
    }

    [JsonProperty]
    private float effectsVolume = 1;
    [JsonIgnore]
    public float EffectsVolume
    {
        get { return effectsVolume; }
        set { effectsVolume = value; }
    }

    [JsonProperty]
    private PlayerKeyBindings keyBindings;
    [JsonIgnore]
    public PlayerKeyBindings KeyBindings
    {
        get { return keyBindings; }
        set { keyBindings = value; }
    }

    [JsonProperty]
    private Language language;
    [JsonIgnore]
    public Language Language
    {
        get { return language; }
        // The setter is private, so the language changes only through UpdateLanguage.
        private set { language = value; }
    }

    [JsonProperty]
    private bool languageSelected;
    [JsonIgnore]
    public bool LanguageSelected
    {
        get { return languageSelected; }
        set { languageSelected = value; }
    }

    private static string SavePath { get { return Application.persistentDataPath + "/quality.json"; } }
    public static string SwitchSavePath { get { return SaveSystem.Instance.SwitchMountName + ":/quality.dat"; } }

    /// <summary>
    /// Serializes the whole instance as indented JSON; any failure is logged and swallowed, and the
    /// caller is not told.
    /// </summary>
    public void Save()
    {
        //Save the options
        try
        {
            string jsonSave = JsonConvert.SerializeObject(this, Formatting.Indented);

            File.WriteAllText(SavePath, jsonSave);
        }
        catch (Exception e)
        {
            Debug.LogError("Error saving quality settings: " + e.Message);
        }
    }

    /// <summary>
    /// The new language is saved first, then the scene texts are refreshed, and only then are
    /// listeners notified.
    /// </summary>
    public void UpdateLanguage(Language newLanguage)
    {
        Language = newLanguage;
        Save();

        LanguageText[] texts = ComponentUtilities.FindComponentsInScene<LanguageText>();

        foreach (var text in texts)
        {
            text.UpdateText();
        }

        LanguageUpdated.Broadcast(newLanguage);
    }

    /// <summary>
    /// Whichever setting changed, every dependent object re-reads all quality values and the file
    /// is rewritten.
    /// </summary>
    private void PropogateChanges()
    {
        var particleSystems = MonoBehaviour.FindObjectsOfType<ParticlesQuality>();
        foreach (var s in particleSystems)
        {
            s.UpdateQuality();
        }

        switch (particlesQuality)
        {
            case QualityLevel.High:
                // The budget follows the particle quality: High is 1024, Medium is 512 and Low is
                // 4.
                QualitySettings.particleRaycastBudget = 1024;
                break;

            case QualityLevel.Medium:
                QualitySettings.particleRaycastBudget = 512;
                break;

            case QualityLevel.Low:
                QualitySettings.particleRaycastBudget = 4;
                break;

            default:
                break;
        }

        // FindObjectOfType returns a single object, so only the first lighting camera found is
        // updated.
        var lightingCameras = UnityEngine.Object.FindObjectOfType<LightingCamera>();
        if (lightingCameras != null)
        {
            lightingCameras.UpdateQualitySettings();
        }

        var playerReflection = MonoBehaviour.FindObjectOfType<PlayerReflection>();
        if (playerReflection != null)
        {
            playerReflection.UpdateQualitySettings();
        }

        var foliageGroups = MonoBehaviour.FindObjectsOfType<ReactiveFoliageGroup>();
        foreach (var group in foliageGroups)
        {
            group.UpdateQuality();
        }

        Save();
    }

    /// <summary>
    /// A missing file, bad JSON or an unknown enum name all land in the catch block; Instance then
    /// becomes a default instance with default bindings.
    /// </summary>
    private static void Load()
    {
        //Load the options
        try
        {
            var text = File.ReadAllText(SavePath);
            Instance = JsonConvert.DeserializeObject<CustomQuality>(text);

            // Parses the same text again as a JObject so the binding arrays can be read directly.
            var json = JsonConvert.DeserializeObject<JObject>(text);

            // If the file has no keyBindings entry, the default bindings from the constructor are
            // kept.
            if (json["keyBindings"] != null)
            {
                var keyBindings = json["keyBindings"];

                var playerOne = keyBindings["PlayerOneBindings"];
                if (playerOne != null)
                {
                    SetupKeyBindings(0, playerOne);
                }

                var playerTwo = keyBindings["PlayerTwoBindings"];
                if (playerTwo != null)
                {
                    SetupKeyBindings(1, playerTwo);
                }
            }
        } 
        catch (Exception e)
        {
            Debug.Log("Failed to load quality settings: " + e.Message);
            Instance = null;
        }
        
        if (Instance == null)
        {
            Instance = new CustomQuality();
        }
    }

    private void LoadSwitchLanguage()
    {
        int language = SwitchNative.GetSystemLanguage();

        // A negative system language falls back to English; any other number is cast directly, so
        // the platform's numbering must match the order of the Language values.
        if (language < 0)
        {
            UpdateLanguage(Language.English);
        }
        else 
        {
            UpdateLanguage((Language)language);
        }
    }

    /// <summary>
    /// Builds a new list in file order, keeping duplicates, and replaces the whole list for that
    /// player; a command missing from the file then has no binding, and GetBinding returns an empty
    /// string for it.
    /// </summary>
    private static void SetupKeyBindings(int playerIndex, JToken json)
    {
        List<KeyBinding> keyBindings = new List<KeyBinding>();

        foreach (var binding in json)
        {
            // Enum.Parse accepts a member name or its number as text, so a value written as an
            // integer parses back to the same member.
            var command = (KeyBindingValues)Enum.Parse(typeof(KeyBindingValues), binding["Command"].ToString());
            var keyCode = (KeyCode)Enum.Parse(typeof(KeyCode), binding["Key"].ToString());
            keyBindings.Add(new KeyBinding() { Command = command, Key = keyCode });
        }

        // Any index other than 0 is treated as player two.
        if (playerIndex == 0)
        {
            Instance.keyBindings.PlayerOneBindings = keyBindings;
        }
        else
        {
            Instance.keyBindings.PlayerTwoBindings = keyBindings;
        }
    }
}
