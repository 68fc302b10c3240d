// Stand-in for the RedShell attribution plugin (a service, not rebuilt): each call logs what it
// was given and does nothing else.
using UnityEngine;

namespace RedShellUnity
{
    public static class RedShell
    {
        public static void SetVerboseLogs(bool verbose)
        {
            Debug.Log("RedShell: SetVerboseLogs " + verbose);
        }

        public static void SetApiKey(string apiKey)
        {
            Debug.Log("RedShell: SetApiKey " + apiKey);
        }

        public static void SetUserId(string userId)
        {
            Debug.Log("RedShell: SetUserId " + userId);
        }

        public static void MarkConversion()
        {
            Debug.Log("RedShell: MarkConversion");
        }
    }
}
