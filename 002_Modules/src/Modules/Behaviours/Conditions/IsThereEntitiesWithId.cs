/*
 * Condition that replaces targets with the living board entities whose Id equals entityId, drawn
 * from the validation blocks for the source's team, and passes if at least one is found.
 */
using System.Collections.Generic;
using Core.DataTypes;
using Core.Interface;
using Modules.Board;
using UnityEngine;

namespace Modules.Behaviours.Conditions
{
    public class IsThereEntitiesWithId : BaseBehaviourCondition
    {
        [IdFromDatabase(typeof(EntityId))] [SerializeField]
        private EntityId entityId;

        private IBoardModule boardModule;

        [SerializeField] private List<TargetValidationBlock> tValidations =
            TargetValidationBlock.GetDefaultTargetValidationBlocks();

        #region Public Methods

        public override bool ValidateCondition(IEntity source, List<IEntity> targets)
        {
            boardModule = GameEngine.Module<IBoardModule>();

            // Gathered into a separate list first so targets is cleared only once every block has
            // been read.
            var allEntities = new List<IEntity>();

            foreach (var validation in tValidations)
                allEntities.AddRange(boardModule.GetAllEntity(validation.EntityValidation, source.TeamId));

            targets.Clear();
            // An entity returned by two blocks is added twice.
            foreach (var entity in allEntities)
                if (!entity.IsDead() && entity.Id.Equals(entityId))
                    targets.Add(entity);

            return targets.Count > 0;
        }

        #endregion
    }
}
