/*
 * Condition that drops each target whose square offers no available movement square within range,
 * and passes if any target remains; an empty list fails.
 */
using System.Collections.Generic;
using Core.Enum;
using Core.Interface;
using Modules.Board;
using UnityEngine;

namespace Modules.Behaviours.Conditions
{
    public class AvailableLandingSquare : BaseBehaviourCondition
    {
        [SerializeField] private PathfindingRange range;

        private IBoardModule boardModule;

        public override bool ValidateCondition(IEntity source, List<IEntity> targets)
        {
            boardModule = GameEngine.Module<IBoardModule>();

            for (int i = 0; i < targets.Count; i++)
            {
                IEntity target = targets[i];
                var availableLandingZone = boardModule.GetAvailableSquaresForMovement(target,
                    boardModule.GetSquareIdFromEntity(target), range, null, true, true);

                if (availableLandingZone.Count <= 0)
                {
                    // Stepping i back before the removal keeps the next element, which shifts into
                    // slot i, from being skipped.
                    i--;
                    targets.Remove(target);
                }
            }

            return targets.Count > 0;
        }
    }
}
