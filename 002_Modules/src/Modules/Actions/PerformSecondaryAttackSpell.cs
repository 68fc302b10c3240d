/*
 * Effect that chains a serialized hero attack spell: it casts that spell from the effect's source
 * at the single effect target and waits for the spell's coroutine to finish.
 */
using System.Collections;
using System.Collections.Generic;
using Core.DataTypes;
using Core.Enum;
using Core.Interface;
using Modules.Board;
using Modules.Effect;
using Modules.Entity;
using Modules.GamePhases;
using UnityEngine;

namespace Modules.Actions
{
    public class PerformSecondaryAttackSpell : BaseEffect
    {
        [SerializeField]
        private Modules.AttackSpell.HeroAttackSpell attackSpell;

        public override IEnumerator PerformEffect(BaseEffectArgs args = null)
        {
            if (args.Source != null)
            {
                // A dead source casts only when its CanCastWhenDead flag is set; the cast to
                // BaseEntity is reached only in that dead case.
                if (!args.Source.IsDead() || ((BaseEntity)args.Source).CanCastWhenDead)
                {
                    yield return attackSpell.UseAttackSpell(args.Source, new List<IEntity>() { args.Target });
                }
            }

            yield return null;
        }
    }
}
