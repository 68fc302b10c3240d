/*
 * Holds the single pyramid renderer that traps hide and show as entities occupy their square.
 */
using UnityEngine;

namespace Modules.Traps
{
    public class TrapVisualToggler : MonoBehaviour
    {
        [SerializeField]
        private Renderer pyramidRenderer;

        public void ToggleRenderer(bool isEnabled)
        {
            pyramidRenderer.enabled = isEnabled;
        }
    }
}
