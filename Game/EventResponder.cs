using System;
using UnityEngine;

/// <summary>
/// Base of the data-driven event responses. A responder asset is cloned for each owner
/// (EventResponseWrapper.Clone), given the GameObject it acts on, and HandleEvent is called with
/// the event's arguments. Name, MenuPath and GetHandledType describe it to the editor.
/// </summary>
public abstract class EventResponder : ScriptableObject
{
    /// <summary>
    /// The name shown for this responder.
    /// </summary>
    public abstract string Name { get; }

    /// <summary>
    /// The menu group this responder is listed under (see EventEditorPaths). The root by default.
    /// </summary>
    public virtual string MenuPath
    {
        get { return string.Empty; }
    }

    /// <summary>
    /// The object this responder acts on.
    /// </summary>
    public GameObject GameObject { get; set; }

    /// <summary>
    /// The id of the owner this clone was made for.
    /// </summary>
    public int Owner { get; set; }

    /// <summary>
    /// Responds to one event. The base responder does nothing.
    /// </summary>
    public virtual void HandleEvent(object sender, GenericEventArguments args)
    {
    }

    /// <summary>
    /// The argument type this responder needs (GenericEventArguments when it reads none).
    /// </summary>
    public abstract Type GetHandledType();

    /// <summary>
    /// Returns args as T, or throws when the event carries another kind of arguments.
    /// </summary>
    protected T CastArguments<T>(GenericEventArguments args) where T : GenericEventArguments
    {
        T castArgs = args as T;
        if (castArgs == null)
        {
            string given = args == null ? "null" : args.GetType().Name;
            throw new ArgumentException(Name + " needs " + typeof(T).Name + " but was given " + given);
        }

        return castArgs;
    }
}
