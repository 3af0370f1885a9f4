using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Mecanim event trigger.
/// </summary>
public class MecanimEventTrigger : EventTrigger
{
    /// <summary>
    /// The animator to trigger once the specified event occures.
    /// </summary>
    [SerializeField]
    [Tooltip("The animator to trigger once the specified event occures")]
    private Animator animator;

    /// <summary>
    /// List of properties and their attributes that will be changed when the event is triggered.
    /// </summary>
    [SerializeField]
    private List<TriggerParameter> parameters;

    /// <summary>
    /// Stores the parameter types of the animator.
    /// </summary>
    private Dictionary<string, AnimatorControllerParameterType> parameterTypes = new Dictionary<string, AnimatorControllerParameterType>();

    /// <summary>
    /// Run when component is created.
    /// </summary>
    private void Awake()
    {
        // Parameter types are cached once in Awake, so the animator must be assigned and have its
        // controller set by then. A repeated name keeps the last type.
        foreach (var parameter in animator.parameters)
        {
            parameterTypes[parameter.name] = parameter.type;
        }
    }

    /// <summary>
    /// Triggers the attached action.
    /// </summary>
    public override void Action()
    {
        foreach (TriggerParameter parameter in parameters)
        {
            AnimatorControllerParameterType targetParameterType;

            // Names the animator does not have are logged and skipped, and the remaining
            // parameters are still applied.
            if (parameterTypes.TryGetValue(parameter.Name, out targetParameterType))
            {
                switch (targetParameterType)
                {
                    case AnimatorControllerParameterType.Bool:
                        // Values are parsed from text on every call. Text that does not parse
                        // throws, which stops the remaining parameters. float.Parse follows the
                        // current culture's decimal separator.
                        animator.SetBool(parameter.Name, bool.Parse(parameter.Value));
                        break;

                    case AnimatorControllerParameterType.Float:
                        animator.SetFloat(parameter.Name, float.Parse(parameter.Value));
                        break;

                    case AnimatorControllerParameterType.Int:
                        animator.SetInteger(parameter.Name, int.Parse(parameter.Value));
                        break;

                    case AnimatorControllerParameterType.Trigger:
                        // Trigger parameters ignore Value.
                        animator.SetTrigger(parameter.Name);
                        break;
                }
            }
            else
            {
                Debug.LogWarning("Attempt to trigger parameter with name '" + parameter.Name + "' that isn't a parameter in the animation");
            }
        }
    }

    /// <summary>
    /// Structure for storing the name and value of an animation parameter.
    /// </summary>
    [Serializable]
    public struct TriggerParameter
    {
        /// <summary>
        /// Name of the parameter.
        /// </summary>
        public string Name;

        /// <summary>
        /// Value of the parameter.
        /// </summary>
        public string Value;
    }
}
