/*
 * Builds a two-player key binding grid by cloning a template row once for each KeyBindingValues
 * command, then destroying the template. Clicking a cell cancels any pending capture and shows a
 * prompt. After 0.1 s it installs a callback. LateUpdate records the next non-joystick key
 * released and passes it to that callback on the following frame, which saves the binding.
 * Language changes relabel the rows and switch fonts for Japanese.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class KeyBindingMenu : MonoBehaviour {
  /// <summary>
  /// Non-null only while a cell waits for a key; called with null to cancel.
  /// </summary>
  private Action<KeyCode?> listeningCallback;
  private KeyCode[] availableKeys;
  /// <summary>
  /// A key seen on one frame and delivered on the next LateUpdate.
  /// </summary>
  private KeyCode? lastKeyDown;
  private Coroutine listeningCallbackRoutine;

  private List<KeyBindingButton> controlButtons = new List<KeyBindingButton>();

  private GameObject template;
  private Transform buttonParent;
  private Font standardFont;

  public void ResetToDefault() {
    CustomQuality.Instance.KeyBindings = new CustomQuality.PlayerKeyBindings(true);
    CustomQuality.Instance.Save();

    // Relies on the Settings children, minus "Controllers", being in the same order as the enum
    // values, and on each row holding the player one and player two Texts at positions 1 and 2.
    Transform menu = transform.GetChild(0).Find("Settings");

    KeyBindingValues[] values = (KeyBindingValues[])Enum.GetValues(typeof(KeyBindingValues));

    int index = 0;
    foreach (Transform child in menu) {
      if (child.gameObject.name == "Controllers") continue;

      Text[] t = child.GetComponentsInChildren<Text>();
      t[1].text = CustomQuality.Instance.KeyBindings.GetBinding(0, values[index], true);
      t[2].text = CustomQuality.Instance.KeyBindings.GetBinding(1, values[index], true);

      ++index;
    }
  }

  private void Start() {
    CreateUIButtons();

    // Drops joystick codes by name, so only keyboard and mouse keys can be captured.
    availableKeys = ((KeyCode[])Enum.GetValues(typeof(KeyCode)))
      .Where(k => !k.ToString().ToLower().Contains("joystick"))
      .ToArray();

    CustomQuality.Instance.LanguageUpdated.AddListener(UpdateLanguage);
  }

  private void LateUpdate() {
    if (listeningCallback != null) {
      if (lastKeyDown != null) {
        listeningCallback(lastKeyDown);

        listeningCallback = null;
        lastKeyDown = null;
        return;
      }

      // If several keys are released in the same frame, the last one in enum order wins.
      foreach (KeyCode key in availableKeys) {
        if (Input.GetKeyUp(key)) {
          lastKeyDown = key;
        }
      }
    }
  }

  private void OnDestroy() {
    CustomQuality.Instance.LanguageUpdated.RemoveListener(UpdateLanguage);
  }

  private void UpdateLanguage(object data) {
    Language lang = (Language)data;

    // The first child under the settings parent is left untouched.
    bool skipFirst = true;
    foreach (Transform child in buttonParent) {
      if (skipFirst) { skipFirst = false; continue; }

      var labelHolder = child.Find("Label");
      if (labelHolder != null) {
        Text labelText = labelHolder.GetComponent<Text>();

        // Removes the 10-character "Binding - " prefix that CreateUIButton puts on row names,
        // leaving the command name used as the language key.
        string key = child.gameObject.name.Substring(10);
        labelText.text = StringLanguageLibrary.Instance.GetString(key, lang) + ":";

        if (lang == Language.Japanese) {
          labelText.font = StringLanguageLibrary.Instance.JapaneseFont;
        } else {
          labelText.font = standardFont;
        }
      }
    }

    // Binding texts are refreshed as well, because GetBinding is called with the same flag as when
    // the rows were built.
    foreach (KeyBindingButton button in controlButtons) {
      button.Button.GetComponentInChildren<Text>().text = CustomQuality.Instance.KeyBindings.GetBinding(button.PlayerIndex, button.Command, true);
    }
  }

  private void CreateUIButtons() {
    template = transform.GetChild(0)
      .Find("Settings").Find("Control Template")
      .gameObject;
    GameObject templateLabel = template.transform.Find("Label").gameObject;
    // The template's font is kept as the non-Japanese font, because the template itself is
    // destroyed once the rows exist.
    standardFont = templateLabel.GetComponent<Text>().font;

    buttonParent = template.transform.parent;

    if (template == null) {
      Debug.LogError("Could not find control template for key binding ui buttons");
      return;
    }

    foreach (KeyBindingValues command in Enum.GetValues(typeof(KeyBindingValues)))
      CreateUIButton(command);

    // Each clone has already been parented beside the template, so only the template row is
    // removed.
    Destroy(template);
  }

  private void CreateUIButton(KeyBindingValues command) {
    string playerOneStr = CustomQuality.Instance.KeyBindings.GetBinding(0, command, true);
    string playerTwoStr = CustomQuality.Instance.KeyBindings.GetBinding(1, command, true);

    GameObject go = Instantiate(template);
    go.name = "Binding - " + command.ToString();
    // Passing false keeps the clone's layout values instead of its world position.
    go.GetComponent<RectTransform>().SetParent(template.transform.parent, false);

    string displayText = StringLanguageLibrary.Instance.GetString(command.ToString(), CustomQuality.Instance.Language);

    Text labelText = go.transform.Find("Label").GetComponent<Text>();
    labelText.text = displayText + ":";
    labelText.font = CustomQuality.Instance.Language == Language.Japanese ? StringLanguageLibrary.Instance.JapaneseFont : standardFont;

    Transform playerOne = go.transform.Find("Player one");
    Transform playerTwo = go.transform.Find("Player two");

    playerOne.GetComponentInChildren<Text>().text = playerOneStr;
    playerTwo.GetComponentInChildren<Text>().text = playerTwoStr;

    Button playerOneButton = playerOne.GetComponent<Button>();
    playerOneButton.onClick.AddListener(() => {
      ButtonClick(playerOneButton, 0, command);
    });

    Button playerTwoButton = playerTwo.GetComponent<Button>();
    playerTwoButton.onClick.AddListener(() => {
      ButtonClick(playerTwoButton, 1, command);
    });

    // Both cells are recorded so UpdateLanguage can rewrite their texts later.
    controlButtons.Add(new KeyBindingButton() {
      PlayerIndex = 0,
      Button = playerOneButton,
      Command = command
    });

    controlButtons.Add(new KeyBindingButton() {
      PlayerIndex = 1,
      Button = playerTwoButton,
      Command = command
    });
  }

  private void ButtonClick(Button button, int playerIndex, KeyBindingValues command) {
    // Passing null to a pending capture restores that cell's old text before the new cell starts
    // listening.
    if (listeningCallback != null) {
      listeningCallback(null);
      listeningCallback = null;
      lastKeyDown = null;
    }

    button.GetComponentInChildren<Text>().text = "<Press any key>";

    // No key is captured during the 0.1 s before the callback is installed.
    listeningCallbackRoutine = LifetimeManager.Instance.DelayedCallback(0.1f, delegate {
      listeningCallback = key => {
        UpdateButtonText(button, key, playerIndex, command);
      };
    }); ;
  }

  private void UpdateButtonText(Button button, KeyCode? key, int playerIndex, KeyBindingValues command) {
    // A null key means the capture was cancelled, so the stored binding is shown again and nothing
    // is saved.
    if (key == null) {
      button.GetComponentInChildren<Text>().text = CustomQuality.Instance.KeyBindings.GetBinding(playerIndex, command, true);
    } else {
      CustomQuality.Instance.KeyBindings.SetBinding(playerIndex, command, key.Value);

      button.GetComponentInChildren<Text>().text = CustomQuality.Instance.KeyBindings.GetBinding(playerIndex, command, true);
      CustomQuality.Instance.Save();
    }
  }

  private struct KeyBindingButton {
    public Button Button;
    public int PlayerIndex;
    public KeyBindingValues Command;
  }
}
