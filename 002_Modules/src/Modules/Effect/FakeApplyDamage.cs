/*
 * Damage effect that deals nothing when performed, yet still reports a computed damage value.
 */
namespace Modules.Effect
{
    using Core.Interface;
    using System.Collections;
    using UnityEngine;

    public class FakeApplyDamage : ApplyDamage
    {
        public override IEnumerator PerformEffect(BaseEffectArgs args)
        {
            yield return null;
        }

        public override int GetModifiedDamage(IEntity source, int modifierBonus)
        {
            // DamageMultiplier is read as a percent: damage 10, bonus 2, modifierMultiplier 1 and
            // a stat of 125 give 12 * 1.25 = 15.
            return Mathf.RoundToInt((this.damage + modifierBonus * modifierMultiplier) * (source.GetStat(Core.Enum.EStat.DamageMultiplier) / 100.0F));
        }
    }
}
