/*
 * Keeps only the targets for which the mover can find a square next to the other entity. willMove
 * decides who moves: with Target, each target must fit next to the source; otherwise the source
 * must fit next to each target. FindBestSquare asks BoardUtil for the squares adjacent to the
 * target that fit the mover, sorts them by line of sight from the target with BackwardSorting and
 * takes the first one. Only an empty result removes a target.
 */
using System.Collections.Generic;
using System.Linq;
using Core.DataTypes;
using Core.Interface;
using Modules.Effect;
using UnityEngine;

namespace Modules.Behaviours.Conditions
{
    public class HasAdjacentFreeSpaceFilter : BaseBehaviourCondition
    {
        [SerializeField] EBaseEffectTarget willMove;
        public override bool ValidateCondition(IEntity source, List<IEntity> targets)
        {
            if (willMove == EBaseEffectTarget.Target)
            {
                for (int i = targets.Count - 1; i >= 0; i--)
                {
                    if (FindBestSquare(targets[i], source) == SquareId.Invalid)
                    {
                        targets.RemoveAt(i);
                    }
                }
            }
            else
            {
                for (int i = targets.Count - 1; i >= 0; i--)
                {
                    if (FindBestSquare(source, targets[i]) == SquareId.Invalid)
                    {
                        targets.RemoveAt(i);
                    }
                }
            }
            return targets.Count > 0;
        }

        /// <summary>
        /// The chosen square is only compared with SquareId.Invalid by the caller; the sort order
        /// matters for which square is returned, not for whether one exists.
        /// </summary>
        private SquareId FindBestSquare(IEntity mover, IEntity target)
        {
            List<SquareId> squares = BoardUtil.GetSquaresInAdjacentRange(mover, target, true);
            var list = BoardUtil.SortSquaresByLos(target, squares, BoardUtil.BackwardSorting);
            BoardUtil.SquareLos square = list.FirstOrDefault();

            if (square != null)
            {
                return square.squareId;
            }

            return SquareId.Invalid;
        }
    }
}
