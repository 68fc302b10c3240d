/*
 * Applies a list of stat changes to the source or the target, each either a flat amount or a
 * fraction of that stat's maximum.
 */
namespace Modules.Effect
{
    using System.Collections;
    using Modules.AlbeTiaStatus;
    using System.Collections.Generic;
    using UnityEngine;
    using Core.Interface;

    public class ModifyStatValueEffect : BaseEffect
    {
        [SerializeField]
        private List<ModifyStatValueEntry> statValueModifier;

        [SerializeField]
        private EBaseEffectTarget entity;

        public override IEnumerator PerformEffect(BaseEffectArgs args = null)
        {
            var statusEntity = this.entity == EBaseEffectTarget.Source ? args.Source : args.Target;

            foreach (var entry in this.statValueModifier)
            {
                float modifiedValue = entry.Value;

                if (entry.AddType == Modules.AlbeTiaStats.StatModifier.EModifierType.Multiplier)
                {
                    // For a multiplier entry, value 0.2 on a stat with max 50 adds 10.
                    modifiedValue = (int)(statusEntity.GetStatInfo(entry.Stat).max * modifiedValue);
                }

                // The cast truncates toward zero, so 2.7 adds 2 and -2.7 adds -2.
                statusEntity.AddValueToStat(entry.Stat, (int)modifiedValue);
            }

            yield break;
        }
    }
}
