/*
 * Registers two inspector-set flags with GlobalPreferences in Awake. The public constants are the
 * keys they are stored under, so readers must look them up with the same keys.
 */
using UnityEngine;
using UnityEngine.UI;

[LinkedDocumentation("https://docs.example/document/global-preferences")]
public class GlobalPreferencesComponent : MonoBehaviour {

    public const string Vibration = "Vibration";
    public const string UnlockAbilities = "UnlockAbilities";

    [SerializeField]
    [Tooltip("Is Controller Vibration active?")]
    private bool vibrationActive = false;

    [SerializeField]
    [Tooltip("Learn All Abilities?")]
    private bool allAbilitiesUnlocked = true;

    /// <summary>
    /// Runs in Awake, so the values are registered before Start runs on objects in the same scene.
    /// </summary>
    public void Awake() {
        GlobalPreferences.Instance.AddPreference(Vibration, vibrationActive);
        GlobalPreferences.Instance.AddPreference(UnlockAbilities, allAbilitiesUnlocked);
    }
}
