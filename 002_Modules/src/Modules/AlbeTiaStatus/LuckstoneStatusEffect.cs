/*
 * Turns a missed roll of the owner into a bonus: the handler on the owner's OnDiceRolledResult
 * returns attackBonus for a Miss and 0 otherwise. Each Miss costs one stack and raises the static
 * OnLuckstoneItemUsed. When the stack reaches exactly zero, it also removes one
 * itemToDestroyAfterUse from the hero's inventory.
 */
using System;
using System.Collections;
using Core;
using Core.DataTypes;
using Core.Interface;
using UnityEngine;
using Core.Enum;
using Modules.AttackSpell;
using Modules.Character;
using Modules.Inventory;

namespace Modules.AlbeTiaStatus
{
    /// <summary>
    ///     <para> luckstone effect</para>
    /// </summary>
    public class LuckstoneStatusEffect : BaseStatusEffect
    {
        [SerializeField]
        private int attackBonus;
        [SerializeField, IdFromDatabase(typeof(ItemId))]
        ItemId itemToDestroyAfterUse;
        IEntity owner;
        ICompositeStatus status;
        public static Action<IEntity> OnLuckstoneItemUsed = a => { };

        public LuckstoneStatusEffect()
        {
        }

        public override void Init(StatusId id, IEntity owner, ICompositeStatus status)
        {
            this.status = status;
            this.owner = owner;
            owner.Dice.OnDiceRolledResult += OnDiceRollResult;
        }

        /// <summary>
        /// For example, with attackBonus 2 and a stack of 1, a Miss returns 2, drops the stack to 0
        /// and removes the item, while a hit returns 0 and changes nothing. The owner must be a
        /// BaseHero for the inventory cast.
        /// </summary>
        private int OnDiceRollResult(EHitResult result, int resultValue, DiceRoller roller)
        {
            if (result == EHitResult.Miss)
            {
                status.ModifyStack(-1);
                if(status.Stack == 0)
                {
                    var inventoryModule = GameEngine.Module<IInventoryModule>();
                    inventoryModule.RemoveItemFromInventory(itemToDestroyAfterUse, ((BaseHero)owner).InventoryId, 1);
                }
                if(OnLuckstoneItemUsed != null){
                    OnLuckstoneItemUsed(owner);
                }
                return attackBonus;
            }
            return 0;
        }

        public override void Dispose()
        {
            owner.Dice.OnDiceRolledResult -= OnDiceRollResult; ;
        }
    }
}
