using UnityEngine;

namespace Modules.Cheat
{
    /// <summary>
    /// Added to the engine object during module initialization, with the module's config: opens or
    /// closes the cheat panel when the toggle key goes down while the alt key is held.
    /// </summary>
    public class CheatPannelToggleListener : MonoBehaviour
    {
        private CheatModuleConfig config;

        public void Init(CheatModuleConfig config)
        {
            this.config = config;
        }

        private void Update()
        {
            if (config != null && Input.GetKey(config.CheatAltKey) && Input.GetKeyDown(config.CheatPanelToggleKey))
            {
                GameEngine.Module<ICheatModule>().ToggleCheatPanel();
            }
        }
    }
}
