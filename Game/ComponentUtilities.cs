using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Utility class for interacting with components.
/// </summary>
public class ComponentUtilities
{
    /// <summary>
    /// Copy component information from one GameObject's component to another.
    /// </summary>
    /// <param name="original">the original component to copy.</param>
    /// <param name="destination">The destination GameObject to add the copied component to.</param>
    /// <returns>The copied altered component.</returns>
    public static Component CopyComponent(Component original, GameObject destination)
    {
        // Only fields are copied, via reflection; properties are not.
        Type type = original.GetType();
        Component copy = destination.AddComponent(type);
        IEnumerable<FieldInfo> fields = type.GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);

        // GetFields misses a base type's private fields, so one base level is added. Inherited
        // public or protected fields are then set twice, and deeper ancestors are not read.
        if (type.BaseType != typeof(MonoBehaviour))
        {
            fields = fields.Concat(type.BaseType.GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance));
        }

        foreach (FieldInfo field in fields)
        {
            // Only fields typed exactly MonoBehaviour on a subclass of EventTrigger are pointed at
            // the destination's matching component. That is null if the destination has none.
            if(field.FieldType == typeof(MonoBehaviour) && original.GetType().IsSubclassOf(typeof(EventTrigger)))
            {
                field.SetValue(copy, destination.GetComponent(((EventTrigger)original).Behaviour.GetType()));
            }
            else
            {
                // Reference-type fields end up shared between the original and the copy.
                field.SetValue(copy, field.GetValue(original));
            }
        }

        return copy;
    }

    /// <summary>
    /// Does nothing if any argument is null. The compiled delegate is not returned, so the handler
    /// cannot be removed later.
    /// </summary>
    public static void AddEventHandler(EventInfo eventInfo, object item, Action action)
    {
        if (eventInfo != null && action != null && item != null)
        {
            var handlerType = eventInfo.EventHandlerType;
            var eventParams = handlerType.GetMethod("Invoke").GetParameters();

            //lambda: (param0, param1, ...) => { action(); }

            var parameters = eventParams.Select(parameter => Expression.Parameter(parameter.ParameterType, parameter.Name)).ToArray();
            // The handler ignores all event arguments and only invokes action.
            var body = Expression.Call(Expression.Constant(action), "Invoke", Type.EmptyTypes);
            var lambda = Expression.Lambda(eventInfo.EventHandlerType, body, parameters);
            var del = lambda.Compile();
            eventInfo.AddEventHandler(item, del);
        }
    }

    /// <summary>
    /// Finds every component of the given type in the active scene, inactive objects included.
    /// </summary>
    public static T[] FindComponentsInScene<T>() where T : Component
    {
        return UnityEngine.SceneManagement.SceneManager.GetActiveScene().GetRootGameObjects()
            .SelectMany(root => root.GetComponentsInChildren<T>(true)).ToArray();
    }
}
