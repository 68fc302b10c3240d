/*
 * Narrows the targets by one stat read from each entity. Dead entities are removed first. Lowest
 * and Highest then fold the list down to one entity holding the extreme value, while LowerThan and
 * HigherThan drop every entity that fails the comparison with targetValue. Any other EStatValue
 * leaves the living targets as they are. GetStat picks the max, min or current value according to
 * valueType, and the method returns whether any target remains.
 */
using System.Collections.Generic;
using Core.Enum;
using Core.Interface;
using UnityEngine;

namespace Modules.Behaviours.Conditions
{
	public class CompareTargetStatFilter : BaseBehaviourCondition
	{
        [SerializeField] private EStat statType;
        [SerializeField] private Modules.AlbeTiaStats.StatModifier.EModifierTarget valueType;
        [SerializeField] private EStatValue target;
        /// <summary>
        /// Threshold used only by LowerThan and HigherThan. HigherThan also keeps values equal to
        /// it.
        /// </summary>
        [SerializeField] private int targetValue;

        public override bool ValidateCondition(IEntity source, List<IEntity> targets)
        {
            for (int i = targets.Count - 1; i >= 0; i--)
            {
                if (targets[i].IsDead())
                {
                    targets.RemoveAt(i);
                }
            }

            if (targets.Count > 0)
            {
                switch (target)
                {
                    case EStatValue.Lowest:
                    case EStatValue.Highest:
                        GetExtremValue(targets);
                        break;

                    case EStatValue.LowerThan:
                    case EStatValue.HigherThan:
                        GetLimitedValue(targets);
                        break;

                    default:
                        break;
                }
            }

            return targets.Count > 0;
        }

        /// <summary>
        /// Folds the list pairwise from the first entity and keeps only the winner. Ties differ by
        /// mode: for Lowest with values 5, 3, 3 the third entity wins because "&lt;" prefers the
        /// later one, while for Highest with 7, 7 the first is kept because "&gt;=" prefers the
        /// earlier one.
        /// </summary>
        private void GetExtremValue(List<IEntity> targets)
        {
            IEntity holder = targets[0];
            for (int i = 1; i < targets.Count; ++i)
            {
                holder = GetExtremValue(holder, targets[i]);
            }

            targets.Clear();
            targets.Add(holder);
        }

        private IEntity GetExtremValue(IEntity a, IEntity b)
        {
            int aValue = GetStat(a);
            int bValue = GetStat(b);

            if (target == EStatValue.Lowest)
            {
                return aValue < bValue ? a : b;
            }
            else
            {
                return aValue >= bValue ? a : b;
            }
        }

        private void GetLimitedValue(List<IEntity> targets)
        {
            for (int i = targets.Count - 1; i >= 0; i--)
            {
                int value = GetStat(targets[i]);
                // With targetValue 10, LowerThan keeps 9 and drops 10, while HigherThan keeps 10
                // and drops 9.
                bool valueValid = target == EStatValue.LowerThan ? value < targetValue : value >= targetValue;
                if (!valueValid)
                {
                    targets.RemoveAt(i);
                }
            }
        }

        private int GetStat(IEntity e)
        {
            var statInfo = e.GetStatInfo(statType);

            switch (valueType)
            {
                case Modules.AlbeTiaStats.StatModifier.EModifierTarget.Max:
                    return statInfo.max;
                case Modules.AlbeTiaStats.StatModifier.EModifierTarget.Min:
                    return statInfo.min;
                case Modules.AlbeTiaStats.StatModifier.EModifierTarget.Value:
                    return statInfo.value;
                default:
                    break;
            }

            // An unhandled valueType reads as 0 for every entity.
            return 0;
        }

    }
}
