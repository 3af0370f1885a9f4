using System.Collections.Generic;
using UnityEngine;
using System;

/// <summary>
/// Parameterless and object listeners are kept separately. Broadcast calls every parameterless
/// listener first, in the order added; those added or removed while it runs take effect afterwards.
/// </summary>
public class EventBroadcaster
{
    private List<Action> listeners = new List<Action>();
    private List<Action<object>> objectListeners = new List<Action<object>>();

    public void AddListener(Action listener) { listeners.Add(listener); }
    public void AddListener(Action<object> listener) { objectListeners.Add(listener); }
    /// <summary>
    /// Removes only the first matching delegate, so a listener added twice stays registered once.
    /// </summary>
    public void RemoveListener(Action listener) { listeners.Remove(listener); }
    public void RemoveListener(Action<object> listener) { objectListeners.Remove(listener); }
    public void ClearListeners() { listeners.Clear(); objectListeners.Clear(); }

    public int TotalListeners
    {
        get { return listeners.Count + objectListeners.Count; }
    }

	/// <summary>
	/// Broadcasts to all listeners.
	/// </summary>
	/// <param name="data">Data</param>
    public void Broadcast(object data = null)
    {
        Action[] currentListeners = listeners.ToArray();
        for (int i = 0; i < currentListeners.Length; i++)
        {
            // Each call is wrapped so that a throwing listener is logged and the rest still run.
            try
            {
                currentListeners[i].Invoke();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }
        
        Action<object>[] currentObjectListeners = objectListeners.ToArray();
        for (int i = 0; i < currentObjectListeners.Length; i++)
        {
            try
            {
                currentObjectListeners[i].Invoke(data);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }
    }
}
