/*
 * Exploration driven by the player: the square selector is activated, and each clicked square is
 * explored in a random direction unless a tile is still being created. Its base entry call also
 * starts ExplorationPhase's own automatic StartPhase.
 */
using Core.DataTypes;
using Core.Enum;
using Core.Interface;
using System.Collections;

namespace Modules.GamePhases
{
    public class FreeExplorationPhase : ExplorationPhase
    {
        public FreeExplorationPhase(IGamePhasesModule gamePhasesModule) : base(gamePhasesModule)
        {
        }
        public override IEnumerator EnterPhase()
        {
            yield return base.EnterPhase();
            GameEngine.CoroutineRunner.Invoke(StartPhase());
        }

        IEnumerator StartPhase()
        {
            gamePhasesModule.ActivateSquareSelector();
            yield return null;
        }

        public override IEnumerator ExitPhase()
        {
            yield return base.ExitPhase();
        }

        public override void SquareClick(SquareId squareId)
        {
            if (!isTileCreationInProgress)
            {
                // The result is ignored, so a square with no explorable direction simply does
                // nothing.
                ExploreRandomDirection(squareId);
            }
        }
    }
}
