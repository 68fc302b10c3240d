/*
 * Manual smoke test that drives IInventoryModule through its public API: it creates inventories,
 * adds and removes items, trades between inventories and moves a random stealable item.
 */
using Core.DataTypes;
using Core.Interface;
using UnityEngine;

namespace Modules.Inventory
{
    public class InventoryTest
    {
        public InventoryTest()
        {

        }

        public void StartTest()
        {
            IInventoryModule inventoryModule = GameEngine.Module<IInventoryModule>();
            InventoryId playerInventory = inventoryModule.GetPlayerInventoryId();
            InventoryId playerInventory2 = new InventoryId("test");
            // A generated, non-persistent inventory named from the module's counter.
            InventoryId playerInventory3 = inventoryModule.CreateInventory(false);

            // Registers the custom id first; AddItemToInventory would throw on an id that is not
            // registered.
            inventoryModule.CreateInventory(playerInventory2, true);
            //Add
            inventoryModule.AddItemToInventory(new ItemId("PouchOfCopper"), playerInventory, 2);
            //Remove
            inventoryModule.RemoveItemFromInventory(new ItemId("PouchOfCopper"), playerInventory, 1);
            //Trade
            inventoryModule.AddItemToInventory(new ItemId("Gold"), playerInventory2, 1000);
            inventoryModule.AddItemToInventory(new ItemId("Gold"), playerInventory2, 1000);
            inventoryModule.AddItemToInventory(new ItemId("PouchOfCopper"), playerInventory2, 1);
            inventoryModule.AddItemToInventory(new ItemId("PouchOfCopper"), playerInventory2, 1000);
            // Moves up to 100 Gold to the player inventory; the trade caps at what the source
            // stack holds.
            inventoryModule.TradeItemInventory(new ItemId("Gold"), playerInventory2, playerInventory, 100);
            var stealableItems = inventoryModule.GetStealableItemsFromInventory(playerInventory2);
            if (stealableItems.Count > 0)
            {
                // Unity's integer Random.Range excludes the upper bound, so the index is always
                // within the list.
                var toTrade = Random.Range(0, stealableItems.Count);
                inventoryModule.TradeItemInventory(stealableItems[toTrade], playerInventory2, playerInventory3, 100);
            }
        }
    }
}
