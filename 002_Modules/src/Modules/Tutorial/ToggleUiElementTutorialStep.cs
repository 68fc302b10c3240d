/*
 * Tutorial step that toggles one HUD panel, chosen by the serialized HudPanel value, when the HUD
 * screen is loaded, and finishes in the same frame. Only the panel is passed to ToggleUiElement,
 * so whether the panel appears or disappears is decided by the HUD screen.
 */
#region Usings

using System.Collections;
using Core.Enum;
using Core.Interface;
using UnityEngine;
#endregion

namespace Modules.Tutorial
{
    public class ToggleUiElementTutorialStep : BaseTutorialStep
    {
        #region Editor Serialized Variables
        [SerializeField]
        private HudPanel panel;
        #endregion

        #region Enum
        /// <summary>
        /// These are the panel choices handed to the HUD screen. None is the value an unset field
        /// holds.
        /// </summary>
        public enum HudPanel
        {
            None = 0,
            InitiativeTimeline = 1,
            PowerSelector = 2,
            Stats = 3,
            CombatLog = 4,
            Adrenaline = 5,
            Objective = 6
        }
        #endregion

        #region Methods
        public override IEnumerator PlayStep(CompositeTutorialStep cts)
        {
            HudScreen hudScreen = GameEngine.Module<IScreenModule>().GetScreen<HudScreen>(EScreen.Hud);

            if (hudScreen != null)
                hudScreen.ToggleUiElement(panel);
           
            yield break;
        }
        #endregion
    }
}
