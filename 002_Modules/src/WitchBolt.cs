/*
 * Attack spell that remembers the last entity it hit. A recast on that same entity cannot miss,
 * while a cast on another entity first drops the old one and removes a configured status from it.
 * The remembered entity is also dropped when it dies or is disposed, through event handlers
 * attached when it is first hit.
 */
using System.Collections;
using System.Collections.Generic;
using Core.DataTypes;
using Core.Enum;
using Core.Interface;
using GameAnalyticsSDK;
using Modules.AttackSpell;
using Modules.Character;
using Modules.Effect;
using Modules.Entity;
using UnityEngine;

public class WitchBolt : HeroAttackSpell
{
    [SerializeField]
    [IdFromDatabase(typeof(StatusDataId))]
    IEntity lastTarget;
    [SerializeField]
    private StatusDataId statusToRemoveOnTargetSwitch;

    private IGamePhasesModule gamePhaseModule;

    public override IEnumerator UseAttackSpell(IEntity source, List<IEntity> targets, SquareId squareId = null)
    {
        yield return UseAttackSpellCustom(source, targets);
    }

    private IEnumerator UseAttackSpellCustom(IEntity source, List<IEntity> targets)
    {
        this.source = source;
        this.targets = targets;

        // Only the first target is used, so the list must not be empty.
        IEntity realTarget = targets[0];

        // Example: after a hit on A, a new cast on A passes canMiss as false, while a cast on B
        // clears A and passes true.
        bool canMiss = (lastTarget != null && realTarget == lastTarget) ? false : true;
        if (realTarget != lastTarget)
        {
            ClearLastTarget();
        }

        if (OnAttackSpellCast != null)
        {
            OnAttackSpellCast.Invoke(this);
        }

        var hitResults = DetermineHitResults(source, canMiss);

        bool baseEffectDone = false;
        // The base effects run on the engine's coroutine runner and signal through the callback;
        // the loop below polls that flag each frame.
        GameEngine.CoroutineRunner.Invoke(ApplyBaseEffects(() =>
        {
            baseEffectDone = true;
        }));

        //wait until hit
        while (!baseEffectDone)
        {
            yield return null;
        }

        // A target is tracked only after a non-miss on the first roll and only when none is
        // tracked, so the handlers are attached once.
        if (hitResults[0].Results[0].hitResult != EHitResult.Miss && lastTarget == null)
        {
            lastTarget = targets[0];

            var lastTargetBaseChar = lastTarget as BaseCharacter;
            lastTargetBaseChar.OnDie += OnLastTargetDie;
            lastTargetBaseChar.OnDisposed += OnLastTargetDisposed;
        }

        if (OnAttackSpellComplete != null)
        {
            OnAttackSpellComplete.Invoke(this, hitResults);
        }

        //execute attack result
        yield return GameEngine.CoroutineRunner.Invoke(OnStartResult(hitResults));
        // The median of the hit results is reported only after the result routine has finished.
        source.NotifySpellUsed(this, GetHitResultMedian(hitResults));
    }

    private void OnLastTargetDisposed(BaseEntity obj)
    {
        if (obj == (lastTarget as BaseCharacter))
        {
            ClearLastTarget();
        }
    }

    private void ClearLastTarget()
    {
        // Unsubscribes before clearing, so a dead or disposed entity no longer calls back into
        // this spell.
        if (lastTarget != null)
        {
            var lastTargetBaseChar = lastTarget as BaseCharacter;
            lastTargetBaseChar.OnDie -= OnLastTargetDie;
            lastTargetBaseChar.OnDisposed -= OnLastTargetDisposed;
            lastTargetBaseChar.RemoveStatus(statusToRemoveOnTargetSwitch);
            lastTarget = null;
        }
    }

    private void OnLastTargetDie(BaseCharacter character, IEntity source)
    {
        if (character == (lastTarget as BaseCharacter))
        {
            ClearLastTarget();
        }
    }
}
