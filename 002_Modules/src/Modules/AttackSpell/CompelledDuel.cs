/*
 * Narrows a hero's in-range candidates to enemies that could engage the hero: a candidate is kept
 * when the board finds a path bringing it within one square of the hero, or when it already
 * occupies a square adjacent to the hero. The candidate list is filtered in place and the same
 * list is returned.
 */
using UnityEngine;
using System.Collections.Generic;
using Core.Interface;
using Modules.Character;
using Core.DataTypes;
using Modules.Board;
using System.Linq;
using Core.Enum;

namespace Modules.AttackSpell
{

    public class CompelledDuel : HeroAttackSpell
    {
        public override List<IEntity> GetAvailableTargets(BaseHero hero, List<IEntity> targetInDefaultRange)
        {
            IBoardModule boardModule = GameEngine.Module<IBoardModule>();
            // Squares one step around the hero's square, used below to tell already-adjacent
            // candidates from unreachable ones.
            var adjacentSquares = BoardUtil.GetSquaresInAdjacentRange(hero, new PathfindingRange(1, EDistanceUnit.Square), new List<SquareId> { boardModule.GetSquareIdFromEntity(hero) }, false);
            List<IEntity> invalidTargets = new List<IEntity>();
            TargetValidation enemyValidation = new TargetValidation(EEntitySide.Enemy);

            foreach (var target in targetInDefaultRange)
            {
                var movePath = ComputeMovePath(target, hero,
                    new List<TargetValidation>() { enemyValidation },
                    new PathfindingRange(1, EDistanceUnit.Square),
                    new PathfindingRange(1, EDistanceUnit.Square));

                // An empty path means either the candidate already reaches the hero from where it
                // stands or no reachable square exists; the adjacency test separates the two.
                if (movePath.Count == 0)
                {
                    var ownedSquareIds = PathfindingUtil.GetEntityOwnedSquares(target,
                        boardModule.GetSquareIdFromEntity(target));

                    bool isAdjacent = false;

                    foreach (var squareId in ownedSquareIds)
                    {
                        if (adjacentSquares.Contains(squareId))
                        {
                            isAdjacent = true;
                        }
                    }

                    if (!isAdjacent)
                    {
                        invalidTargets.Add(target);
                    }
                }
            }


            // Removal happens after the scan so the list is not changed while it is being
            // enumerated.
            foreach (var invalidTarget in invalidTargets)
            {
                targetInDefaultRange.Remove(invalidTarget);
            }
            return targetInDefaultRange;
        }
        /// <summary>
        /// Asks the board, with the candidate's speed and filters, for positions from which it
        /// could target the hero at a range of one square. Returns an empty path when the hero is
        /// already targetable from the candidate's current square or no entry names the hero,
        /// otherwise the path to the first matching entry's TargetedFrom square.
        /// </summary>
        private List<SquareId> ComputeMovePath(IEntity source, IEntity target, List<TargetValidation> validations, PathfindingRange minRange, PathfindingRange maxRange)
        {
            var boardModule = GameEngine.Module<IBoardModule>();
            var sourceSquareId = boardModule.GetSquareIdFromEntity(source);
            var path = new List<SquareId>();
            PathfindingTarget moveOrigin = null;

            var knight = source;
            var targets = new List<PathfindingTarget>();

            // Each pass builds the same arguments carrying the whole validation list, so one
            // validation gives one query and more would add duplicate entries.
            foreach (var v in validations)
            {
                var args = new PathfindingTargetArgs()
                {
                    moveRange = knight.Speed,
                    origin = sourceSquareId,
                    source = source,
                    targetMinRange = minRange,
                    targetMaxRange = maxRange,
                    targetValidations = validations,
                    moveFilter = knight.MoveFilter,
                    targetFilter = knight.RangeFilter
                };
                targets.AddRange(boardModule.GetTargets(args, true, true));
            }

            PathfindingTarget targetInvalid = targets.FirstOrDefault(p => p.Entity.Equals(target)
                                                        && p.TargetedFrom == sourceSquareId);
            if (targetInvalid != null)
            {
                return new List<SquareId>(0);
            }

            foreach (var t in targets)
            {
                if (t.Entity.Equals(target))
                {
                    moveOrigin = t;
                    break;
                }
            }

            if (moveOrigin != null)
            {
                path = boardModule.GetPath(source, sourceSquareId, moveOrigin.TargetedFrom, knight.MoveFilter);
            }
            return path;
        }
    }

}
