// Stand-in for Steamworks.NET (the Steam client API): the client is not running here, so Init fails and every other call throws.
using System;

namespace Steamworks
{
    public struct CSteamID
    {
        public ulong m_SteamID;

        public CSteamID(ulong id)
        {
            m_SteamID = id;
        }

        public override string ToString()
        {
            return m_SteamID.ToString();
        }
    }

    public static class SteamAPI
    {
        /// <summary>
        /// Always false in this stub; in Steamworks.NET it returns true once the API starts against
        /// a running Steam client.
        /// </summary>
        public static bool Init()
        {
            return false;
        }

        public static bool IsSteamRunning()
        {
            return false;
        }

        /// <summary>
        /// Does nothing here; Steamworks.NET dispatches pending Steam callbacks to their handlers.
        /// </summary>
        public static void RunCallbacks()
        {
        }

        public static void Shutdown()
        {
        }

        internal static Exception NotRunning()
        {
            return new InvalidOperationException("Steam is not running");
        }
    }

    public static class SteamUser
    {
        public static CSteamID GetSteamID()
        {
            throw SteamAPI.NotRunning();
        }
    }

    public static class SteamApps
    {
        public static string GetCurrentGameLanguage()
        {
            throw SteamAPI.NotRunning();
        }
    }

    public static class SteamRemoteStorage
    {
        public static bool FileExists(string pchFile)
        {
            throw SteamAPI.NotRunning();
        }

        public static int GetFileSize(string pchFile)
        {
            throw SteamAPI.NotRunning();
        }

        public static int FileRead(string pchFile, byte[] pvData, int cubDataToRead)
        {
            throw SteamAPI.NotRunning();
        }

        public static bool FileWrite(string pchFile, byte[] pvData, int cubData)
        {
            throw SteamAPI.NotRunning();
        }
    }

    public static class SteamUserStats
    {
        public static bool RequestCurrentStats()
        {
            throw SteamAPI.NotRunning();
        }

        public static bool SetAchievement(string pchName)
        {
            throw SteamAPI.NotRunning();
        }

        public static bool StoreStats()
        {
            throw SteamAPI.NotRunning();
        }
    }
}
