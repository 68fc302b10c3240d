/*
 * Tutorial step that sets the HUD's UI block to isBlocked when the HUD screen is loaded and
 * otherwise does nothing. ButtonClickTutorialStep and LockAllInputTutorialStep drive the same
 * block.
 */
#region Usings

using System.Collections;
using Core.Enum;
using Core.Interface;
using UnityEngine;
#endregion

namespace Modules.Tutorial
{
    public class ToggleUiBlockTutorialStep : BaseTutorialStep
    {
        [SerializeField]
        private bool isBlocked;

        public override IEnumerator PlayStep(CompositeTutorialStep cts)
        {
            HudScreen hudScreen = GameEngine.Module<IScreenModule>().GetScreen<HudScreen>(EScreen.Hud);

            if (hudScreen != null)
                hudScreen.ToggleUIBlock(isBlocked);

            yield break;
        }
    }
}
