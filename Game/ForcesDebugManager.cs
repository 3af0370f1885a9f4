using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// This class will keep track of player forces for displaying the data on the debug UI
/// Use this class rather than <see cref="DebugUIManager"/> directly, as the Debug UI may be disabled 
/// </summary>
[LinkedDocumentation("https://docs.example/forces-debug-manager")]
public class ForcesDebugManager : MonoBehaviour
{
    /// <summary>
    /// One on-screen row per force name. It stays red while submissions keep arriving within
    /// ACTIVE_FORCE_THRESHOLD, then turns grey and counts down its lifetime.
    /// </summary>
    private class ForceDebugVariable
    {
        public DebugUIVariable variable;
        public bool active;
        public float lifetime;
        public float lastUpdated;
    }


    /// <summary>
    /// Seconds a grey, inactive force stays listed before it is removed. With 2 and 0.3, a force
    /// last submitted at t=10 turns grey just after t=10.3 and disappears around t=12.3.
    /// </summary>
    private const float UNACTIVE_FORCE_LIFETIME = 2f;
    private const float ACTIVE_FORCE_THRESHOLD = 0.3f;    //How often a force must be submitted before it is detected as active, in seconds

    private PlayerData player;
    private string debugColumnName;

    private readonly Color ACTIVE_FORCE_COLOUR = Color.red;
    private readonly Color UNACTIVE_FORCE_COLOUR = Color.gray;

    private Dictionary<string, ForceDebugVariable> forceVariables = new Dictionary<string, ForceDebugVariable>();     //Name, Variable
    private List<string> removeList = new List<string>();   //Used to keep track of entries to remove

    /// <summary>
    /// Register a force to be displayed on screen
    /// </summary>
    public void RegisterForce(Vector2 force, string mode, string name)
    {
        // Returning here means nothing touches DebugUIManager.Instance while the debug info is
        // hidden.
        if (!DebugUIManager.ShowDebugInfo)
            return;

        //If this force debug variable is already being tracked
        if (forceVariables.ContainsKey(name))
        {
            var data = forceVariables[name];
            data.lastUpdated = Time.time;
            data.active = true;
            data.variable.Variable = force.ToString() + " - " + mode;
            data.variable.Colour = ACTIVE_FORCE_COLOUR;
            // Resubmitting resets the countdown, so an entry that had gone grey turns red again.
            data.lifetime = UNACTIVE_FORCE_LIFETIME;
        }
        //Adding new variable to track and display
        else
        {
            var newVariable = new ForceDebugVariable();
            // The duration is infinite because removal is done by this class through
            // RemoveVariable.
            newVariable.variable = DebugUIManager.Instance.AddVariable(force.ToString() + " - " + mode, name, debugColumnName, float.PositiveInfinity, ACTIVE_FORCE_COLOUR);
            newVariable.active = true;
            newVariable.lastUpdated = Time.time;
            newVariable.lifetime = UNACTIVE_FORCE_LIFETIME;

            forceVariables[name] = newVariable;
        }
    }

    private void Start()
    {
        player = PlayerInfo.Instance.GetPlayerData(gameObject);
        debugColumnName = string.Format("{0} - forces", player.GameObject.name);
    }

    private void Update()
    {
        if (DebugUIManager.ShowDebugInfo == false)
            return;

        //Loop through all existing debug ui variables
        foreach (var entry in forceVariables)
        {
            var debugVar = entry.Value;

            //If this variable is not active
            if (debugVar.active == false)
            {
                //Start lifetime countdown
                debugVar.lifetime -= Time.deltaTime;

                //When lifetime has expired, mark this debug ui variable as no longer needed
                if (debugVar.lifetime <= 0)
                    removeList.Add(entry.Key);
            }
            else if (Time.time - debugVar.lastUpdated > ACTIVE_FORCE_THRESHOLD)
            {
                //Set this force to be inactive
                debugVar.active = false;
                debugVar.variable.Colour = UNACTIVE_FORCE_COLOUR;
            }
        }

        //Remove all debug ui variables that are no longer needed
        foreach (var name in removeList)
        {
            // Removal happens in this second loop because changing a Dictionary while enumerating
            // it throws.
            forceVariables[name].variable.RemoveVariable();
            forceVariables.Remove(name);
        }
        // The list is reused every frame rather than reallocated.
        removeList.Clear();
    }
}
