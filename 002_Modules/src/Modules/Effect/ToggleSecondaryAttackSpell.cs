/*
 * An effect that adds or removes one attack spell, chosen by spellId, on the source hero,
 * depending on toggleMode.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Core.Interface;
using Modules.Character;
using Core.DataTypes;

namespace Modules.Effect
{
    public class ToggleSecondaryAttackSpell : BaseEffect
    {
        public enum EToggleSecondarySpellMode
        {
            AddSpell,
            RemoveSpell
        }

        [SerializeField][IdFromDatabase(typeof(AttackSpellId))]
        private AttackSpellId spellId;
        [SerializeField]
        private EToggleSecondarySpellMode toggleMode;

        public override IEnumerator PerformEffect(BaseEffectArgs args)
        {
            // A source that is not a hero ends the effect at once with no change, and a null args
            // throws.
            if (!(args.Source is BaseHero)) { yield break; }

            BaseHero hero = (BaseHero) args.Source;

            switch(toggleMode)
            {
                case EToggleSecondarySpellMode.AddSpell:
                    // Adding is waited on through the hero's returned value, while removal
                    // completes synchronously.
                    yield return hero.AddAttackSpell(spellId);
                    break;
                case EToggleSecondarySpellMode.RemoveSpell:
                    hero.RemoveAttackSpell(spellId);
                    break;
            }
        }
    }
}
