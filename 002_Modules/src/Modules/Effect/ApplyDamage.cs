/*
 * Effect that deals one scaled hit of damage to the effect's source or target, skipping a missing
 * or dead entity; subclasses can override the damage formula.
 */
using System.Collections;
using Core.Enum;
using Core.Interface;
using UnityEngine;

namespace Modules.Effect
{
    public class ApplyDamage : BaseEffect
    {
        [SerializeField, BitMask(typeof(EAttackTags))]
        protected EAttackTags attackTags;

        [SerializeField]
        protected EBaseEffectTarget entity;

        [SerializeField]
        protected int damage;

        [SerializeField]
        protected float modifierMultiplier = 1;

        /// <summary>
        /// Caps the DamageMultiplier stat used in the formula; the default leaves it uncapped.
        /// </summary>
        [SerializeField]
        protected float maxDamageMultiplier = float.MaxValue;


        public override IEnumerator PerformEffect(BaseEffectArgs args)
        {
            var target = entity == EBaseEffectTarget.Source ? args.Source : args.Target;
            if (target != null && !target.IsDead())
            {
                target.ReceiveDamage(GetModifiedDamage(args.Source, args.DamageModifier), args.RollResult, args.Source, attackTags);
            }

            yield return null;
        }

        /// <summary>
        /// Example: damage 5, bonus 2, modifierMultiplier 1 and stat 120 give (5+2)*1.2 = 8.4,
        /// rounded to 8; with maxDamageMultiplier set to 100 the same hit gives 7.
        /// </summary>
        public virtual int GetModifiedDamage(IEntity source, int modifierBonus)
        {
            return Mathf.RoundToInt((damage + (modifierBonus * modifierMultiplier)) * (Mathf.Min(source.GetStat(EStat.DamageMultiplier), maxDamageMultiplier) / 100.0f));
        }
    }
}
