/*
 * Tutorial step that makes the player press one HUD button. It unblocks the HUD, focuses the
 * button's rect with an optional arrow, starts the button's focus animation and then waits. The
 * wait ends when the tutorial module delivers a ButtonClick event to ReceiveEvent. That handler
 * stops the animation, clears the flag PlayStep polls, unsubscribes itself and removes the focus.
 * If no HUD screen is loaded, the step ends at once without waiting.
 */
#region Usings

using System;
using System.Collections;
using Core.Enum;
using Core.Interface;
using UnityEngine;
#endregion


namespace Modules.Tutorial
{
    public class ButtonClickTutorialStep : BaseTutorialStep
    {
        #region Serialized Editor Variable
        [SerializeField]
        private ETutorialButton button;
        [SerializeField]
        private bool displayArrow;
        #endregion

        #region Enum
        public enum ETutorialButton
        {
            SkipTurn = 0,
            FirstSpell = 1,
            InterruptEncounter = 2,
            Adrenaline = 3
        }
        #endregion

        #region Variables
        /// <summary>
        /// PlayStep polls this every frame, and only ReceiveEvent clears it.
        /// </summary>
        private bool waitingForButtonClick;
        #endregion

        #region Methods
        public override IEnumerator PlayStep(CompositeTutorialStep cts)
        {
            HudScreen hudScreen = GameEngine.Module<IScreenModule>().GetScreen<HudScreen>(EScreen.Hud);

            if (hudScreen != null)
            {
                ITutorialModule tutorialModule = GameEngine.Module<ITutorialModule>();
                hudScreen.ToggleUIBlock(false);

                waitingForButtonClick = true;
                // The handler is subscribed before the wait loop starts, so a ButtonClick event
                // raised from this point on ends the step.
                tutorialModule.OnTutorialEventReceived += ReceiveEvent;

                RectTransform rectT = hudScreen.GetButtonRectTransform(button);

                tutorialModule.FocusOnUiElement(rectT, displayArrow);

                hudScreen.ToggleFocusAnimOnButton(button, true);

                while (waitingForButtonClick)
                    yield return null;

                tutorialModule.UnFocusOnUiElement();
            }
        }

        public IEnumerator ReceiveEvent(ETutorialEvent type)
        {
            // Any ButtonClick event ends the wait, because the event carries no button identity.
            // Other event types leave the step subscribed and waiting.
            if (type == ETutorialEvent.ButtonClick)
            {
                HudScreen hudScreen = GameEngine.Module<IScreenModule>().GetScreen<HudScreen>(EScreen.Hud);
                if(hudScreen != null)
                    hudScreen.ToggleFocusAnimOnButton(button, false);

                waitingForButtonClick = false;

                ITutorialModule tutorialModule = GameEngine.Module<ITutorialModule>();
                tutorialModule.OnTutorialEventReceived -= ReceiveEvent;
                tutorialModule.UnFocusOnUiElement();
            }

            yield break;
        }
        #endregion
    }
}
