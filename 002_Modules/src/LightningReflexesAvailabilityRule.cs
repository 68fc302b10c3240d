/*
 * Tracks the most recent at-will attack spell and reports availability while that spell still has
 * targets. Init must run first: it fetches the phases module and subscribes to spell-use and phase
 * events, which OnDestroy later removes. The record is set by an at-will spell, kept when the
 * LightningReflexes spell itself is used, and cleared by any other spell, by spending a Move
 * token, or when a hero phase ends.
 */
using Modules.AttackSpell;
using Modules.GamePhases;
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class LightningReflexesAvailabilityRule : HeroAttackSpellAvailabilityRule
{
    private UsableHeroAttackSpell lastAttackSpell = null;
    private IGamePhasesModule gamePhasesModule;

    public override void Init()
    {
        gamePhasesModule = GameEngine.Module<IGamePhasesModule>();
        UsableHeroAttackSpell.OnHeroAttackSpellUsed += OnHeroAttackSpellUsed;
        gamePhasesModule.OnPhaseStart += PhaseStart;
        gamePhasesModule.OnPhaseEnd += PhaseEnd;
    }

    /// <summary>
    /// The spell-used event is static, so without this unsubscribe it would keep calling into this
    /// destroyed component.
    /// </summary>
    private void OnDestroy()
    {
        UsableHeroAttackSpell.OnHeroAttackSpellUsed -= OnHeroAttackSpellUsed; 
        gamePhasesModule.OnPhaseStart -= PhaseStart;
        gamePhasesModule.OnPhaseEnd -= PhaseEnd;
    }

    private void OnHeroAttackSpellUsed(UsableHeroAttackSpell attackSpell)
    {
        if (attackSpell.PowerType == Core.Enum.EPowerType.AtWill)
        {
            lastAttackSpell = attackSpell;
            gamePhasesModule.CurrentHero.LastAttackUsed = lastAttackSpell;
        }
        else if (attackSpell.Id != new Core.DataTypes.AttackSpellId("LightningReflexes"))
            lastAttackSpell = null;
    }

    private void PhaseStart(IPhase phase)
    {
        // The token event belongs to each HeroPhase instance, so the handler is attached per phase
        // and detached again in PhaseEnd.
        if (phase is HeroPhase)
        {
            ((phase as HeroPhase)).OnActionTokenUsedEvent += ActionUsed;
        }
    }

    private void PhaseEnd(IPhase phase)
    {
        if(phase is HeroPhase)
        {
            ((phase as HeroPhase)).OnActionTokenUsedEvent -= ActionUsed;
            lastAttackSpell = null;
        }
    }

    private void ActionUsed(ActionToken actionToken, ActionTokenType actionTokenType)
    {
        if (actionTokenType == ActionTokenType.Move)
            lastAttackSpell = null;
    }

    public override bool Validate()
    {
        // Starts empty so that a missing or non-at-will record yields false.
        List<Core.Interface.IEntity> tokensToMove = new List<Core.Interface.IEntity>();
        if (lastAttackSpell != null)
        {
            if (lastAttackSpell.AttackSpell.PowerType == Core.Enum.EPowerType.AtWill)
                tokensToMove = gamePhasesModule.CurrentHero.GetCurrentSpellTargets(lastAttackSpell);
        }
        return tokensToMove.Count > 0;
    }
}
