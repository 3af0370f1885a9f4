/*
 * Checks the language button. Pressing Right while the button is selected should move from English
 * to Japanese and relabel every LanguageText, including one under an inactive object. It should
 * also save the language and the selected flag to quality.json. Toggling from Italian is expected
 * to wrap back to English.
 */
using System.IO;
using Host;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests.Options
{
    // Language
    public class LanguageTests : OptionsWorld
    {
        [Fact]
        public void PressingRightOnTheLanguageButtonSwitchesLanguageAndEveryLabel()
        {
            TestWorld.Fresh();
            CustomQuality.Instance.UpdateLanguage(Language.English);
            // Cleared so the saved file can show that the press set languageSelected to true.
            CustomQuality.Instance.LanguageSelected = false;
            new GameObject("Input Handler").AddComponent<InputHandlerComponent>();
            new GameObject("Main Camera").AddComponent<Camera>().tag = "MainCamera";
            GameObject events = new GameObject("EventSystem");
            events.AddComponent<EventSystem>();
            UIInputManager input = events.AddComponent<UIInputManager>();
            Text title = LocalisedLabel("Title", null);
            GameObject hiddenPage = new GameObject("Controls Page");
            Text hidden = LocalisedLabel("Heading", hiddenPage.transform);
            // The page is deactivated after its label exists, so the later Japanese text on it
            // proves that inactive labels are updated too.
            hiddenPage.SetActive(false);
            GameObject language = new GameObject("Language");
            language.AddComponent<Button>();
            // A null key leaves the button text without a LanguageText, so ToggleLanguageButton is
            // expected to write it, arrows included.
            Text buttonText = LocalisedLabel("Text", language.transform, null);
            language.AddComponent<ToggleLanguageButton>();
            EngineLoop.Step();
            // Steam is not running, so no language is picked for the player.
            Assert.Equal("< English >", buttonText.text);
            Assert.Equal("Options", title.text);

            // Selected through UIInputManager so that the Right arrow goes to this button.
            input.SetSelectedGameobject(language);
            EngineLoop.Press(KeyCode.RightArrow);
            EngineLoop.Step(3);

            Assert.Equal("< 日本語 >", buttonText.text);
            Assert.Equal("オプション", title.text);
            Assert.Equal("オプション", hidden.text);
            JObject saved = JObject.Parse(File.ReadAllText(DataFile("quality.json")));
            Assert.Equal((int)Language.Japanese, (int)saved["language"]);
            Assert.True((bool)saved["languageSelected"]);

            // The last language wraps round to English.
            CustomQuality.Instance.UpdateLanguage(Language.Italian);
            // From Italian, one toggle should land on English, as the hidden label then reads
            // Options.
            language.GetComponent<ToggleLanguageButton>().ToggleLanguage();
            Assert.Equal("Options", hidden.text);
        }

        /// <summary>
        /// Builds a Text under parent. When key is not null, it also adds a LanguageText whose
        /// stringName is set to that key (Options by default).
        /// </summary>
        private static Text LocalisedLabel(string name, Transform parent, string key = "Options")
        {
            GameObject go = new GameObject(name);
            go.transform.SetParent(parent, false);
            Text text = go.AddComponent<Text>();
            if (key != null)
            {
                Serialized.Set(go.AddComponent<LanguageText>(), "stringName", key);
            }
            return text;
        }
    }
}
