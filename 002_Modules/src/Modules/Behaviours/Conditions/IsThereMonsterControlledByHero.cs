/*
 * Condition that returns false for any input and leaves targets untouched, so any
 * ConditionalBehaviour listing it fails FindBehaviour.
 */
using System.Collections.Generic;
using Core.Interface;
using Modules.Character;
using UnityEngine;

namespace Modules.Behaviours.Conditions
{
    public class IsThereMonsterControlledByHero : BaseBehaviourCondition
    {
        #region Public Methods

        public override bool ValidateCondition(IEntity source, List<IEntity> targets)
        {
            return false;
        }

        #endregion
    }
}
