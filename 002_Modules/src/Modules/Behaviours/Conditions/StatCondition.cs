/*
 * Condition that compares the source's current value of one stat with a share of that stat's
 * maximum; it ignores targets and never changes them.
 */
using System.Collections.Generic;
using Core.DataTypes;
using Core.Enum;
using Core.Interface;
using UnityEngine;

namespace Modules.Behaviours.Conditions
{
    public class StatCondition : BaseBehaviourCondition
    {
        [SerializeField] private EStat statToCompare;

        [SerializeField] private AmountCondition.EAmountComparison comparisonBase;

        /// <summary>
        /// Fraction of the stat's max used as the threshold.
        /// </summary>
        [SerializeField] private float statRatio = 0.2f;

        #region Public Methods

        public override bool ValidateCondition(IEntity source, List<IEntity> targets)
        {
            var statValue = source.GetStat(statToCompare);
            // Example: max 25 and ratio 0.2 give a threshold of 5, so a value of 4 passes
            // LessThan; max 12 gives 2.4, which rounds to 2. Mathf.Round sends halves to the even
            // number.
            var targetStat = Mathf.Round(source.GetStatInfo(statToCompare).max * statRatio);

            switch (comparisonBase)
            {
                case AmountCondition.EAmountComparison.LessThan:
                    if (statValue < targetStat) return true;
                    break;
                case AmountCondition.EAmountComparison.LessOrEqualThan:
                    if (statValue <= targetStat) return true;
                    break;
                case AmountCondition.EAmountComparison.Exactly:
                    // Exactly needs the value to equal the rounded threshold.
                    if (statValue == targetStat) return true;
                    break;
                case AmountCondition.EAmountComparison.MoreOrEqualThan:
                    if (statValue >= targetStat) return true;
                    break;
                case AmountCondition.EAmountComparison.MoreThan:
                    if (statValue > targetStat) return true;
                    break;
            }

            return false;
        }

        #endregion
    }
}
