/*
 * Keeps each target that has an entity of the configured type within the 3x3 block around its
 * square. Only the single square returned by GetSquareIdFromEntity is scanned, not every square
 * the target owns. Off-board coordinates are skipped through SquareExist. The method returns
 * whether any target is left.
 */
using System.Collections.Generic;
using Core.DataTypes;
using Core.Enum;
using Core.Interface;
using Modules.Board;
using UnityEngine;

namespace Modules.Behaviours.Conditions
{
    public class TargetAdjacentToEntityTypeFilter : BaseBehaviourCondition
    {
        [SerializeField] EEntityType type;

        public override bool ValidateCondition(IEntity source, List<IEntity> targets)
        {
            for (int i = targets.Count - 1; i >= 0; i--)
            {
                if (!IsNearEntityType(targets[i]))
                {
                    targets.RemoveAt(i);
                }
            }
            return targets.Count > 0;
        }

        private bool IsNearEntityType(IEntity target)
        {
            IBoardModule boardModule = GameEngine.Module<IBoardModule>();
            SquareId pos = boardModule.GetSquareIdFromEntity(target);

            var validations = new List<TargetValidation>
            {
                new TargetValidation(type)
            };

            // A target at (4,7) scans x from 3 to 5 and y from 6 to 8, its own square included.
            for (int x = pos.x - 1; x <= pos.x + 1; ++x)
            {
                for (int y = pos.y - 1; y <= pos.y + 1; ++y)
                {
                    SquareId squareId = new SquareId(x, y);
                    if (boardModule.SquareExist(squareId) && boardModule.GetEntityOnSquare(squareId, validations, null).Count > 0)
                    {
                        return true;
                    }
                }
            }
            return false;
        }
    }
}
