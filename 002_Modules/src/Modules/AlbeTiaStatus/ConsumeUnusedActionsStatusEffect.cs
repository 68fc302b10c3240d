/*
 * At the end of the owner's hero turn, spends the status's stacks to remove leftover action tokens
 * of the configured type or of MoveOrAction. The effect subscribes to the current HeroPhase's
 * OnUnusedActionTokensEvent in one of two places: at Init when the owner is already the active
 * hero, or in OnOwnerActivation on each later activation. The handler unsubscribes itself before
 * doing any work, so each subscription handles a single report. Dispose unsubscribes from whatever
 * hero phase is current.
 */
using System;
using System.Collections;
using Core;
using Core.DataTypes;
using Core.Interface;
using UnityEngine;
using Modules.GamePhases;
using System.Linq;
using System.Collections.ObjectModel;
using System.Collections.Generic;

namespace Modules.AlbeTiaStatus
{
    /// <summary>
    ///     <para>Consume unused attack (or move) of the owner when his end phase</para>
    /// </summary>
    public class ConsumeUnusedActionsStatusEffect : BaseStatusEffect
    {
        [SerializeField]
        private ActionTokenType actionType;
        IGamePhasesModule phaseModule;
        ICompositeStatus status;

        public ConsumeUnusedActionsStatusEffect()
        {
        }

        public override void Init(StatusId id, IEntity owner, ICompositeStatus status)
        {
            phaseModule = GameEngine.Module<IGamePhasesModule>();
            // Called before status is stored; only the handler reads status, and it runs later.
            CheckIfOwnerIsActivated(owner);
            this.status = status;
        }

        private void CheckIfOwnerIsActivated(IEntity owner)
        {
            var gamePhaseModule = GameEngine.Module<IGamePhasesModule>();
            var currentPhase = gamePhaseModule.CurrentPhase;
            var heroPhase = currentPhase as HeroPhase;
            // Outside a hero phase there is no event to join; OnOwnerActivation subscribes at the
            // next activation instead.
            if (heroPhase == null) { return; }
            if (gamePhaseModule.CurrentHero == owner)
            {
                heroPhase.OnUnusedActionTokensEvent += OnUnusedActionTokens;
            }
        }

        public override IEnumerator OnOwnerActivation()
        {
            var currentPhase = phaseModule.CurrentPhase;
            var heroPhase = currentPhase as HeroPhase;
            if (heroPhase == null) { yield break; }
            heroPhase.OnUnusedActionTokensEvent += OnUnusedActionTokens;
        }


        private void OnUnusedActionTokens(ReadOnlyCollection<ActionToken> unusedActions)
        {
            var currentPhase = phaseModule.CurrentPhase;
            var heroPhase = currentPhase as HeroPhase;
            if (heroPhase == null) { return; }
            // Unhooking first makes the handler run once per subscription, matching the fresh
            // subscription made at each activation.
            heroPhase.OnUnusedActionTokensEvent -= OnUnusedActionTokens;

            // Each pass removes one matching token and one stack. With 2 stacks and three matching
            // tokens, two passes run and the loop ends when the stack reaches 0.
            while (status.Stack > 0 && unusedActions.Any(a => a.Type == ActionTokenType.MoveOrAction || a.Type == actionType))
            {
                heroPhase.RemoveOneActionTokenOfType(new ActionTokenType[] { actionType, ActionTokenType.MoveOrAction }, 1);
                status.ModifyStack(-1);
            }
        }



        public override void Dispose()
        {
            var currentPhase = phaseModule.CurrentPhase;
            var heroPhase = currentPhase as HeroPhase;
            if (heroPhase == null) { return; }
            heroPhase.OnUnusedActionTokensEvent -= OnUnusedActionTokens;
        }
    }
}
