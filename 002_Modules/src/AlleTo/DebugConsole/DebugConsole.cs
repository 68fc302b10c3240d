using UnityEngine;

namespace AlleTo.DebugConsole
{
    /// <summary>
    /// Base of the in-game debug console; a subclass decides when Activate opens it.
    /// </summary>
    public class DebugConsole : MonoBehaviour
    {
        protected void Activate()
        {
            Debug.Log("DebugConsole: activated");
        }
    }
}
