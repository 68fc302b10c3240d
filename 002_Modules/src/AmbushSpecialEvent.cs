/*
 * Quest event that, once activated, subscribes to the pre-villain phase, so each pre-villain phase
 * requests the configured encounter for the current hero, plays it and then disposes it. The
 * handler stays subscribed until Dispose removes it. ActivateEvent and Dispose therefore have to
 * be called in pairs, or the encounter keeps firing every turn.
 */
using System.Collections;
using Core.DataTypes;
using Core.Interface;
using Modules.Character;
using UnityEngine;

public class AmbushSpecialEvent : QuestSpecialEvent
{
    [SerializeField, IdFromDatabase(typeof(EncounterId))]
    private EncounterId encounterId;

    public override void ActivateEvent()
    {
        IGamePhasesModule gamePhasesModule = GameEngine.Module<IGamePhasesModule>();

        gamePhasesModule.OnPreVilainPhase += OnPreVilainPhase;
    }

    private IEnumerator OnPreVilainPhase()
    {
        BaseHero currentHero = GameEngine.Module<IGamePhasesModule>().CurrentHero;
        IEncounterModule encounterModule = GameEngine.Module<IEncounterModule>();
        IEncounterRequest encounterRequest = encounterModule.GetEncounterRequest(encounterId, currentHero);

        // The request is yielded first so that the encounter it holds is ready before
        // PlayEncounter runs on it.
        yield return encounterRequest;
        yield return GameEngine.CoroutineRunner.Invoke(encounterRequest.encounter.PlayEncounter());

        // The encounter is disposed only after the yielded PlayEncounter coroutine has returned.
        encounterRequest.encounter.Dispose();
    }

    public override void Dispose()
    {
        IGamePhasesModule gamePhasesModule = GameEngine.Module<IGamePhasesModule>();
        gamePhasesModule.OnPreVilainPhase -= OnPreVilainPhase;
        
        base.Dispose();
    }
}
