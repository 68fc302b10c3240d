/*
 * Healing effect whose PerformEffect ends at once without healing; GetModifiedDamage returns the
 * same healing-plus-bonus sum as GetModifiedHealing.
 */
using System.Collections;
using Core.Enum;
using Core.Interface;
using UnityEngine;

namespace Modules.Effect
{
    public class FakeApplyHealing : ApplyHealing
    {
        public override IEnumerator PerformEffect(BaseEffectArgs args)
        {

            yield break;
        }

        public virtual int GetModifiedDamage(int modifierBonus)
        {
            return healing + modifierBonus;
        }
    }
}
