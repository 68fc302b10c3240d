/*
 * Removes dead targets, then keeps one survivor chosen uniformly at random, returning whether any
 * target is left.
 */
using System;
using System.Collections.Generic;
using Core.DataTypes;
using Core.Enum;
using Core.Interface;
using UnityEngine;

namespace Modules.Behaviours.Conditions
{
	public class OneRandomTargetFilter : BaseBehaviourCondition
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

            if(targets.Count > 0)
            {
                // The int overload of Random.Range excludes its upper bound, so the index always
                // falls inside the list.
                int randomTargetId = UnityEngine.Random.Range(0, targets.Count);

                var randomTarget = targets[randomTargetId];

                targets.Clear();
                targets.Add(randomTarget);
            }

            return targets.Count > 0;
        }
    }
}
