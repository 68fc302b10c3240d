/*
 * Damage effect that adds a flat bonus when the hit entity is a BaseMonster whose monster type
 * includes the configured subtype.
 */
using System.Collections;
using Core.Enum;
using Core.Interface;
using Modules.Character;
using UnityEngine;

namespace Modules.Effect
{
    public class ApplyDamageBonusMonsterType : ApplyDamage
    {
        [SerializeField]
        private int bonusDamageMonsterType;
        [SerializeField]
        private EMonsterSubType monsterTypeToApplyBonusDamage;

        public override IEnumerator PerformEffect(BaseEffectArgs args)
        {
            var target = entity == EBaseEffectTarget.Source ? args.Source : args.Target;

            var bonus = 0;
            if (target is BaseMonster)
            {
                bonus = ((BaseMonster)target).MonsterType.Has(monsterTypeToApplyBonusDamage) ? bonusDamageMonsterType : 0;
            }


            if (target != null && !target.IsDead())
            {
                // The bonus is added after the percentage scaling, so it is not multiplied: a
                // scaled 8 plus a bonus of 3 deals 11.
                target.ReceiveDamage(GetModifiedDamage(args.Source, args.DamageModifier) + bonus, args.RollResult, args.Source, attackTags);
            }

            yield return null;
        }
    }
}
