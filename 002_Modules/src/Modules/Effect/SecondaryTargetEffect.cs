/*
 * Gathers extra targets through a list of conditions evaluated from the source or target, then
 * runs a list of effects on each gathered target in turn. The targets list starts empty and is
 * shared by every condition; if any condition fails, nothing is played. Each target gets new args
 * that keep the original source, damage modifier and roll result, and its effects run on the
 * coroutine runner while this routine waits for them to finish before going on.
 */
namespace Modules.Effect
{
    using Core.Interface;
    using Modules.Behaviours.Conditions;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using UnityEngine;

    public class SecondaryTargetEffect : BaseEffect
    {
        [SerializeField]
        private EBaseEffectTarget targetingSource;
        [SerializeField]
        protected List<BaseBehaviourCondition> targetConditions;
        [SerializeField]
        protected List<BaseEffect> effects;

        public override IEnumerator PerformEffect(BaseEffectArgs args = null)
        {
            List<IEntity> targets = new List<IEntity>();

            if(FindTargets(this.targetingSource == EBaseEffectTarget.Source ? args.Source : args.Target, targets))
            {
                yield return this.PlayEffecOnTargets(args, targets);
            }
        }

        private bool FindTargets(IEntity source, List<IEntity> targets)
        {
            // Stops at the first failing condition; with no conditions it returns true with an
            // empty list, so nothing plays.
            foreach(var c in targetConditions)
            {
                if(!c.ValidateCondition(source, targets))
                {
                    return false;
                }
            }

            return true;
        }

        private IEnumerator PlayEffecOnTargets(BaseEffectArgs args, List<IEntity> targets)
        {
            int waitingCount = 0;

            foreach (var target in targets)
            {
                waitingCount++;
                var targetArgs = new BaseEffectArgs(args.Source, target, args.DamageModifier, args.RollResult, null);

                // waitingCount returns to 0 only when onDone runs after the last effect, so
                // targets are handled one after another.
                GameEngine.CoroutineRunner.Invoke(this.ApplyResultEffects(targetArgs, () => waitingCount--));

                while(waitingCount > 0)
                {
                    yield return null;
                }
            }
        }

        private IEnumerator ApplyResultEffects(BaseEffectArgs args, Action onDone)
        {
            // Effects run in list order, each finishing before the next starts.
            foreach (var be in effects)
            {
                yield return be.PerformEffect(args);
            }

            onDone();
        }
    }
}
