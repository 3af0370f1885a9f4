using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Component to house the input handler static class. Needed due to static constructors being called AS STATIC FIELD VALUES ARE INITIALIZED
/// It's dumb. You need some sort of static state because you don't want to recreate all these input sources each time the screen loads.
/// It'd be dumb to create a new GamepadInputSource instance to poll the controller each main menu because it'll throw exceptions as the older ones
/// already have the ref count to the controllers.
/// </summary>
[DocumentationNotRequired]
public class InputHandlerComponent : MonoBehaviour
{
    /// <summary>
    /// Only one instance is expected. A second Awake logs an error but still replaces the instance.
    /// </summary>
    private static InputHandlerComponent instance;

    /// <summary>
    /// Setup double import and such here
    /// </summary>
    void Awake()
    {
        if (instance != null)
        {
            Debug.LogError("Multiple instances of InputHandlerComponent detected, only one should exist in the scene");
        }
        instance = this;
        // Reloading creates new InputMethod objects, and these are compared by reference. The
        // old-values map must be rebuilt afterwards, in this order, or PollInput fails on the
        // lookup.
        KeyboardInputSource.ReloadInputMethods(GameManager.IsGameLevel);
        InputHandler.InitOldValuesDictionary();
    }

    void Update()
    {
        // Polling runs once per frame, so a press and release within a single frame is never
        // reported.
        if (Application.platform == RuntimePlatform.Switch)
        {
            SwitchControllerManager.HandleControllerInput();
        }
        InputHandler.PollInput();
    }
}

/// <summary>
/// An input method - like a key or controller button
/// </summary>
public class InputMethod
{
    private string inputName;
    private InputMethodType inputType;

    /// <summary>
    /// All fields are fixed after construction. Two methods with the same name are still different
    /// keys.
    /// </summary>
    public InputMethod(InputSourceType source, InputMethodType type, string inputNameIn)
    {
        InputSource = source;
        inputType = type;
        inputName = inputNameIn;
    }

    /// <summary>
    /// The name of the input
    /// </summary>
    public string InputName
    {
        get { return inputName; }
    }

    /// <summary>
    /// The type of input
    /// </summary>
    public InputMethodType InputType
    {
        get { return inputType; }
    }

    /// <summary>
    /// The source of the input
    /// </summary>
    public InputSourceType InputSource
    {
        get;
        private set;
    }
}

/// <summary>
/// Input system for keyboards
/// </summary>
public class KeyboardInputSource : InputSource
{
    /// <summary>
    /// All keyboard inputs for P1 & P2
    /// </summary>
    private static Dictionary<InputMethod, KeyCode> keyInputMethods;

    /// <summary>
    /// All inputs for keyboard
    /// </summary>
    private static List<InputMethod> inputMethods;

    /// <summary>
    /// These codes will always be polled regardless what the player has set as their binding (ex escape, spacebar, etc.)
    /// </summary>
    private static readonly KeyCode[] alwaysIncludeCodes = { KeyCode.Escape, KeyCode.Space, KeyCode.Return, KeyCode.UpArrow, KeyCode.DownArrow, KeyCode.LeftArrow, KeyCode.RightArrow };

    /// <summary>
    /// Static constructor - will do setup for the input methods
    /// </summary>
    static KeyboardInputSource()
    {
        // Starts unrestricted, which polls every KeyCode.
        ReloadInputMethods(false);
    }

    /// <summary>
    /// The name of the input source
    /// </summary>
    public string Name
    {
        get { return "Keyboard"; }
    }

    /// <summary>
    /// Reloads the input methods to match with the custom quality manager or not
    /// </summary>
    /// <param name="restrictToCustomBindings"></param>
    public static void ReloadInputMethods(bool restrictToCustomBindings)
    {
        // When restricted, only bound keys and alwaysIncludeCodes are polled. For example,
        // bindings W and UpArrow give W plus the seven always-included keys, since UpArrow is
        // already one of them.
        keyInputMethods = new Dictionary<InputMethod, KeyCode>();
        List<KeyCode> excludedCodes = new List<KeyCode>();

        // Fill inclusive list if specified
        if (restrictToCustomBindings)
        {
            List<KeyCode> includedCodes = CustomQuality.Instance.KeyBindings.PlayerOneBindings.Concat(CustomQuality.Instance.KeyBindings.PlayerTwoBindings).Select(k => k.Key).ToList();
            foreach (var code in (KeyCode[])Enum.GetValues(typeof(KeyCode)))
            {
                if (!alwaysIncludeCodes.Any(k => k == code) && !includedCodes.Any(k => k == code)) excludedCodes.Add(code);
            }
        }

        foreach (KeyCode key in Enum.GetValues(typeof(KeyCode)))
        {
            if (!excludedCodes.Contains(key))
            {
                // The method name is the KeyCode's ToString(), and that is the name
                // FindInputMethod matches against.
                keyInputMethods.Add(new InputMethod(InputSourceType.Keyboard, InputMethodType.Button, key.ToString()), key);
            }
        }
        // The fields are static, so every KeyboardInputSource instance sees the new list at once.
        inputMethods = new List<InputMethod>(keyInputMethods.Keys);
    }

