/*
 * Condition that replaces targets with the living entities on the tile containing the source's
 * position that match the validation blocks, optionally without the source itself, and passes if
 * any remain.
 */
using System.Collections.Generic;
using System.Linq;
using Core.Enum;
using Core.Interface;
using Modules.Board;
using UnityEngine;

namespace Modules.Behaviours.Conditions
{
    public class IsThereEntitiesOfTypeOnTile : BaseBehaviourCondition
    {
        [SerializeField] private bool excludeSelf = false;

        private IBoardModule boardModule;

        [SerializeField] private List<TargetValidationBlock> tValidations =
            TargetValidationBlock.GetDefaultTargetValidationBlocks();

        #region Public Methods

        public override bool ValidateCondition(IEntity source, List<IEntity> targets)
        {
            boardModule = GameEngine.Module<IBoardModule>();

            // The tile comes from the world position, not from the square lookup used by the
            // square variant.
            var tileId = boardModule.GetTileIdFromPosition(source.Position);

            targets.Clear();

            foreach (var validation in tValidations)
                targets.AddRange(boardModule.GetEntityOnTile(tileId, validation.EntityValidation, source.TeamId)
                    .ToList());

            for (int i = 0; i < targets.Count; i++)
            {
                // The self test uses ==, which on interface references compares identity rather
                // than calling Equals.
                if (targets[i].IsDead() || (excludeSelf && source == targets[i]))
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
