/*
 * Asset holding a rate-game URL, a support mail address and a Steam app id.
 */
using Steamworks;
using UnityEngine;

public class RateGameConfig : ScriptableObject
{
    [SerializeField]
    private string rateAppUrl = string.Empty;

    [SerializeField]
    private string supportMailAddress = string.Empty;

    [SerializeField]
    private string steamAppID = string.Empty;

    /// <summary>
    /// Each read replaces every [STEAM_APP_ID] token in the URL with the configured app id.
    /// </summary>
    public string RateAppUrl { get { return rateAppUrl.Replace("[STEAM_APP_ID]", steamAppID); } }
    public string SupportMailAddress { get { return supportMailAddress; } }
}
