/*
 * Tutorial step that shuts off player input in one go. It blocks the HUD UI when the HUD screen is
 * loaded, locks board input in the game phases module and sets the general input lock.
 */
#region Usings

using System.Collections;
using Core.Enum;
using Core.Interface;
using Modules.GamePhases;
using UnityEngine;
#endregion


namespace Modules.Tutorial
{
    public class LockAllInputTutorialStep : BaseTutorialStep
    {
        #region Methods
        public override IEnumerator PlayStep(CompositeTutorialStep cts)
        {
            HudScreen hudScreen = GameEngine.Module<IScreenModule>().GetScreen<HudScreen>(EScreen.Hud);

            if (hudScreen != null)
                hudScreen.ToggleUIBlock(true);

            GameEngine.Module<IGamePhasesModule>().ToggleBoardInputLock(true);

            GameEngine.Module<IInputModule>().ToggleInputLock(true);

            yield break;
        }
        #endregion
    }
}
