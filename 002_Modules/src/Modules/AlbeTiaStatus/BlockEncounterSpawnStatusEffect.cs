/*
 * Lets the owner cancel an encounter spawn, optionally only on hard tiles and only by chance, and
 * handles the stack and item bookkeeping that follows. Init subscribes OnEncounterSpawn to the
 * game phases module, and a return of true blocks the spawn. Dispose unsubscribes only once, and
 * OnDestroy calls it. A blocked spawn shows a localized floating text on the owner and raises the
 * static OnEncounterBlockByItem with the configured item.
 */
using System;
using System.Collections;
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
    ///     <para>Blocks the spawn of an encounter and shows a floating text on the owner.</para>
    /// </summary>
    public class BlockEncounterSpawnStatusEffect : BaseStatusEffect
    {

        /// <summary>
        /// Probability of blocking, consulted only when onlyHardTile is set; otherwise every spawn
        /// that passes the hero check is blocked.
        /// </summary>
        [SerializeField]
        [Range(0, 1)]
        private float blockChance = 1;
        [SerializeField]
        private bool consumeStack;
        [SerializeField]
        private bool isGlobalUse;
        [SerializeField]
        private bool onlyHardTile;
        [SerializeField]
        private bool destroyItemAfterStackConsumed;
        [SerializeField]
        private ItemData itemThatTriggerEffect;
        [SerializeField, IdFromDatabase(typeof(ItemId))]
        private ItemId itemToDestroyAfterStackConsumed;
        IEntity owner;
        ICompositeStatus status;
        private bool disposed = false;

        /// <summary>
        /// Static and shared by all instances; it starts as an empty handler, so raising it doesn't
        /// need a subscriber.
        /// </summary>
        public static Action<ItemData> OnEncounterBlockByItem = a => { };

        public BlockEncounterSpawnStatusEffect()
        {
        }

        public override void Init(StatusId id, IEntity owner, ICompositeStatus status)
        {
            this.owner = owner;
            this.status = status;
            var gamePhaseModule = GameEngine.Module<IGamePhasesModule>();
            gamePhaseModule.OnEncounterSpawn += OnEncounterSpawn;
        }

        private bool OnEncounterSpawn(bool isHardTile)
        {
            // Unless isGlobalUse is set, only spawns during the owner's own hero turn are blocked.
            if(!isGlobalUse && GameEngine.Module<IGamePhasesModule>().CurrentHero != owner){
                return false;
            }
            if(onlyHardTile)
            {
                if(isHardTile)
                {
                    // Blocks when the roll is at most blockChance. With blockChance 0.25, a roll
                    // of 0.6 lets the encounter spawn and a roll of 0.2 blocks it; with
                    // blockChance 1, every hard-tile spawn is blocked.
                    float rng = UnityEngine.Random.Range(0f,1f);
                    if(rng > blockChance){
                        return false;
                    }
                }else{
                    return false;
                }
            }

            // Each block costs one stack. Once the stack is zero or below and the owner is a
            // character, one unit of itemToDestroyAfterStackConsumed is taken from its inventory.
            if(consumeStack){
                status.ModifyStack(-1);
                if(destroyItemAfterStackConsumed)
                {
                    if(owner is BaseCharacter)
                    {
                        if(status.Stack <= 0){
                            var inventoryModule = GameEngine.Module<IInventoryModule>();
                            inventoryModule.RemoveItemFromInventory(itemToDestroyAfterStackConsumed,(owner as BaseCharacter).InventoryId, 1);
                        }
                    }
                }
            }
            owner.ShowFloatingText(LocalizationManager.GetTermTranslation("InGame/HUD/Combat/EncounterBlock_ID"), FloatingTextItem.FloatingTextType.ItemUsed);
            if(OnEncounterBlockByItem != null){
                OnEncounterBlockByItem(itemThatTriggerEffect);
            }
            return true;
        }

        public override void Dispose()
        {
            // Makes an explicit Dispose followed by OnDestroy unsubscribe only once.
            if(disposed){
                return;
            }
            var gamePhaseModule = GameEngine.Module<IGamePhasesModule>();
            gamePhaseModule.OnEncounterSpawn -= OnEncounterSpawn;
            disposed = true;
        }

        private void OnDestroy()
        {
            Dispose();
        }
    }
}
