/*
 * Keeps targets only while the source stands next to an entity of the configured type. The target
 * passed to IsNearEntityType is not used in the test, so every target gets the same answer and the
 * list is either kept whole or emptied. The check scans the 3x3 block around every square the
 * source owns, which covers entities that occupy more than one square.
 */
using System.Collections.Generic;
using Core.Enum;
using Core.Interface;
using Core.DataTypes;
using Modules.Board;
using UnityEngine;

namespace Modules.Behaviours.Conditions
{
    public class SourceAdjacentToEntityTypeFilter : BaseBehaviourCondition
    {
        [SerializeField] EEntityType type;

        public override bool ValidateCondition(IEntity source, List<IEntity> targets)
        {
            for (int i = targets.Count - 1; i >= 0; i--)
            {
                if (!IsNearEntityType(source, targets[i]))
                {
                    targets.RemoveAt(i);
                }
            }
            return targets.Count > 0;
        }

        private bool IsNearEntityType(IEntity source, IEntity target)
        {
            IBoardModule boardModule = GameEngine.Module<IBoardModule>();
            SquareId pos = boardModule.GetSquareIdFromEntity(source);
            // All squares owned by the source are used, not just its anchor square, so contact
            // from any edge of a large entity counts.
            List<SquareId> squaresOwned = PathfindingUtil.GetEntityOwnedSquares(source, pos);

            var validations = new List<TargetValidation>
            {
                new TargetValidation(type)
            };

            foreach (var square in squaresOwned)
            {
                // Each 3x3 block includes the owned square itself. For a square at (4,7), x runs
                // 3..5 and y runs 6..8.
                for (int x = square.x - 1; x <= square.x + 1; ++x)
                {
                    for (int y = square.y - 1; y <= square.y + 1; ++y)
                    {
                        SquareId squareId = new SquareId(x, y);
                        // SquareExist is checked first, so off-board coordinates at the board's
                        // edges are never queried for entities.
                        if (boardModule.SquareExist(squareId) && boardModule.GetEntityOnSquare(squareId, validations, null).Count > 0)
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }
    }
}
