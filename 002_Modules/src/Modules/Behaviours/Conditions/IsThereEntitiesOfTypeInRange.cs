/*
 * Condition that replaces targets with the living entities between minRange and maxRange of the
 * source's square. It merges the results of every validation block without duplicates and passes
 * if any remain.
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
    public class IsThereEntitiesOfTypeInRange : BaseBehaviourCondition
    {
        [SerializeField] private PathfindingRange minRange;

        [SerializeField] private PathfindingRange maxRange;

        [SerializeField] private List<TargetValidationBlock> tValidations =
            TargetValidationBlock.GetDefaultTargetValidationBlocks();

        [SerializeField] private bool useLos = true;

        [SerializeField] private bool useDiagonals = true;

        #region Public Methods

        public override bool ValidateCondition(IEntity source, List<IEntity> targets)
        {
            var boardModule = GameEngine.Module<IBoardModule>();
            targets.Clear();

            // A fresh filter carrying only the diagonal flag is used in place of the source's own
            // range filter, and no move filter is set.
            var filter = new PathfindingFilter();

            filter.useDiagonals = useDiagonals;

            foreach (var validation in tValidations)
            {
                var targetArgs = new PathfindingTargetArgs
                {
                    targetFilter = filter,
                    useLos = useLos,
                    targetMinRange = minRange,
                    targetMaxRange = maxRange,
                    source = source,
                    origin = boardModule.GetSquareIdFromEntity(source),
                    targetValidations = validation.EntityValidation
                };


                var allTargets = boardModule.GetTargetsInRange(targetArgs, true, true);

                // Contains keeps an entity found by several blocks only once.
                foreach (var target in allTargets)
                    if (!targets.Contains(target.Entity))
                        targets.Add(target.Entity);
            }

            // Dead entities are removed afterwards, with i stepping back so the shifted element is
            // not skipped.
            for (int i = 0; i < targets.Count; i++)
            {
                if (targets[i].IsDead())
                {
                    targets.Remove(targets[i]);
                    i--;
                }
            }

            return targets.Count > 0;
        }

        #endregion
    }
}
