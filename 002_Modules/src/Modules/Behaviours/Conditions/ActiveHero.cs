/*
 * Condition that appends the current hero from the game-phase module to targets without clearing
 * them and always passes, even if that hero is already listed.
 */
using System.Collections.Generic;
using Core.Interface;
using UnityEngine;

namespace Modules.Behaviours.Conditions
{
    public class ActiveHero : BaseBehaviourCondition
    {
        #region Public Methods

        public override bool ValidateCondition(IEntity source, List<IEntity> targets)
        {
            IGamePhasesModule gamePhases =GameEngine.Module<IGamePhasesModule>();
            targets.Add(gamePhases.CurrentHero);
            return true;
        }

        #endregion
    }
}
