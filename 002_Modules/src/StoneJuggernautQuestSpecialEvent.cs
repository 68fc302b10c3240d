/*
 * Quest event that acts on the first pre-villain phase after activation. It replaces the first
 * sleepy stone juggernaut found on the board with the configured entity on the same square. The
 * handler removes itself after one run, whether or not a juggernaut was found, so the swap happens
 * at most once per activation. Dispose also removes it in case no phase has run yet.
 */
using System.Collections;
using Core.DataTypes;
using Core.Enum;
using Modules;
using Modules.Board;
using UnityEngine;
using IBoardModule = Core.Interface.IBoardModule;

public class StoneJuggernautQuestSpecialEvent : QuestSpecialEvent
{
    [SerializeField, IdFromDatabase(typeof(EntityId))] private EntityId juggernautEntityId;

    public override void ActivateEvent()
    {
        IGamePhasesModule gamePhasesModule = GameEngine.Module<IGamePhasesModule>();

        gamePhasesModule.OnPreVilainPhase += OnPreVilainPhase;

        base.ActivateEvent();
    }

    private IEnumerator OnPreVilainPhase()
    {
        IBoardModule boardModule = GameEngine.Module<IBoardModule>();
        IGamePhasesModule gamePhasesModule = GameEngine.Module<IGamePhasesModule>();
        var targetValidation = new TargetValidation(EEntityType.SleepyStoneJuggernaut);
        var entities = boardModule.GetAllEntity(new System.Collections.Generic.List<TargetValidation>() { targetValidation });
        // Only entities[0] is replaced, and any other sleepy juggernauts stay on the board.
        if (entities.Count > 0)
        {
            var fakeJuggernautEntity = entities[0];
            // The square is looked up before the entity is removed, so that the spawn goes to the
            // square the entity held.
            var squareId = boardModule.GetSquareIdFromEntity(fakeJuggernautEntity);
            boardModule.RemoveEntityFromSquare(squareId, fakeJuggernautEntity);
            fakeJuggernautEntity.Dispose();
            yield return gamePhasesModule.SpawnEntity(juggernautEntityId, squareId);
        }
        // This runs after the spawn coroutine returns, so the next pre-villain phase no longer
        // triggers the handler.
        gamePhasesModule.OnPreVilainPhase -= OnPreVilainPhase;
    }

    public override void Dispose()
    {
        base.Dispose();
        IGamePhasesModule gamePhasesModule = GameEngine.Module<IGamePhasesModule>();
        // Removing a handler that is not subscribed does nothing, so this is harmless after the
        // handler has already removed itself.
        gamePhasesModule.OnPreVilainPhase -= OnPreVilainPhase;
    }
}
