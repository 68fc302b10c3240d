/*
 * Cancels the spawn of entities of one configured type by answering true from the OnEntitySpawn
 * callback, which Init subscribes on the game phases module. Spawns of other types pass, as do
 * monsters flagged CannotBeCancelled and, unless isGlobalUse is set, spawns outside the owner's
 * hero turn. Each block may cost a stack, shows a localized floating text on the owner and, when
 * an item is configured, raises the static OnMonsterBlockByItem. Dispose unsubscribes only once,
 * and OnDestroy calls it.
 */
using System;
using Core;
using Core.DataTypes;
using Core.Interface;
using UnityEngine;
using I2.Loc;
using Modules.Character;
using Core.Enum;
using Modules.Inventory;

namespace Modules.AlbeTiaStatus
{
    /// <summary>
    ///     <para>Blocks the spawn of an entity of a given type and shows a floating text on the owner.</para>
    /// </summary>
    public class BlockEntitySpawnStatusEffect : BaseStatusEffect
    {
        [SerializeField]
        ItemData itemThatTriggerEffect;
        [SerializeField]
        private EEntityType typeToBlock;
        [SerializeField]
        private bool consumeStack;
        [SerializeField]
        private bool isGlobalUse;
        
        IEntity owner;
        ICompositeStatus status;
        private bool disposed = false;
        
        public static Action<ItemData> OnMonsterBlockByItem = a => { };
        public BlockEntitySpawnStatusEffect()
        {
        }

        public override void Init(StatusId id, IEntity owner, ICompositeStatus status)
        {
            this.owner = owner;
            this.status = status;
            var gamePhaseModule = GameEngine.Module<IGamePhasesModule>();
            gamePhaseModule.OnEntitySpawn += OnEntitySpawn;
        }

        private bool OnEntitySpawn(IEntity spawned)
        {
            // Any failed check returns false, so the spawn goes ahead.
            if(typeToBlock != spawned.Type){ return false;}
            if(spawned is BaseMonster && (spawned as BaseMonster).CannotBeCancelled){
                return false;
            }
            

            if(!isGlobalUse)
            {
                if(GameEngine.Module<IGamePhasesModule>().CurrentHero != owner){
                    return false;
                }
            }
            // Only the stack is reduced; no inventory item is removed when it runs out.
            if(consumeStack){
                status.ModifyStack(-1);
            }

            owner.ShowFloatingText(LocalizationManager.GetTermTranslation("InGame/HUD/Combat/EntityBlock_ID"), FloatingTextItem.FloatingTextType.ItemUsed);
            // The event is skipped when no item is configured.
            if(itemThatTriggerEffect != null && OnMonsterBlockByItem != null)
            {
                OnMonsterBlockByItem(itemThatTriggerEffect);
            }
            return true;
        }

        public override void Dispose()
        {
            if(disposed){
                return;
            }
            
            var gamePhaseModule = GameEngine.Module<IGamePhasesModule>();
            gamePhaseModule.OnEntitySpawn -= OnEntitySpawn;
            disposed = true;
        }

        private void OnDestroy()
        {
            Dispose();
        }
    }
}
