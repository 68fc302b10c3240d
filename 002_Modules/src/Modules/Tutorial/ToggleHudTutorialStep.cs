/*
 * Tutorial step that shows or hides the general and player HUD together according to showHud. It
 * does nothing when no HUD screen is loaded and ends in the same frame.
 */
#region Usings

using System.Collections;
using Core.Enum;
using Core.Interface;
using UnityEngine;
#endregion

namespace Modules.Tutorial
{
    public class ToggleHudTutorialStep : BaseTutorialStep
    {
        #region Serialized Editor Variables
        [SerializeField]
        private bool showHud;
        #endregion
        #region Methods
        public override IEnumerator PlayStep(CompositeTutorialStep cts)
        {
            HudScreen hudScreen = GameEngine.Module<IScreenModule>().GetScreen<HudScreen>(EScreen.Hud);

            if (hudScreen != null)
            {
                hudScreen.ToggleGeneralHud(showHud);
                hudScreen.TogglePlayerHud(showHud);
            }

            yield break;
        }
        #endregion
    }
}
