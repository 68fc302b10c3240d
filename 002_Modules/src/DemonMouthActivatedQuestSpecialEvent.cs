/*
 * Quest event that, when activated, starts the game phase module's demon mouth switch flow on the
 * coroutine runner, passing the configured tile design to create.
 */
using Core.DataTypes;
using Modules;
using Modules.Board;
using UnityEngine;
using IBoardModule = Core.Interface.IBoardModule;

public class DemonMouthActivatedQuestSpecialEvent : QuestSpecialEvent
{
    [SerializeField, IdFromDatabase(typeof(TileDesignId))] private TileDesignId tileToCreate;

    public override void ActivateEvent()
    {
        IGamePhasesModule gamePhaseModule = GameEngine.Module<IGamePhasesModule>();
        // The result of Invoke is not kept, so ActivateEvent returns without waiting for the flow
        // to end.
        GameEngine.CoroutineRunner.Invoke(gamePhaseModule.DemonMouthSwitchFlow(tileToCreate));
    }

    public override void Dispose()
    {
        base.Dispose();
    }
}
