/*
 * Condition that replaces targets with the living entities on the source's own square that match
 * any validation block for the source's team, and passes if at least one remains.
 */
using System.Collections.Generic;
using System.Linq;
using Core.Enum;
using Core.Interface;
using Modules.Board;
using UnityEngine;

namespace Modules.Behaviours.Conditions
{
    public class IsThereEntitiesOfTypeOnSquare : BaseBehaviourCondition
    {
        private IBoardModule boardModule;

        [SerializeField] private List<TargetValidationBlock> tValidations =
            TargetValidationBlock.GetDefaultTargetValidationBlocks();

        #region Public Methods

        public override bool ValidateCondition(IEntity source, List<IEntity> targets)
        {
            boardModule = GameEngine.Module<IBoardModule>();

            var origin = boardModule.GetSquareIdFromEntity(source);

            targets.Clear();

            // Each block's results are appended as they are, so an entity matched by two blocks
            // appears twice.
            foreach (var validation in tValidations)
                targets.AddRange(boardModule.GetEntityOnSquare(origin, validation.EntityValidation, source.TeamId)
                    .ToList());

            // i steps back after each removal so the element moved into slot i is still checked.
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
