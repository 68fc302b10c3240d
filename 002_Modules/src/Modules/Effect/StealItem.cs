/*
 * Moves one random stealable item from one character's inventory to the other's. The entity field
 * names the side that is robbed: with Source, the item goes from the source to the target;
 * otherwise it goes from the target to the source. An empty stealable list ends the effect with
 * nothing traded.
 */
using System.Collections;
using System.Collections.Generic;
using Core.DataTypes;
using Core.Interface;
using Modules.Character;
using Modules.Inventory;
using UnityEngine;

namespace Modules.Effect
{
    public class StealItem : BaseEffect
    {
        [SerializeField]
        protected EBaseEffectTarget entity;

        public override IEnumerator PerformEffect(BaseEffectArgs args)
        {
            IInventoryModule inventoryModule = GameEngine.Module<IInventoryModule>();

            IEntity target = entity == EBaseEffectTarget.Source ? args.Source : args.Target;
            IEntity source = entity == EBaseEffectTarget.Source ? args.Target : args.Source;

            List<ItemId> targetInv =
                inventoryModule.GetStealableItemsFromInventory((target as BaseCharacter).InventoryId);
            if (targetInv.Count <= 0)
            {
                yield break;
            }

            // Random.Range with int arguments excludes the upper bound, so every index can be
            // picked; the trade moves a quantity of 1.
            ItemId item = targetInv[Random.Range(0, targetInv.Count)];
            inventoryModule.TradeItemInventory(item, (target as BaseCharacter).InventoryId,
                (source as BaseCharacter).InventoryId, 1);
            yield return null;
        }
    }
}
