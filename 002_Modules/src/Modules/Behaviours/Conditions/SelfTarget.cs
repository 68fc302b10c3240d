/*
 * Condition that replaces targets with just the source, or leaves the list empty and fails when
 * the source is dead.
 */
using System.Collections.Generic;
using Core.Interface;
using UnityEngine;

namespace Modules.Behaviours.Conditions
{
    public class SelfTarget : BaseBehaviourCondition
    {
        #region Public Methods

        public override bool ValidateCondition(IEntity source, List<IEntity> targets)
        {
            targets.Clear();
            if(!source.IsDead())  targets.Add(source);

            return targets.Count > 0;
        }

        #endregion
    }
}
