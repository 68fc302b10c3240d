/*
 * Keeps at most randomCount living targets, chosen at random. An empty list returns false
 * immediately, before dead entities are removed.
 */
using System;
using System.Collections.Generic;
using Core.DataTypes;
using Core.Enum;
using Core.Interface;
using UnityEngine;

namespace Modules.Behaviours.Conditions
{
	public class MultiRandomTargetFilter : BaseBehaviourCondition
    {
        [SerializeField] private int randomCount;

        public override bool ValidateCondition(IEntity source, List<IEntity> targets)
		{
            if (targets.Count <= 0) return false;

            RemoveDeadEntities(targets);

            // The loop removes count minus randomCount random entries. With 5 living targets and
            // randomCount 2 it removes three; when randomCount is at least the count it removes
            // none, and with randomCount 0 it empties the list and the method returns false.
            for (int i = targets.Count - randomCount; i > 0 && targets.Count > 0; --i)
            {
                targets.RemoveAt(UnityEngine.Random.Range(0, targets.Count));
            }

            return targets.Count > 0;
        }

        private void RemoveDeadEntities(List<IEntity> targets)
        {
            for (int i = targets.Count - 1; i >= 0; i--)
            {
                if (targets[i].IsDead())
                {
                    targets.Remove(targets[i]);
                }
            }
        }
    }


}
