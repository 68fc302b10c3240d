/*
 * Gives a hero owner back a power after a spell use that matches the configured filters. Init
 * subscribes OnSpellUsed to the owner's OnAfterSpellUsed, and Dispose unsubscribes it. Each filter
 * is optional: checkPowerType compares the spell's power type, checkHitType compares the hit
 * result, and a cleared flag lets every value through. When consummeStack is set, each successful
 * refund costs one stack, may destroy an item once the stack reaches zero, and raises the static
 * OnSpellRefundUse.
 */
using System;
using System.Collections;
using Core;
using Core.DataTypes;
using Core.Interface;
using UnityEngine;
using Modules.AttackSpell;
using Core.Enum;
using Modules.Character;
using Modules.Inventory;

namespace Modules.AlbeTiaStatus
{
    /// <summary>
    ///     <para>refund if the owner uses a certain power type and miss</para>
    /// </summary>
     public class ConditionnalRefundStatusEffect : BaseStatusEffect
    {
        [SerializeField]
        bool checkPowerType;
        [SerializeField]
        EPowerType powerType;
        [SerializeField]
        bool checkHitType;
        [SerializeField]
        EHitResult hitType;
        [SerializeField]
        bool consummeStack;
        [SerializeField, IdFromDatabase(typeof(ItemId))]
        ItemId itemToDestroyAfter;
        IEntity owner;
        ICompositeStatus status;
        public static Action<string, AttackSpell.AttackSpell> OnSpellRefundUse = (a, b) => { };

        public ConditionnalRefundStatusEffect()
        {
        }

        public override void Init(StatusId id, IEntity owner, ICompositeStatus status)
        {
            this.owner = owner;
            this.status = status;
            owner.OnAfterSpellUsed += OnSpellUsed;
        }

        public void OnSpellUsed(AttackSpell.AttackSpell attackSpell, EHitResult result)
        {
           
            // For example, checkPowerType with Daily plus checkHitType with Miss refunds only
            // daily spells that missed; a daily spell that hits returns at the hit check.
            if(checkPowerType)
            {
                if(powerType != attackSpell.PowerType){
                    return;
                }
            }
            if(checkHitType)
            {
                if(hitType != result){
                    return;
                }
            }

            // Only a hero owner can be refunded; any other owner falls through with no effect.
            var hero = owner as BaseHero;
            if(hero != null)
            {
                var refund = hero.RechargePower(attackSpell.Id);
                // Stacks are spent only when RechargePower reports a refund; a false result leaves
                // the status untouched and raises no event.
                if(consummeStack && refund)
                {
                    var itemName = ((BaseStatus)status).Data.TitleId;
                    status.ModifyStack(-1);
                    
                    // The stack is checked for exactly zero, and the item is removed only when its
                    // id is set and valid.
                    if(status.Stack == 0)
                    {
                        if (itemToDestroyAfter != null && itemToDestroyAfter.IsValid)
                        {
                            var inventoryModule = GameEngine.Module<IInventoryModule>();
                            inventoryModule.RemoveItemFromInventory(itemToDestroyAfter, hero.InventoryId, 1, true);
                        }
                    }

                    if(OnSpellRefundUse!=null){
                        OnSpellRefundUse(itemName, attackSpell);
                    }
                }
            }
        }

		public override void Dispose()
		{
			owner.OnAfterSpellUsed -= OnSpellUsed;

        }
    }
}
