using System;
using System.Reflection;
using Steamworks;
using UnityEngine;

/// <summary>
/// The game's wrapper of the Steam client: the user's id and language, the Steam Cloud save copy
/// and achievements. The client is started once, when the wrapper is created. Every call goes to
/// the client; when it is not running, the client throws InvalidOperationException and the
/// wrapper takes the offline answer (no language, no cloud copy, nothing marked), except for
/// SteamId, whose callers handle the exception.
/// </summary>
public class SteamUtils
{
    public SteamUtils()
    {
        if (SteamAPI.Init())
        {
            // Stats must be fetched before achievements can be set.
            SteamUserStats.RequestCurrentStats();
            LifetimeManager.Instance.IntervalCallback(0.1f, SteamAPI.RunCallbacks);
        }
        else
        {
            Debug.Log("Steam is not running, playing offline");
        }
    }

    public static SteamUtils Instance
    {
        get
        {
            return LifetimeManager.Instance.GetService<SteamUtils>(LifetimeManager.Scope.Persistent);
        }
    }

    /// <summary>
    /// The Steam user's id, or an empty string for an unknown (zero) id. Throws
    /// InvalidOperationException when Steam is not running.
    /// </summary>
    public string SteamId
    {
        get
        {
            CSteamID id = SteamUser.GetSteamID();
            return id.m_SteamID == 0 ? string.Empty : id.m_SteamID.ToString();
        }
    }

    /// <summary>
    /// The game's language chosen in Steam, e.g. "english", or an empty string when Steam is not
    /// running.
    /// </summary>
    public string GetLanguage()
    {
        try
        {
            return SteamApps.GetCurrentGameLanguage() ?? string.Empty;
        }
        catch (InvalidOperationException)
        {
            return string.Empty;
        }
    }

    /// <summary>
    /// The contents of a Steam Cloud file, or null when there is no such file or Steam is not
    /// running.
    /// </summary>
    public byte[] LoadSteamCloudFile(string fileName)
    {
        try
        {
            if (!SteamRemoteStorage.FileExists(fileName))
            {
                return null;
            }
            int size = SteamRemoteStorage.GetFileSize(fileName);
            byte[] data = new byte[size];
            int read = SteamRemoteStorage.FileRead(fileName, data, size);
            if (read != size)
            {
                Debug.LogWarning("Could not read Steam Cloud file " + fileName);
                return null;
            }
            return data;
        }
        catch (InvalidOperationException)
        {
            return null;
        }
    }

    /// <summary>
    /// Writes a Steam Cloud file. Nothing is written when Steam is not running. May be called from
    /// a worker thread.
    /// </summary>
    public void SaveSteamCloudFile(string fileName, byte[] data)
    {
        try
        {
            if (!SteamRemoteStorage.FileWrite(fileName, data, data.Length))
            {
                Debug.LogWarning("Could not write Steam Cloud file " + fileName);
            }
        }
        catch (InvalidOperationException)
        {
        }
    }

    /// <summary>
    /// Unlocks the achievement on Steam under the name its <see cref="AchievementNameAttribute"/>
    /// gives, and stores it at once.
    /// </summary>
    public void MarkAchievement(Achievement achievement)
    {
        string achievementName = GetAchievementName(achievement);
        try
        {
            SteamUserStats.SetAchievement(achievementName);
            SteamUserStats.StoreStats();
            Debug.Log("Achievement marked: " + achievementName);
        }
        catch (InvalidOperationException)
        {
            Debug.Log("Achievement " + achievementName + " not marked, Steam is not running");
        }
    }

    /// <summary>
    /// The platform name of an achievement, read from its enum member's attribute. A member
    /// without one goes by its enum name.
    /// </summary>
    private static string GetAchievementName(Achievement achievement)
    {
        FieldInfo field = typeof(Achievement).GetField(achievement.ToString());
        AchievementNameAttribute attribute = field == null ? null : (AchievementNameAttribute)Attribute.GetCustomAttribute(field, typeof(AchievementNameAttribute));
        return attribute == null ? achievement.ToString() : attribute.Name;
    }
}
