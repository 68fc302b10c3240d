/*
 * An attack spell whose result phase ignores rolled hits and targets. It applies the Hit effect
 * list logicOccurences times with no target, and waits on each pass before starting the next.
 */
using Core.DataTypes;
using Core.Interface;
using static DiceRoller;
using Modules.Effect;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using UnityEngine;

namespace Modules.AttackSpell
{
    public class NoTargetAttackSpell : AttackSpell
    {
        public NoTargetAttackSpell() : base()
        {
        }


        protected override IEnumerator OnStartResult(List<HitResults> hitResults)
        {
            for(int i = 0; i < logicOccurences; ++i)
            {
                // Each pass builds a DiceRollResult of 0 marked Hit and passes null for the target
                // and the callback. With logicOccurences at 0 or less, no effect runs.
                yield return GameEngine.CoroutineRunner.Invoke(ApplyResultEffects(null, GetEffectList(Core.Enum.EHitResult.Hit), new DiceRollResult(0, Core.Enum.EHitResult.Hit), null));
            }
        }

        protected override IEnumerator ApplyResultEffects(IEntity target, 
                                                          ReadOnlyCollection<BaseEffect> effects,
                                                          DiceRollResult hitResult,
                                                          Action onDone)
        {
            foreach(var be in effects)
            {
                // Effects run in list order and each is awaited. Each gets the spell's source, the
                // given target and the source's damage modifier for PowerType.
                yield return be.PerformEffect(new BaseEffectArgs(source, target, source.GetDamageModifier(PowerType), hitResult));
            }
        }
    }
}
