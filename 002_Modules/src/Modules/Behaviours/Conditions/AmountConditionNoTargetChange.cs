/*
 * Variant of the amount condition that counts matching entities in a private list and compares
 * that count. The caller's targets list is neither cleared nor filled, so later conditions still
 * see what came before.
 */
using System.Collections.Generic;
using Core.Interface;
using Modules.Behaviours.Conditions;
using UnityEngine;

namespace Modules.Behaviours.Conditions
{
    public class AmountConditionNoTargetChange : AmountCondition
    {
        #region Public Methods

        public override bool ValidateCondition(IEntity source, List<IEntity> targets)
        {
            boardModule = GameEngine.Module<IBoardModule>();

            // Kept apart from targets so the count leaves out entities already in the caller's
            // list.
            var validTargets = new List<IEntity>();

            var allEntities = new List<IEntity>();

            foreach (var entity in tValidations)
                allEntities.AddRange(boardModule.GetAllEntity(entity.EntityValidation, source.TeamId));

            foreach (var entity in allEntities)
            {
                
                    // As in the base class, a null or empty id list counts every matching entity.
                    if (entityIds == null || entityIds.Count == 0)
                    {
                        validTargets.Add(entity);
                        continue;
                    }

                    // As in the base, a repeated id adds the entity once per entry.
                    foreach (var entityId in entityIds)
                    {
                        if (entity.Id.Equals(entityId))
                        {
                            validTargets.Add(entity);
                        }
                    }
            
            }

            return ValidateComparison(validTargets);
        }

        #endregion
    }
}
