/*
 * Condition that appends every hero listed by the game-phase module to targets, keeping what is
 * already there, and passes even when no heroes exist.
 */
using System.Collections.Generic;
using Core.Interface;

namespace Modules.Behaviours.Conditions
{
    public class AllHeroes : BaseBehaviourCondition
    {
        #region Public Methods

        public override bool ValidateCondition(IEntity source, List<IEntity> targets)
        {
            IGamePhasesModule gamePhases =GameEngine.Module<IGamePhasesModule>();
            foreach (var hero in gamePhases.Heroes)
            {
                targets.Add(hero);
            }
            return true;
        }

        #endregion
    }
}
