// Stand-in for the Steamworks.NET SteamUser, SteamFriends and SteamApps (Steam, a store and
// sign-in service, is not rebuilt): they answer for the user a test signed in through
// SteamManager.SignIn; no DLC is owned unless a test says so.
using System.Collections.Generic;
using UnityEngine;

namespace Steamworks
{
    public static class SteamUser
    {
        /// <summary>
        /// Id 0 when nobody is signed in.
        /// </summary>
        public static CSteamID GetSteamID()
        {
            return new CSteamID(SteamManager.SteamId);
        }
    }

    public static class SteamFriends
    {
        /// <summary>
        /// Empty when nobody is signed in.
        /// </summary>
        public static string GetPersonaName()
        {
            return SteamManager.PersonaName ?? string.Empty;
        }

        /// <summary>
        /// There is no overlay: the page is logged and not opened.
        /// </summary>
        public static void ActivateGameOverlayToWebPage(string pchURL)
        {
            Debug.Log("SteamFriends: overlay web page " + pchURL);
        }
    }

    public static class SteamApps
    {
        private static readonly HashSet<uint> ownedDlc = new HashSet<uint>();

        /// <summary>
        /// False unless Steam is initialized and a test's own SteamManager.SetDlcOwned said the
        /// DLC is owned.
        /// </summary>
        public static bool BIsDlcInstalled(AppId_t appID)
        {
            return SteamManager.Initialized && ownedDlc.Contains(appID.m_AppId);
        }

        internal static void SetOwned(AppId_t appId, bool owned)
        {
            if (owned)
                ownedDlc.Add(appId.m_AppId);
            else
                ownedDlc.Remove(appId.m_AppId);
        }

        internal static void Clear()
        {
            ownedDlc.Clear();
        }
    }
}
