/*
 * Holds the sprite set for Switch controller prompts as one asset loaded by name from Resources.
 * It exposes a sprite per controller type and per-action sprites grouped in ControlSet values.
 * Alternate control sets are kept in two named lists and looked up by the ToString name of a
 * remapping enum value.
 */
using System.Collections.Generic;
using UnityEngine;

public class SwitchControlPrompts : ScriptableObject {

    [System.Serializable]
    public struct ControlSet {
        public Sprite Move;
        public Sprite Jump;
        public Sprite Trampoline;
        public Sprite Merge;
        public Sprite Aim;

        /// <summary>
        /// Matching ignores case because the action is lowered first. "swing" shares the Move
        /// sprite, any unknown name gives null, and a null action throws on ToLower.
        /// </summary>
        public Sprite GetSprite(string action) {
            switch (action.ToLower()) {
                case "swing":    
                case "move":
                    return this.Move;
                case "jump":     
                    return this.Jump;
                case "trampoline":
                    return this.Trampoline;
                case "merge":
                    return this.Merge;
                case "aim":
                    return this.Aim;
                default:
                    return null;
            }
        }
    }
    [System.Serializable]
    private struct AltControlSchemeSet {
        public string Name;
        public ControlSet ControlSet;
    }

    /// <summary>
    /// Cached asset, filled on first access to Instance.
    /// </summary>
    private static SwitchControlPrompts instance;

    [SerializeField] private Sprite handheld;
    [SerializeField] private Sprite duelJoycon;
    [SerializeField] private Sprite proController;
    [SerializeField] private Sprite leftJoycon;
    [SerializeField] private Sprite rightJoycon;

    [SerializeField] private ControlSet singlePlayerOneBlobControls;
    [SerializeField] private ControlSet joyConControls;

    [SerializeField] private List<AltControlSchemeSet> altJoyConControlSchemes;
    [SerializeField] private List<AltControlSchemeSet> altFullControlSchemes;

    /// <summary>
    /// Loads the asset named "SwitchControlPrompts" from a Resources folder the first time. If no
    /// such asset exists the result is null, and the load is tried again on the next access.
    /// </summary>
    public static SwitchControlPrompts Instance {
        get {
            if (instance == null) {
                instance = Resources.Load<SwitchControlPrompts>("SwitchControlPrompts");
            }
            return instance;
        }
    }
    
    public Sprite Handheld {
        get {
            return this.handheld;
        }
    }
    public Sprite DuelJoycon {
        get {
            return this.duelJoycon;
        }
    }
    public Sprite ProController {
        get {
            return this.proController;
        }
    }
    public Sprite LeftJoycon {
        get {
            return this.leftJoycon;
        }
    }
    public Sprite RightJoycon {
        get {
            return this.rightJoycon;
        }
    }
    public ControlSet SinglePlayerOneBlobControls {
        get {
            return this.singlePlayerOneBlobControls;
        }
    }
    public ControlSet JoyConControls {
        get {
            return this.joyConControls;
        }
    }

    /// <summary>
    /// Searches the list in order and returns the first entry whose Name equals remap.ToString()
    /// exactly, with case counting. It throws InvalidOperationException when no entry matches, so
    /// every enum value in use needs an entry.
    /// </summary>
    public ControlSet GetAltJoyConScheme(SwitchRemappingTwoPlayerJoycon remap) {
        foreach (AltControlSchemeSet set in this.altJoyConControlSchemes) {
            if (set.Name == remap.ToString()) {
                return set.ControlSet;
            }
        }
        throw new System.InvalidOperationException("Could not find alt control scheme for remap: " + remap.ToString());
    }

    /// <summary>
    /// Works like GetAltJoyConScheme, but searches the full-controller list and is keyed by the
    /// other remapping enum.
    /// </summary>
    public ControlSet GetAltFullScheme(SwitchRemappingTwoPlayerFull remap) {
        foreach (AltControlSchemeSet set in this.altFullControlSchemes) {
            if (set.Name == remap.ToString()) {
                return set.ControlSet;
            }
        }
        throw new System.InvalidOperationException("Could not find alt control scheme for remap: " + remap.ToString());
    }
}
