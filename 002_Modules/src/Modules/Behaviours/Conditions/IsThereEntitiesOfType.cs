/*
 * Condition that replaces targets with every living board entity matching the validation blocks
 * for the source's team, and passes if any exist.
 */
using System.Collections.Generic;
using System.Linq;
using Core.DataTypes;
using Core.Enum;
using Core.Interface;
using UnityEngine;

namespace Modules.Behaviours.Conditions
{
    public class IsThereEntitiesOfType : BaseBehaviourCondition
    {
        [SerializeField] private List<TargetValidationBlock> tValidations =
            TargetValidationBlock.GetDefaultTargetValidationBlocks();

        #region Public Methods

        public override bool ValidateCondition(IEntity source, List<IEntity> targets)
        {
            IBoardModule boardModule = GameEngine.Module<IBoardModule>();
            // Earlier targets are discarded first.
            targets.Clear();


            // Duplicates across blocks are kept.
            foreach (var validation in tValidations)
                targets.AddRange(boardModule.GetAllEntity(validation.EntityValidation, source.TeamId).ToList());

            for (int i = 0; i < targets.Count; i++)
            {
                // After a removal, i steps back so the element shifted into slot i is checked
                // next.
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
