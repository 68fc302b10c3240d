/*
 * Condition that gathers the board entities matching each validation block for the source's team
 * and optionally narrows them to the listed entity ids. It stores the result in targets and
 * compares its count against targetAmount. The caller's targets are replaced by this set whether
 * or not the comparison passes. ValidateComparison holds the comparison and is shared with
 * AmountConditionNoTargetChange, which fills its own list instead.
 */
using System.Collections.Generic;
using System.Linq;
using Core.DataTypes;
using Core.Interface;
using Modules.Board;
using UnityEngine;

namespace Modules.Behaviours.Conditions
{
    public class AmountCondition : BaseBehaviourCondition
    {
        /// <summary>
        /// Count comparisons that IsThereSpecificNumberEntitiesOfTypeOnTile and StatCondition also
        /// use.
        /// </summary>
        public enum EAmountComparison
        {
            LessThan,
            LessOrEqualThan,
            MoreThan,
            MoreOrEqualThan,
            Exactly
        }


        [SerializeField] protected List<TargetValidationBlock> tValidations =
            TargetValidationBlock.GetDefaultTargetValidationBlocks();

        [SerializeField] private EAmountComparison comparisonBase;

        [SerializeField] private int targetAmount;

        /// <summary>
        /// Null or empty means every gathered entity counts.
        /// </summary>
        [IdFromDatabase(typeof(EntityId))] [SerializeField]
        protected List<EntityId> entityIds;

        /// <summary>
        /// Fetched again on each ValidateCondition, and protected so the subclass can set it too.
        /// </summary>
        protected IBoardModule boardModule;

        private PathfindingRange adjacentRange;

        #region Public Methods

        public override bool ValidateCondition(IEntity source, List<IEntity> targets)
        {
            boardModule = GameEngine.Module<IBoardModule>();

            var allEntities = new List<IEntity>();

            // Nothing removes an entity that more than one block returns.
            foreach (var entity in tValidations)
                allEntities.AddRange(boardModule.GetAllEntity(entity.EntityValidation, source.TeamId));


            targets.Clear();
            foreach (var entity in allEntities)
            {
                if (entityIds != null && entityIds.Count > 0)
                {

                    // An entity is added once per matching id entry, so a repeated id counts it
                    // again.
                    foreach (var entityId in entityIds)
                    {
                        if (entity.Id.Equals(entityId))
                        {
                            targets.Add(entity);
                        }
                    }

                }
                else
                {
                    targets.Add(entity);
                }


            }

            // Example: four matches with MoreOrEqualThan and targetAmount 3 return true; with
            // Exactly the switch falls through to ValidateComparison, which repeats the test and
            // returns false.
            switch (comparisonBase)
            {
                case EAmountComparison.LessThan:
                    if (targets.Count < targetAmount) return true;
                    break;
                case EAmountComparison.LessOrEqualThan:
                    if (targets.Count <= targetAmount) return true;
                    break;
                case EAmountComparison.Exactly:
                    if (targets.Count == targetAmount) return true;
                    break;
                case EAmountComparison.MoreOrEqualThan:
                    if (targets.Count >= targetAmount) return true;
                    break;
                case EAmountComparison.MoreThan:
                    if (targets.Count > targetAmount) return true;
                    break;
            }

            return ValidateComparison(targets);
        }

        #endregion

        #region Protected Methods

        /// <summary>
        /// Compares targets.Count with targetAmount according to comparisonBase; a value outside
        /// the five cases gives false.
        /// </summary>
        protected bool ValidateComparison(List<IEntity> targets)
        {
            switch (comparisonBase)
            {
                case EAmountComparison.LessThan:
                    if (targets.Count < targetAmount) return true;
                    break;
                case EAmountComparison.LessOrEqualThan:
                    if (targets.Count <= targetAmount) return true;
                    break;
                case EAmountComparison.Exactly:
                    if (targets.Count == targetAmount) return true;
                    break;
                case EAmountComparison.MoreOrEqualThan:
                    if (targets.Count >= targetAmount) return true;
                    break;
                case EAmountComparison.MoreThan:
                    if (targets.Count > targetAmount) return true;
                    break;
            }

            return false;
        }

        #endregion
    }
}
