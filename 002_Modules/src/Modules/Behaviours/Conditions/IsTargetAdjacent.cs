/*
 * Condition that appends every living entity exactly one square from the source to targets. It
 * queries the board once per validation block, using the source's move and range filters. The list
 * is not cleared or deduplicated first, so the condition passes whenever targets is non-empty
 * afterwards, including when only earlier conditions added entries.
 */
using System.Collections.Generic;
using Core.DataTypes;
using Core.Enum;
using Core.Interface;
using Modules.Board;
using UnityEngine;

namespace Modules.Behaviours.Conditions
{
    public class IsTargetAdjacent : BaseBehaviourCondition
    {
        private IBoardModule boardModule;

        [SerializeField] private List<TargetValidationBlock> tValidations =
            TargetValidationBlock.GetDefaultTargetValidationBlocks();

        /// <summary>
        /// Setting both the minimum and the maximum to one square restricts results to direct
        /// neighbours.
        /// </summary>
        private readonly PathfindingRange adjacentRange = new PathfindingRange(1, EDistanceUnit.Square);

        #region Public Methods

        public override bool ValidateCondition(IEntity source, List<IEntity> targets)
        {
            boardModule = GameEngine.Module<IBoardModule>();

            var origin = boardModule.GetSquareIdFromEntity(source);

            var allTargets = new List<PathfindingTarget>();

            foreach (var validation in tValidations)
            {
                var targetArgs = new PathfindingTargetArgs
                {
                    source = source,
                    origin = origin,
                    targetMinRange = adjacentRange,
                    targetMaxRange = adjacentRange,
                    targetValidations = validation.EntityValidation,
                    moveFilter = source.MoveFilter,
                    targetFilter = source.RangeFilter
                };
              
                allTargets.AddRange(boardModule.GetTargetsInRange(targetArgs, true, true));
            }

            foreach (var target in allTargets)
            {
                // An entity found by two blocks is added twice here.
                if (!target.Entity.IsDead()) targets.Add(target.Entity);
            }

            return targets.Count > 0;
        }

        #endregion
    }
}
