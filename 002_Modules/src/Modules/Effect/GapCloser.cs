/*
 * Moves one party of the effect onto a square next to the other: the entity setting picks the
 * mover, FindBestSquare picks the destination, the board module performs the move, and the mover's
 * position is then set from that square. Nothing moves when the mover is missing or dead, or when
 * no square is found.
 */
namespace Modules.Effect
{
    using System.Collections;
    using UnityEngine;
    using Core.Interface;
    using System.Collections.Generic;
    using System.Linq;
    using Core.DataTypes;
    using System;

    /// <summary>
    /// Moves the entity to the best square adjacent to the other one
    /// </summary>
    /// <seealso cref="Modules.Effect.BaseEffect" />
    public class GapCloser : BaseEffect
    {
        [SerializeField]
        private EBaseEffectTarget entity;

        private IBoardModule boardModule;

        public override IEnumerator PerformEffect(BaseEffectArgs args)
        {
            boardModule = GameEngine.Module<IBoardModule>();

            // The two selections mirror each other, so choosing Target makes the target close on
            // the source.
            IEntity source = entity == EBaseEffectTarget.Source ? args.Source : args.Target;
            IEntity target = entity == EBaseEffectTarget.Source ? args.Target : args.Source;

            if(source != null && !source.IsDead())
            {
                var moveSquare = FindBestSquare(source, target);
                // An Invalid square ends the effect at once, without touching the board or the
                // position.
                if (moveSquare.Equals(SquareId.Invalid))
                {
                    yield break;
                }

                // The board module may return no routine; the square is still applied to the
                // position afterwards.
                Func<IEnumerator> routine = boardModule.MoveEntityToSquare(boardModule.GetSquareIdFromEntity(source), moveSquare, source);
                if (routine != null)
                {
                    yield return routine();
                }

                // The position is snapped after the board move so the visual matches the square.
                source.Position = boardModule.GetPositionFromSquareId(moveSquare);
            }

            yield return null;
        }

        private SquareId FindBestSquare(IEntity mover, IEntity target)
        {
            // Candidates come from BoardUtil's adjacent-range query for mover and target; they are
            // ranked by line of sight with BackwardSorting and the first one wins, or
            // SquareId.Invalid is returned when there are none.
            List<SquareId> adjacentSquares = BoardUtil.GetSquaresInAdjacentRange(mover, target);

            IOrderedEnumerable<BoardUtil.SquareLos> squaresSortedBySecondaryValidity =
                BoardUtil.SortSquaresByLos(target, adjacentSquares, BoardUtil.BackwardSorting);

            var bestSquares = squaresSortedBySecondaryValidity.FirstOrDefault();

            if (bestSquares != null)
            {
                return bestSquares.squareId;
            }
            
            return SquareId.Invalid;
        }
    }
}
