/*
 * Effect that restores health to the effect's source or target by the serialized amount plus the
 * args' damage modifier; subclasses can replace how the amount is worked out.
 */
using System.Collections;
using Core.Enum;
using Core.Interface;
using UnityEngine;

namespace Modules.Effect
{
    public class ApplyHealing : BaseEffect
    {
        [SerializeField]
        protected EBaseEffectTarget entity;

        [SerializeField]
        protected int healing;

        [SerializeField]
        protected bool bypassDeath;

        public override IEnumerator PerformEffect(BaseEffectArgs args)
        {
            var target = entity == EBaseEffectTarget.Source ? args.Source : args.Target;
            if (target != null)
            {
                // A dead entity is healed only when bypassDeath is set, and a null target is
                // skipped.
                if (!target.IsDead() || bypassDeath)
                {

                    target.RestorHealth(GetModifiedHealing(args.DamageModifier), args.Source);
                }
            }

            yield return null;
        }

        public virtual int GetModifiedHealing(int modifierBonus)
        {
            // Healing 5 with a modifier of 2 restores 7.
            return healing + modifierBonus;
        }
    }
}
