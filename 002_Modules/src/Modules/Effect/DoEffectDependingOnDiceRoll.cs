namespace Modules.Effect
{
    using System.Collections;
    using UnityEngine;
    using Core.Interface;

    /// <summary>
    /// Applies a different effect depending on dice roll
    /// </summary>
    /// <seealso cref="Modules.Effect.BaseEffect" />
    public class DoEffectDependingOnDiceRoll : BaseEffect
    {
        [SerializeField]
        private BaseEffect effectIfDiceIsOver;

        [SerializeField]
        private BaseEffect effectIfDiceIsUnder;

        [SerializeField]
        private int minEffectValue;

        /// <summary>
        /// A roll equal to minEffectValue counts as over. A null branch simply does nothing.
        /// </summary>
        public override IEnumerator PerformEffect(BaseEffectArgs args)
        {
            var baseRoll = args.RollResult.baseRollValue;

            if(baseRoll >= minEffectValue)
            {
                if(this.effectIfDiceIsOver != null)
                {
                    yield return this.effectIfDiceIsOver.PerformEffect(args);
                }
            }
            else if(this.effectIfDiceIsUnder != null)
            {
                yield return this.effectIfDiceIsUnder.PerformEffect(args);
            }

            yield return null;
        }

        /// <summary>
        /// The type of effectIfDiceIsOver is checked, and the value is taken from
        /// effectIfDiceIsOver. It returns 0 when the check fails.
        /// </summary>
        public int GetModifiedDamage(IEntity source, int damageModifier)
        {
            return this.effectIfDiceIsOver is ApplyDamage ? ((ApplyDamage)this.effectIfDiceIsOver).GetModifiedDamage(source, damageModifier) : 0;
        }

        public int GetModifiedHealing(int healingModifier)
        {
            return this.effectIfDiceIsOver is ApplyHealing ? ((ApplyHealing)this.effectIfDiceIsOver).GetModifiedHealing(healingModifier) : 0;
        }
    }
}
