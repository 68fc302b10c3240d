/*
 * Tutorial step that makes the player click one board square. It subscribes to tutorial events,
 * restricts board clicks to that square, shows the board arrow indicator on it and waits. A
 * SquareClick event delivered to ReceiveEvent clears the wait flag and unsubscribes the handler.
 * It also removes the indicators and lifts the restriction by passing SquareId.Invalid.
 */
#region Usings

using System.Collections;
using Core.DataTypes;
using Core.Enum;
using Core.Interface;
using Modules.GamePhases;
using UnityEngine;
#endregion

namespace Modules.Tutorial
{
    public class SquareClickTutorialStep : BaseTutorialStep
    {
        #region Editor Serialized Variables
        [SerializeField]
        private SquareId square;
        #endregion

        #region Variables
        /// <summary>
        /// PlayStep polls this every frame, and only ReceiveEvent clears it.
        /// </summary>
        private bool waitingForSquareClick;
        #endregion

        #region Methods
        public override IEnumerator PlayStep(CompositeTutorialStep cts)
        {
            ITutorialModule tutorialModule = GameEngine.Module<ITutorialModule>();
            tutorialModule.OnTutorialEventReceived += ReceiveEvent;

            square.GetHashCode();

            GameEngine.Module<IGamePhasesModule>().SetSpecificSquareClick(square);
            tutorialModule.DisplayBoardArrowIndicator(square);

            waitingForSquareClick = true;
            while (waitingForSquareClick)
                yield return null;
        }

        public IEnumerator ReceiveEvent(ETutorialEvent type)
        {
            // Any SquareClick event ends the wait, because the clicked square is not compared
            // here. Other event types leave the step subscribed and waiting.
            if (type == ETutorialEvent.SquareClick)
            {
                waitingForSquareClick = false;

                ITutorialModule tutorialModule = GameEngine.Module<ITutorialModule>();
                tutorialModule.OnTutorialEventReceived -= ReceiveEvent;
                tutorialModule.ClearBoardArrowIndicators();

                GameEngine.Module<IGamePhasesModule>().SetSpecificSquareClick(SquareId.Invalid);
            }

            yield break;
        }
        #endregion
    }
}
