/*
 * Registers this renderer's material with the ambience module on Start so its BackgroundColor
 * follows ambience transitions.
 */
using Modules.Ambience;
using UnityEngine;

// ReSharper disable once CheckNamespace
public class RegisterableMaterial : MonoBehaviour
{
    private void Start()
    {
        GameEngine.Module<IAmbienceModule>().RegisterBackground(GetComponent<MeshRenderer>().material);
    }
}
