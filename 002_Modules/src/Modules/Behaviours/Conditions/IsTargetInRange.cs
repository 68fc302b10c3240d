/*
 * Condition that asks the board for entities targetable from the source's square between minRange
 * and maxRange, with optional line of sight. It uses the source's speed as the move range unless
 * overrideSpeed is set. Results from each validation block are merged into targets, skipping dead
 * entities and ones already listed. The list is not cleared, so earlier entries stay and count
 * toward the non-empty result.
 */
using System.Collections.Generic;
using Core.DataTypes;
using Core.Enum;
using Core.Interface;
using Modules.Board;
using UnityEngine;

namespace Modules.Behaviours.Conditions
{
    public class IsTargetInRange : BaseBehaviourCondition
    {
        [SerializeField] private PathfindingRange minRange;

        [SerializeField] private PathfindingRange maxRange;

        /// <summary>
        /// A zero range means the source's own speed is used.
        /// </summary>
        [SerializeField] protected PathfindingRange overrideSpeed;

        private IBoardModule boardModule;

        private PathfindingRange adjacentRange;

        [SerializeField]
        private List<TargetValidationBlock> tValidations = TargetValidationBlock.GetDefaultTargetValidationBlocks();

        [SerializeField] private bool useLineOfSight = true;

        /// <summary>
        /// Passed as the last argument of GetTargets for each block.
        /// </summary>
        [SerializeField] private bool excludeSelf = true;

        #region Public Methods

        public override bool ValidateCondition(IEntity source, List<IEntity> targets)
        {
            boardModule = GameEngine.Module<IBoardModule>();

            var origin = boardModule.GetSquareIdFromEntity(source);

            var speed = source.Speed;

            if (!overrideSpeed.IsZero()) speed = overrideSpeed;

            var allTargets = new List<PathfindingTarget>();


            foreach (var validation in tValidations)
            {
                var args = new PathfindingTargetArgs
                {
                    moveRange = speed,
                    origin = origin,
                    source = source,
                    useLos = useLineOfSight,
                    targetMinRange = minRange,
                    targetMaxRange = maxRange,
                    targetValidations = validation.EntityValidation,
                    moveFilter = source.MoveFilter,
                    targetFilter = source.RangeFilter
                };

                allTargets.AddRange(boardModule.GetTargets(args, true, excludeSelf));
            }

            foreach (var target in allTargets)
            {
                // The Contains check keeps each entity once, whether it was found by several
                // blocks or added earlier.
                if (!target.Entity.IsDead() && !targets.Contains(target.Entity)) targets.Add(target.Entity);
            }

            return targets.Count > 0;
        }

        #endregion
    }
}
