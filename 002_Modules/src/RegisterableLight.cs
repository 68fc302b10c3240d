/*
 * Registers this object's Light with the ambience module on Start so transitions recolour it, and
 * unregisters it when Dispose is called.
 */
using Modules.Ambience;
using UnityEngine;

// ReSharper disable once CheckNamespace
public class RegisterableLight : MonoBehaviour, System.IDisposable
{
    private void Start()
    {
        GameEngine.Module<IAmbienceModule>().RegisterLight(GetComponent<Light>());
    }

    public void Dispose()
    {
        GameEngine.Module<IAmbienceModule>().UnregisterLight(GetComponent<Light>());
    }
}
