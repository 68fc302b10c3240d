using UnityEngine;

/// <summary>
/// Base of the components that receive animation events on an animated object.
/// </summary>
public class GenericSfxVfxEventListener : MonoBehaviour
{
}
