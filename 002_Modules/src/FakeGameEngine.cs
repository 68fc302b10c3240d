/*
 * Loads the text asset named appconfig from Resources and builds an AppConfig from its text,
 * throwing if the asset is not found.
 */
using System.Reflection;
using Core.Config;
using UnityEngine;

public class FakeGameEngine : MonoBehaviour
{
    private GameEngine gameEngine;

    private void Awake()
    {
    }

    private IConfig GetEffectiveConfig()
    {
        IConfig result;
        TextAsset res = Resources.Load<TextAsset>("appconfig");
        if (res)
        {
            result = new AppConfig(res.text);
        }
        else
        {
            throw new System.Exception("Missing appconfig file");
        }

        return result;
    }
}
