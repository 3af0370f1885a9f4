using System.Collections.Generic;
using UnityEngine;
using System;

/// <summary>
/// Parameterless and object listeners are kept separately. Broadcast calls every parameterless
/// listener first, in the order added.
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
        for (int i = 0; i < listeners.Count; i++)
        {
            // Each call is wrapped so that a throwing listener is logged and the rest still run.
            try
            {
                listeners[i].Invoke();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }
        
        for (int i = 0; i < objectListeners.Count; i++)
        {
            try
            {
                objectListeners[i].Invoke(data);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }
    }
}
