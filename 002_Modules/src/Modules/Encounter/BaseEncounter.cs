/*
 * Defines an encounter whose names, effects and targeting conditions are set in the inspector.
 * Init must run first, to supply the fake entity used as source and the asset request that Dispose
 * later unloads. PlayEncounter lets the targeting conditions fill a shared target list. It stops
 * unless at least one condition passed and a target was found. Otherwise it starts the base
 * effects and the encounter behaviours as two coroutines on the global runner and yields each
 * frame until both report completion.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Torrotor.Framework.AssetBundle;
using Core.DataTypes;
using Core.Interface;

using Modules.Actions;
using Modules.Behaviours.Conditions;
using Modules.Effect;
using UnityEngine;

namespace Modules.Encounter
{
    public class BaseEncounter : MonoBehaviour, IEncounter
    {
        [SerializeField] protected bool allowCancel;
        [LocId, SerializeField] protected string encounterName;
        [LocId, SerializeField] protected string encounterDescription;
        [LocId, SerializeField] protected string encounterEffect;

        [SerializeField] protected List<BaseEffect> baseEffects;
        [SerializeField] protected List<BaseBehaviourCondition> targetingConditions;
        [SerializeField] protected List<BaseBehaviour> encounterEffects;
        
        private IEntity fakeEntity;
        private IAssetRequest<GameObject> request;

        public string EncounterName => encounterName;
        public string EncounterDescription => encounterDescription;
        public IEntity FakeEntity => fakeEntity;
        public bool AllowCancel => allowCancel;
        public string EncounterEffect => encounterEffect;
        public void Init(IEntity fakeEntity, IAssetRequest<GameObject> request)
        {
            this.fakeEntity = fakeEntity;
            this.request = request;
        }

        public IEnumerator PlayEncounter()
        {
            Debug.Log("## Encounter ## " + encounterName);
            var targets = new List<IEntity>();
            var valid = false;
            foreach (var condition in targetingConditions)
            {
                // The non-short-circuit |= runs every condition even after one has passed, so all
                // of them add to targets; for example, results false then true give valid true.
                valid |= condition.ValidateCondition(FakeEntity, targets);
            }
            
            // Both a passing condition and a non-empty target list are required; a true result
            // with zero targets still ends the encounter.
            if (targets.Count == 0 || !valid)
            {
                yield break;
            }
            
            bool waitingForBaseEffect = true;
            // The lambda captures the local flag, so the coroutine clears it from the runner when
            // it finishes.
            GameEngine.CoroutineRunner.Invoke(PlayBaseEffect(FakeEntity, () => { waitingForBaseEffect = false; }));
            
            bool waitingForEncounterEffects = true;
            GameEngine.CoroutineRunner.Invoke(PlayEncounterEffect(FakeEntity, targets, () => { waitingForEncounterEffects = false; }));

            // Both coroutines run at the same time; this loop returns only after both have called
            // back.
            while (waitingForBaseEffect || waitingForEncounterEffects)
            {
                yield return null;
            }
        }

        protected IEnumerator PlayBaseEffect(IEntity source, Action onDone)
        {
            // The tile id is derived from the source's current position, alongside a zero value
            // and an empty dice roll result.
            var baseEffectArgs = new BaseEffectArgs(source, GameEngine.Module<IBoardModule>().GetTileIdFromPosition(source.Position),0, new DiceRoller.DiceRollResult());
            
            foreach (var effect in baseEffects)
            {
                // Effects run in list order, each awaited before the next, and all share the one
                // args object.
                yield return effect.PerformEffect(baseEffectArgs);
            }
            
            onDone();
        }

        protected IEnumerator PlayEncounterEffect(IEntity source, List<IEntity> targets, Action onDone)
        {
            var interrupt = false;
            Action onInterrupt = () => { interrupt = true; };

            foreach (var effect in encounterEffects)
            {
                // Behaviours run one after another with the same source and target list.
                yield return effect.DoBehaviour(source, targets, onInterrupt);
            }
            
            onDone();
        }

        public AttackSpellId GetAttackSpellId()
        {
            foreach (var baseBehavior in encounterEffects)
            {
                // This is an exact type match, so subclasses of PerformAttackSpell are not found;
                // the first match wins and null is returned when none matches.
                if (baseBehavior.GetType() == typeof(Actions.PerformAttackSpell))
                {
                    return ((PerformAttackSpell)baseBehavior).SpellId;
                }
            }

            return null;
        }

        public void Dispose()
        {
            // Unloads the request handed over in Init, so Init must have run before this.
            request.Unload();
        }
    }
}
