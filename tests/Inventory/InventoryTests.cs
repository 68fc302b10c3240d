using System.IO;
using Core.DataTypes;
using Core.Enum;
using Modules.Inventory;
using UnityEngine;
using Xunit;

namespace Tests.Inventory
{
    /// <summary>
    /// A slot's inventories on the shipped data, from the Player's start: loot goes to the
    /// inventory its item names, and the items come back with the slot in the next session.
    /// </summary>
    public class InventoryTests : ShippedGame
    {
        private static IInventoryModule Inventory => GameEngine.Module<IInventoryModule>();

        [Fact]
        public void LootGoesToTheInventoryItsItemNames_TheItemsComeBackWithTheSlotInTheNextSession()
        {
            StartToTheMainMenu();
            NewGameToTheMap();
            WaitUntil(() => GameObject.Find("TwoButtonPopup(Clone)") == null);
            var metal = new ItemId("Metal");
            var dagger = new ItemId("Item_Dagger");

            // As a chest's and a monster's loot are given to Asharra.
            InventoryId asharra = Inventory.GetHeroInventoryId(EHero.Asharra);
            Inventory.AddItemToInventory(metal, asharra, 2);
            Inventory.AddItemToInventory(dagger, asharra);
            Assert.Equal(2, Inventory.GetQuantity(metal, Inventory.GetPlayerInventoryId()));
            Assert.Equal(0, Inventory.GetQuantity(metal, asharra));

            EngineLoop.RunFrames(2);

            // The next session resumes the slot.
            Directory.Delete(Path.Combine(Root, "Game_Data", "Resources"));
            StartToTheMainMenu();
            Click("MainMenu(Clone)/Menu/MainMenuPanel/ResumeButton");
            WaitFor("Map(Clone)/Scroll/Content/Nodes/Node1");

            Assert.Equal(2, Inventory.GetQuantity(metal, Inventory.GetPlayerInventoryId()));
            Assert.Equal(1, Inventory.GetQuantity(dagger, Inventory.GetHeroInventoryId(EHero.Asharra)));
            Assert.Equal(1, Inventory.GetQuantity(new ItemId("Item_PotionOfHealing"), Inventory.GetHeroInventoryId(EHero.ArtusCimber)));
            AssertNoError();
        }
    }
}
