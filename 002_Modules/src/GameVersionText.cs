/*
 * Waits frame by frame until GameEngine.Version converts to a non-null string and
 * AssetbundleVersion is set, then writes "version(versionName)" into the Text on the same object.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public class GameVersionText : MonoBehaviour
{
    private IEnumerator Start()
    {
        var gameVersion = (string)GameEngine.Version;
        // A default GameVersion converts to null, which is how this loop knows the engine has not
        // set the version yet.
        while (gameVersion == null)
        {
            gameVersion = (string)GameEngine.Version;
            yield return null;
        }

        // The asset bundle version is set in the same step as Version, but it is still polled on
        // its own before use.
        while (GameEngine.AssetbundleVersion == null)
        {
            yield return null;
        }

        GetComponent<Text>().text = $"{gameVersion}({GameEngine.AssetbundleVersion.VersionName})";
    }
}
