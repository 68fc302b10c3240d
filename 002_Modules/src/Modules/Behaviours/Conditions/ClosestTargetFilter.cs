/*
 * Picks the single living target that the source can reach by the shortest board path, and
 * replaces the targets list with it. The incoming list is not read. Candidates come from the board
 * module's GetTargets, queried once per validation block with the source's speed (or
 * overrideSpeed), the configured min/max range, the line-of-sight setting and one move filter.
 * Each living candidate then gets a path from the source's square to its TargetedFrom square, and
 * the shortest path wins. The list is only cleared and refilled on success; when nothing is found
 * it is left unchanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Core.DataTypes;
using Core.Enum;
using Core.Interface;
using Modules.Behaviours;
using Modules.Board;
using Modules.AlbeTiaStats;
using Modules.Effect;
using UnityEngine;

namespace Modules.Behaviours.Conditions
{
	public class ClosestTargetFilter : BaseBehaviourCondition
	{
        [SerializeField] private PathfindingRange minRange;
        [SerializeField] private PathfindingRange maxRange;
        /// <summary>
        /// When not zero, this replaces source.Speed as the move range given to GetTargets.
        /// </summary>
        [SerializeField] protected PathfindingRange overrideSpeed;

        /// <summary>
        /// Each block makes its own GetTargets query and the results are concatenated, so an entity
        /// matched by two blocks appears twice; that does no harm because only the shortest path is
        /// kept.
        /// </summary>
        [SerializeField] private List<TargetValidationBlock> tValidations = TargetValidationBlock.GetDefaultTargetValidationBlocks();

        [SerializeField] private bool useLineOfSight = true;
        [SerializeField] private bool excludeSelf = true;

        private IBoardModule boardModule;
        private PathfindingRange adjacentRange;

        public override bool ValidateCondition(IEntity source, List<IEntity> targets)
		{
            // Looked up again on every call and stored in the field, so the field only reflects
            // the latest call.
            boardModule = GameEngine.Module<IBoardModule>();

            SquareId origin = boardModule.GetSquareIdFromEntity(source);

            PathfindingRange speed = source.Speed;
            if (!overrideSpeed.IsZero()) speed = overrideSpeed;


            // Diagonal moves plus bypass validations for both ally and enemy sides form the base
            // filter, and the source's own MoveFilter is merged into it. The same filter is used
            // both for GetTargets and for every GetPath call, so distances are measured under the
            // same movement rules used to find the targets.
            PathfindingFilter moveFilter = new PathfindingFilter
            {
                useDiagonals = true,
                bypassValidation = new List<TargetValidation>
                {
                    new TargetValidation(EEntitySide.Ally),
                    new TargetValidation(EEntitySide.Enemy)
                }
            };
            moveFilter.Merge(source.MoveFilter);

            List<PathfindingTarget> finalTargets = new List<PathfindingTarget>();
            foreach (TargetValidationBlock validation in tValidations)
            {
                PathfindingTargetArgs args = new PathfindingTargetArgs
                {
                    moveRange = speed,
                    origin = origin,
                    source = source,
                    useLos = useLineOfSight,
                    targetMinRange = minRange,
                    targetMaxRange = maxRange,
                    targetValidations = validation.EntityValidation,
                    moveFilter = moveFilter,
                    targetFilter = source.RangeFilter
                };

                // excludeSelf is forwarded here so the source can be left out of its own
                // candidates.
                finalTargets.AddRange(boardModule.GetTargets(args, true, excludeSelf));
            }

            List<SquareId> shortestPath = null;
            IEntity bestTarget = null;
            if (finalTargets.Count > 0)
            {
                // The first living candidate seeds the comparison, and its path length becomes the
                // baseline that the loop below must beat.
                PathfindingTarget target = finalTargets.FirstOrDefault(t => !t.Entity.IsDead());

                if (target != null)
                {
                    bestTarget = target.Entity;
                    shortestPath = boardModule.GetPath(source, origin, target.TargetedFrom, moveFilter, null);
                }
            }

            if (bestTarget != null)
            {
                // The strict "<" keeps the earlier candidate on a tie. With path lengths 4, 3, 3
                // the second candidate wins.
                for (int i = 1; i < finalTargets.Count; ++i)
                {
                    PathfindingTarget target = finalTargets[i];
                    if (!target.Entity.IsDead())
                    {
                        List<SquareId> path = boardModule.GetPath(source, origin, target.TargetedFrom, moveFilter, null);
                        if(path.Count < shortestPath.Count)
                        {
                            shortestPath = path;
                            bestTarget = target.Entity;
                        }
                    }
                }

                // The list is replaced only when a target was found, so on failure callers still
                // see their original list.
                targets.Clear();
                targets.Add(bestTarget);
            }
            else
            {
                Debug.Log("No target available or alive!");
            }

            return bestTarget != null;
        }
	}
}
