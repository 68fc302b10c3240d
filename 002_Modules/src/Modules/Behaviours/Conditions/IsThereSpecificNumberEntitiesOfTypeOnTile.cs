/*
 * Condition that replaces targets with the living entities on the source's tile that match the
 * validation blocks, optionally dropping the source. It then compares their count with entityCount
 * using the shared amount comparisons. The filtered list stays in targets even when the comparison
 * fails.
 */
using System.Collections.Generic;
using System.Linq;
using Core.Interface;
using Modules.Board;
using UnityEngine;

namespace Modules.Behaviours.Conditions
{
    public class IsThereSpecificNumberEntitiesOfTypeOnTile : BaseBehaviourCondition
    {
        [SerializeField] private bool excludeSelf;

        /// <summary>
        /// Same comparison set as AmountCondition, applied to the entity count.
        /// </summary>
        [SerializeField] private AmountCondition.EAmountComparison comparisonBase;

        [SerializeField] private int entityCount;

        private IBoardModule boardModule;

        [SerializeField] private List<TargetValidationBlock> tValidations =
            TargetValidationBlock.GetDefaultTargetValidationBlocks();

        #region Public Methods

        public override bool ValidateCondition(IEntity source, List<IEntity> targets)
        {
            boardModule = GameEngine.Module<IBoardModule>();

            var tileId = boardModule.GetTileIdFromPosition(source.Position);

            targets.Clear();

            foreach (var validation in tValidations)
                targets.AddRange(boardModule.GetEntityOnTile(tileId, validation.EntityValidation, source.TeamId)
                    .ToList());

            // i steps back after a removal so the shifted element is still tested.
            for (int i = 0; i < targets.Count; i++)
            {
                // == on interfaces compares references, so only the source object itself is
                // excluded.
                if (targets[i].IsDead() || (excludeSelf && source == targets[i]))
                {
                    targets.Remove(targets[i]);
                    i--;
                }
            }

            // Example: three living entities on the tile, one of them the source, leave two when
            // excludeSelf is on; MoreThan with entityCount 1 then returns true, and Exactly with 3
            // returns false.
            switch (comparisonBase)
            {
                case AmountCondition.EAmountComparison.LessThan:
                    if (targets.Count < entityCount) return true;
                    break;
                case AmountCondition.EAmountComparison.LessOrEqualThan:
                    if (targets.Count <= entityCount) return true;
                    break;
                case AmountCondition.EAmountComparison.Exactly:
                    if (targets.Count == entityCount) return true;
                    break;
                case AmountCondition.EAmountComparison.MoreOrEqualThan:
                    if (targets.Count >= entityCount) return true;
                    break;
                case AmountCondition.EAmountComparison.MoreThan:
                    if (targets.Count > entityCount) return true;
                    break;
            }

            return false;
        }

        #endregion
    }
}
