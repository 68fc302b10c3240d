/*
 * Removes dead targets and returns whether any remain; it iterates backwards so each removal
 * leaves the indices not yet visited unchanged.
 */
using System.Collections.Generic;
using Core.Enum;
using Core.Interface;
using UnityEngine;

namespace Modules.Behaviours.Conditions
{
	public class TargetIsAlive : BaseBehaviourCondition
	{
        public override bool ValidateCondition(IEntity source, List<IEntity> targets)
        {
            for (int i = targets.Count - 1; i >= 0; --i)
            {
                if (targets[i].IsDead())
                {
                    targets.RemoveAt(i);
                }
            }

            return targets.Count > 0;
        }
    }
}
