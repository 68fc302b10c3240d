/*
 * Asset holding the cheat panel prefab and its key bindings: toggle key C and held key LeftAlt by
 * default.
 */
using UnityEngine;

namespace Modules.Cheat
{
    public class CheatModuleConfig : ScriptableObject
    {
        [SerializeField] private GameObject cheatPanelPrefab;
        public GameObject CheatPanelPrefab => cheatPanelPrefab;

        [SerializeField] private KeyCode cheatPanelToggleKey = KeyCode.C;
        public KeyCode CheatPanelToggleKey => cheatPanelToggleKey;

        [SerializeField] private KeyCode cheatAltKey = KeyCode.LeftAlt;
        public KeyCode CheatAltKey => cheatAltKey; 
    }
}
