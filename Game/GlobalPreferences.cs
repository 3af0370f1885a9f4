/*
 * Holds named boolean flags in a persistent-scope LifetimeManager service; reading a name that was
 * never added gives false instead of throwing.
 */
using System.Collections.Generic;
using UnityEngine;

public class GlobalPreferences
{
    private Dictionary<string, bool> prefs = new Dictionary<string, bool>();

    public static GlobalPreferences Instance
    {
        get { return LifetimeManager.Instance.GetService<GlobalPreferences>(LifetimeManager.Scope.Persistent); }
    }

    public void AddPreference(string preferenceName, bool value)
    {
        // Adding the same name twice keeps the last value instead of failing on a duplicate key.
        if(prefs.ContainsKey(preferenceName))
        {
            prefs[preferenceName] = value;
        }
        else
        {
            prefs.Add(preferenceName, value);
        }
    }

    public bool GetPreference(string preferenceName)
    {
        if(prefs.ContainsKey(preferenceName))
        {
            return prefs[preferenceName];
        }
        else
        {
            return false;
        }
    }
}
