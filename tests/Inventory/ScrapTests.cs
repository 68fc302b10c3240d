using System;
using System.Linq;
using Core.DataTypes;
using Modules.Character;
using Modules.Inventory;
using Modules.Reward;
using Tests.Quest;
using UnityEngine;
using Xunit;

namespace Tests.Inventory
{
    /// <summary>
    /// The start tile's chest opened on Quest_01's shipped board by a hero whose five slots are
    /// full: the full-inventory popup offers the held items, the one clicked is scrapped into
    /// crafting materials shown on the scrap loot screen, and the chest's loot takes its place.
    /// </summary>
    public class ScrapTests : QuestGame
    {
        [Fact]
        public void AChestOpenedWithAFullInventory_TheClickedHeldItemIsScrappedIntoMaterials_TheLootTakesItsPlace()
        {
            StartQuest01(5, "ArtusCimber", "Dragonbait");
            BaseHero hero = Phases.CurrentHero;
            IInventoryModule inventory = GameEngine.Module<IInventoryModule>();
            // Four daggers found beside the healing potion fill the hero's slots.
            for (int i = 0; i < 4; i++)
                inventory.AddItemToInventory(new ItemId("Item_Dagger"), hero.InventoryId);
            ItemLoot loot = null;
            Action<BaseHero, ItemLoot> onLoot = (h, l) => loot = l;
            Phases.OnLootAquiredByHero += onLoot;

            Act(new SquareId(2, 0));
            // This roll gives a dagger.
            UnityEngine.Random.InitState(2);
            ClickSquare(new SquareId(3, 1));
            Transform choices = WaitFor("FullInventoryPopup(Clone)/Choices/HudDynamicSlot(Clone)", 600).transform.parent;
            Assert.Equal(5, choices.childCount);
            // The first is the potion.
            Click("FullInventoryPopup(Clone)/Choices/HudDynamicSlot(Clone)");
            WaitFor("ScrapLootScreen(Clone)/Loot/Item");
            Assert.Contains(GameObject.Find("ScrapLootScreen(Clone)/Loot/Item/Name").GetComponent<TMPro.TextMeshProUGUI>().text, new[] { "Metal", "Wood", "Leather", "Gem" });
            WaitUntil(() => loot != null, 900);

            Assert.Null(GameObject.Find("FullInventoryPopup(Clone)"));
            Assert.Equal(1, CraftingMaterials());
            var items = inventory.GetItemsInInventory(hero.InventoryId);
            Assert.Equal(5, items.Count);
            Assert.Equal(5, items.Count(i => i.ItemData.Id == loot.ItemId));
            AssertNoError();
        }
    }
}
