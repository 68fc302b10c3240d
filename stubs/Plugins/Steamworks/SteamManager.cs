// Stand-in for the Steamworks.NET SteamManager component (the game's gate to Steam, a store and
// sign-in service that is not rebuilt). Steam is never running here: Initialized stays false
// unless a test signs in with its own SignIn call.
using Steamworks;
using UnityEngine;

/// <summary>
/// Holds the signed-in user of the stand-in Steam. Nothing in the game or the Player calls
/// SignIn, SignOut or SetDlcOwned: only tests do, and a test that signs in signs out when it ends.
/// </summary>
public class SteamManager : MonoBehaviour
{
    public static bool Initialized { get; private set; }

    internal static ulong SteamId { get; private set; }

    internal static string PersonaName { get; private set; }

    /// <summary>
    /// Tests only: a Steam client signed in as this user.
    /// </summary>
    public static void SignIn(ulong steamId, string personaName)
    {
        SteamId = steamId;
        PersonaName = personaName;
        Initialized = true;
    }

    /// <summary>
    /// Tests only: Steam closed again; the achievements, leaderboard scores, owned DLC and
    /// unanswered calls of the session are forgotten.
    /// </summary>
    public static void SignOut()
    {
        Initialized = false;
        SteamId = 0;
        PersonaName = null;
        SteamUserStats.Clear();
        SteamApps.Clear();
        SteamAPI.Clear();
    }

    /// <summary>
    /// Tests only: the signed-in user owns (or no longer owns) this DLC.
    /// </summary>
    public static void SetDlcOwned(AppId_t appId, bool owned)
    {
        SteamApps.SetOwned(appId, owned);
    }
}
