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
    /// full: the full-inventory popup shows the loot beside the held items; the held item clicked
    /// is scrapped into crafting materials shown on the scrap loot screen and the loot takes its
    /// place, or the loot clicked is scrapped and the inventory stays as it was.
    /// </summary>
    public class ScrapTests : QuestGame
    {
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void AChestOpenedWithAFullInventory_TheClickedItemIsScrappedIntoMaterials_AHeldOnesPlaceGoesToTheLoot(bool scrapTheLoot)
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
            DeviceEvents.Handle("hover FullInventoryPopup(Clone)/NewItemSlot");
            Assert.Contains("ToolTip(Clone)\n  Title \"Dagger\"", DeviceEvents.Screen());
            // The first held one is the potion.
            Click(scrapTheLoot ? "FullInventoryPopup(Clone)/NewItemSlot" : "FullInventoryPopup(Clone)/Choices/HudDynamicSlot(Clone)");
            WaitFor("ScrapLootScreen(Clone)/Loot/Item");
            Assert.Contains(GameObject.Find("ScrapLootScreen(Clone)/Loot/Item/Name").GetComponent<TMPro.TextMeshProUGUI>().text, new[] { "Metal", "Wood", "Leather", "Gem" });
            if (scrapTheLoot)
                WaitForHeroTurn();
            else
                WaitUntil(() => loot != null, 900);

            Assert.Null(GameObject.Find("FullInventoryPopup(Clone)"));
            Assert.Equal(1, CraftingMaterials());
            var items = inventory.GetItemsInInventory(hero.InventoryId);
            Assert.Equal(5, items.Count);
            Assert.Equal(scrapTheLoot ? 4 : 5, items.Count(i => i.ItemData.Id == new ItemId("Item_Dagger")));
            AssertNoError();
        }
    }
}
