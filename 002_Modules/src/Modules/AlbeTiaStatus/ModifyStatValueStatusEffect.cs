using System;
using System.Collections.Generic;
using UnityEngine;
using Core.Enum;
using Modules.AlbeTiaStats;

namespace Modules.AlbeTiaStatus
{
    /// <summary>
    /// One stat change: a flat value, or a fraction of the stat's max when the type is Multiplier.
    /// </summary>
    [Serializable]
    public class ModifyStatValueEntry
    {
        [UnityEngine.SerializeField]
        private EStat stat;

        [UnityEngine.SerializeField]
        private float value;

        [UnityEngine.SerializeField]
        private StatModifier.EModifierType addType;

        public EStat Stat => this.stat;

        public float Value => this.value;

        public StatModifier.EModifierType AddType => this.addType;
    }

    public class ModifyStatValueStatusEffect : BaseStatusEffect
    {
        [SerializeField]
        private List<ModifyStatValueEntry> statValueModifier;
        [SerializeField]
        private CompositeStatus.EEffectSource effectSource;
        [SerializeField]
        private EPowerType bonusType;

        /// <summary>
        /// Applied once at Init; Dispose does not take the values back.
        /// </summary>
        public override void Init(Core.DataTypes.StatusId id, Core.Interface.IEntity owner, ICompositeStatus status)
        {
            foreach (var statModifier in this.statValueModifier)
            {
                var valueToApply = statModifier.Value;
                if (statModifier.AddType == Modules.AlbeTiaStats.StatModifier.EModifierType.Multiplier)
                {
                    // Multiplier scales the stat max and rounds, e.g. max 30 with 0.25 gives 7.5,
                    // rounded to 8.
                    valueToApply = UnityEngine.Mathf.RoundToInt(owner.GetStatInfo(statModifier.Stat).max * valueToApply);
                }

                if (this.bonusType != EPowerType.None)
                {
                    // The power bonus is added to every entry in the list.
                    valueToApply += this.GetBonus(owner,status);
                }

                // The fractional part is truncated here, so a flat 2.7 adds 2.
                owner.AddValueToStat(statModifier.Stat, (int)valueToApply);
            }
        }

        /// <summary>
        /// Reads the damage bonus matching the power type from the owner or from the status source;
        /// other types give 0.
        /// </summary>
        private int GetBonus(Core.Interface.IEntity owner, ICompositeStatus status)
        {
            var power = this.effectSource == CompositeStatus.EEffectSource.Owner ? owner : status.Source;
            switch (this.bonusType)
            {
                case EPowerType.AtWill:
                    return power.GetStat(EStat.DamageBonusAtWill);
                case EPowerType.Utility:
                    return power.GetStat(EStat.DamageBonusUtility);
                case EPowerType.Daily:
                    return power.GetStat(EStat.DamageBonusDaily);
                default:
                    return 0;
            }
        }

        public override void Dispose() { }
    }
}
