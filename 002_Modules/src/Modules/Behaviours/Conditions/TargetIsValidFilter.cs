/*
 * Keeps a target when any validation block accepts it for the side that the game-phases module
 * reports between the source and that target. Blocks combine as alternatives: one match is enough.
 * The defaults accept enemy heroes, monsters or villains.
 */
using System.Collections.Generic;
using Core;
using Core.Enum;
using Core.Interface;
using Modules.Behaviours;
using Modules.Board;
using UnityEngine;

namespace Modules.Behaviours.Conditions
{
    public class TargetIsValidFilter : BaseBehaviourCondition
    {
        [SerializeField] private List<TargetValidationBlock> tValidations = TargetValidationBlock.GetDefaultTargetValidationBlocks();

        public override bool ValidateCondition(IEntity source, List<IEntity> targets)
        {
            IGamePhasesModule gamephaseModule = GameEngine.Module<IGamePhasesModule>();

            for (int i = targets.Count - 1; i >= 0; i--)
            {
                IEntity target = targets[i];
                EEntitySide side = gamephaseModule.GetAlignement(source, target);
                bool valid = false;
                foreach (var validation in tValidations)
				{
					// "|=" does not short-circuit, so every block is evaluated even after one has
					// matched.
					valid |= validation.EntityValidation.Validate(target, side);
				}
                
                if (!valid)
                    targets.RemoveAt(i);
            }
            return targets.Count > 0;
        }
    }
}
