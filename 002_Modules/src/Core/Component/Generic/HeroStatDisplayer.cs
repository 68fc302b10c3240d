/*
 * Makes a stat display follow the active hero. On Awake it subscribes to phase starts from the
 * game phases module, and each time a HeroPhase begins it switches to that module's current hero.
 * The subscription is removed on destroy, before the base class unregisters its stat listener.
 */
using Core.Interface;
using Modules.Character;
using Modules.AlbeTiaStats;
using Modules.GamePhases;
using UnityEngine;


namespace Core.Component.Generic
{
    public class HeroStatDisplayer : StatDisplayer
    {
        private IGamePhasesModule gamePhasesModule;

        private void Awake()
        {
            gamePhasesModule = GameEngine.Module<IGamePhasesModule>();
            gamePhasesModule.OnPhaseStart += OnTurnBegin;
        }

        private void OnTurnBegin(IPhase phase)
        {
            if (!(phase is HeroPhase)) return;

            SwitchHero(gamePhasesModule.CurrentHero);
        }
        
        protected override void OnDestroy()
        {
            gamePhasesModule.OnPhaseStart -= OnTurnBegin;
            base.OnDestroy();
        }
    }
}
