using UnityEngine;

namespace Modules.Cheat
{
    /// <summary>
    /// Has no behaviour of its own; it is added to the engine object during module initialization.
    /// </summary>
    public class CheatPannelToggleListener : MonoBehaviour
    {
    }
}
