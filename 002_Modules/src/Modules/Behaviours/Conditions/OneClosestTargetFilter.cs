/*
 * Reduces the targets to the one with the shortest board path from the source.
 * ComputePathToTargetLength builds the same kind of move filter as ClosestTargetFilter and paths
 * to each target's own square. It returns lengths in the same order as the targets list, so the
 * index of the smallest length selects the entity. Dead targets are not filtered out here.
 */
using System.Collections.Generic;
using System.Linq;
using Core.DataTypes;
using Core.Enum;
using Core.Interface;
using Modules.Board;
using UnityEngine;

namespace Modules.Behaviours.Conditions
{
	public class OneClosestTargetFilter : BaseBehaviourCondition
    {
        public override bool ValidateCondition(IEntity source, List<IEntity> targets)
		{
            // Only an empty list fails; any non-empty list returns true, even when no target is
            // reachable.
            if (targets.Count <= 0) return false;

            List<int> pathTargetLengths = ComputePathToTargetLength(source, targets);
            int min = pathTargetLengths.Min();
            // IndexOf returns the first match, so ties go to the earliest target. Lengths [4,
            // int.MaxValue, 4] select index 0.
            int minId = pathTargetLengths.IndexOf(min);

            IEntity entity = targets[minId];

            targets.Clear();
            targets.Add(entity);

            return true;
        }

        /// <summary> Give a list of path length for each entity </summary>
        private List<int> ComputePathToTargetLength(IEntity source, List<IEntity> targets)
        {
            IBoardModule boardModule = GameEngine.Module<IBoardModule>();
            SquareId origin = boardModule.GetSquareIdFromEntity(source);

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

            List<int> result = new List<int>(targets.Count);

            // temporay replace the OccupySquare because if the source occupy the squre we have a result path of 0
            bool prev = source.OccupySquare;
            // The original value is restored after the loop so the source's occupancy is changed
            // only while these paths are computed.
            source.OccupySquare = false;

            foreach (var target in targets)
            {

                SquareId targetSquare = boardModule.GetSquareIdFromEntity(target);
                List<SquareId> path = boardModule.GetPath(source, origin, targetSquare, moveFilter, null);
                // An empty path counts as int.MaxValue so an unreachable target never beats a
                // reachable one; if none is reachable, all lengths are int.MaxValue and the first
                // target is kept.
                result.Add(path.Count > 0 ? path.Count : int.MaxValue);
            }

            source.OccupySquare = prev;
            return result;
        }
    }
}