    /// <summary>
    /// Gets the input value from the given input method
    /// </summary>
    /// <param name="input"></param>
    /// <returns></returns>
    public float GetInputValue(InputMethod input)
    {
        // Returns 1 while the key is held and 0 otherwise. A method missing from the current map
        // throws KeyNotFoundException.
        return Input.GetKey(keyInputMethods[input]) ? 1 : 0;
    }

    /// <summary>
    /// Gets all input methods for this class
    /// </summary>
    /// <returns></returns>
    public List<InputMethod> GetInputMethods()
    {
        return inputMethods;
    }
}

/// <summary>
/// Input system for input that has multiple types of input reading and only uses one to test for 1.0f
/// </summary>
public class MultipleInputAssignment : InputAssignment
{
    /// <summary>
    /// The InputSource of all the input methods 
    /// NOTE: Only works with input methods of the same input source
    /// </summary>
    private InputSourceType inputSource;

    /// <summary>
    /// All possible input methods and their values
    /// </summary>
    private Dictionary<InputMethod, float> inputValues = new Dictionary<InputMethod, float>();

    /// <summary>
    /// Previous update input values
    /// </summary>
    private Dictionary<InputMethod, float> oldInputValues = new Dictionary<InputMethod, float>();

    /// <summary>
    /// Constructor that takes in multiple input methods
    /// </summary>
    /// <param name="methods"></param>
    public MultipleInputAssignment(params InputMethod[] methods)
    {
        // methods must be non-empty, or this throws IndexOutOfRangeException. A repeated method
        // makes Dictionary.Add below throw ArgumentException.
        inputSource = methods[0].InputSource;

        // Initialize input values
        foreach (var method in methods)
        {
            inputValues.Add(method, 0);
            oldInputValues.Add(method, 0);
        }
    }

    /// <summary>
    /// Method is counted as a button since all methods are checked if 1 or 0
    /// </summary>
    public InputMethodType InputType
    {
        get { return InputMethodType.Button; }
    }

    /// <summary>
    /// Gets the input source type for this assignment
    /// </summary>
    public InputSourceType InputSource
    {
        get { return inputSource; }
    }

    /// <summary>
    /// Updates an input method value with new instructions
    /// </summary>
    /// <param name="inputMethod"></param>
    /// <param name="newValue"></param>
    /// <param name="oldValue"></param>
    public void UpdateInputMethodValue(InputMethod inputMethod, float newValue, float oldValue)
    {
        // Methods that are not part of this assignment are ignored.
        if (inputValues.ContainsKey(inputMethod))
        {
            inputValues[inputMethod] = newValue;
            oldInputValues[inputMethod] = oldValue;
        }
    }

    /// <summary>
    /// Gets the translated value of all input methods to 1 or 0.
    /// NOTE: If one input method reads a 0, everything is automatically a 0
    /// </summary>
    /// <returns></returns>
    public float GetTranslatedValue()
    {
        // Acts as an AND: the result is 1 only when every value is at least 1. For example, values
        // 1 and 0.6 give 0.
        foreach (var value in inputValues.Values)
        {
            if (value < 1) return 0;
        }
        return 1;
    }

    /// <summary>
    /// Gets the old translated value
    /// </summary>
    /// <returns></returns>
    public float GetTranslatedOldValue()
    {
        foreach (var value in oldInputValues.Values)
        {
            if (value < 1) return 0;
        }
        return 1;
    }

    /// <summary>
    /// Tests whether or not the given input source and method match the ones that are contained in the MultipleInputAssignment
    /// </summary>
    /// <param name="inputSource"></param>
    /// <param name="inputMethod"></param>
    /// <returns></returns>
    public bool MatchesInputMethod(InputSource inputSource, InputMethod inputMethod)
    {
        // Matching uses the method only; the source argument is not checked.
        return inputValues.ContainsKey(inputMethod);
    }

    /// <summary>
    /// Resets the value of this object
    /// </summary>
    public void ResetValues()
    {
        // The keys are copied so values can be written without enumerating the dictionary being
        // changed.
        List<InputMethod> keys = new List<InputMethod>(inputValues.Keys);
        foreach (InputMethod key in keys)
        {
            inputValues[key] = 0;
            oldInputValues[key] = 0;
        }
    }
}
