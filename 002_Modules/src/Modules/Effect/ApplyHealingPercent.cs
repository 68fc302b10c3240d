/*
 * Healing effect that restores a fraction of the entity's maximum hit points instead of a flat
 * amount, keeping the base rules for null targets and bypassDeath.
 */
using System.Collections;
using Core.Enum;
using Core.Interface;
using UnityEngine;

namespace Modules.Effect
{
    public class ApplyHealingPercent : ApplyHealing
    {
        [SerializeField]
        private float healingRatio;

        public override IEnumerator PerformEffect(BaseEffectArgs args)
        {
            var target = entity == EBaseEffectTarget.Source ? args.Source : args.Target;

            if (target != null)
            {
                var maxHp = target.GetStatInfo(EStat.HitPoints).max;
                // maxHp 40 with healingRatio 0.25 heals 10; the args' damage modifier is not used.
                var hpToHeal = maxHp * healingRatio;
                if (!target.IsDead() || bypassDeath)
                {

                    target.RestorHealth(Mathf.RoundToInt(hpToHeal), args.Source);
                }
            }

            yield return null;
        }

        public override int GetModifiedHealing(int modifierBonus)
        {
            return 0;
        }
    }
}
