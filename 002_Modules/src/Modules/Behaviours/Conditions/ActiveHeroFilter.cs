/*
 * Condition that narrows targets to the current hero, comparing with Equals. It fails on an empty
 * list or when the hero is absent, and leaves the list unchanged in that case.
 */
using System.Collections.Generic;
using Core.Interface;

namespace Modules.Behaviours.Conditions
{
    public class ActiveHeroFilter : BaseBehaviourCondition
    {
        #region Public Methods

        public override bool ValidateCondition(IEntity source, List<IEntity> targets)
        {
            if (targets.Count <= 0) return false;
            
            IGamePhasesModule gamePhases =GameEngine.Module<IGamePhasesModule>();
            var activeHero = gamePhases.CurrentHero;
            foreach (var entity in targets)
            {
                if (entity.Equals(activeHero))
                {
                    // The list is changed inside the foreach only because the loop returns right
                    // after; continuing would reach the invalidated enumerator.
                    targets.Clear();
                    targets.Add(entity);
                    return true;
                }
            }
            return false;
        }

        #endregion
    }
}
