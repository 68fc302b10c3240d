using System.Linq;
using Core.DataTypes;
using Core.Enum;
using Core.Interface;
using Modules.AlbeTiaStats;
using Modules.Character;
using Modules.Inventory;
using Tests.Quest;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests.Phases
{
    /// <summary>
    /// The hero section of the HUD on Quest_01's shipped board: a kill's experience filling the
    /// adrenaline gauge that Rush spends, the healing potion in the item bar, and a kill that
    /// draws more loot than the hero keeps.
    /// </summary>
    public class HeroPhaseTests : QuestGame
    {
        private static IGameSessionModule Session => GameEngine.Module<IGameSessionModule>();

        private static IInventoryModule Inventory => GameEngine.Module<IInventoryModule>();

        /// <summary>The hero's items, or those of the id; a non-stackable item holds a slot each.</summary>
        private static int Items(BaseHero hero, ItemId id = null)
        {
            return Inventory.GetItemsInInventory(hero.InventoryId).Where(i => id == null || i.ItemData.Id == id).Sum(i => i.Quantity);
        }

        [Fact]
        public void AKillsExperienceFillsTheAdrenalineGauge_RushSpendsItOnTheHerosStatus_ASecondRushWaitsForItsEnd()
        {
            StartQuest01(1, "ArtusCimber", "Dragonbait");
            BaseHero hero = Phases.CurrentHero;
            BaseMonster monster = SpawnMonster(new SquareId(0, 1));

            // This roll hits, and the power's 3 damage fell the warrior's 3 hit points.
            Strike(monster, 2);
            WaitUntil(() =>
            {
                Answer();
                return Phases.CanEndTurn;
            }, 1500);
            Assert.True(monster.IsDead());
            Assert.Equal(60, Session.GetAdrenalineInfo().adrenaline);
            Assert.Equal(1f, GameObject.Find(Hud + "General/Adrenaline/Filled").GetComponent<Image>().fillAmount);

            // The full gauge is the third level: all of it for a rush of three turns.
            Click(Hud + "General/Adrenaline/Activate");
            WaitUntil(() => hero.HasStatus(new StatusDataId("AdrenalineRush")));
            Assert.Contains("Text \"Adrenaline rush\"", DeviceEvents.Screen());
            Assert.Equal(0, Session.GetAdrenalineInfo().adrenaline);
            Assert.Equal(30, Session.GetReservedAdrenaline());

            // The gauge keeps room for the rush under way, and a second rush waits for its end.
            Session.AddAdrenaline(100);
            Assert.Equal(30, Session.GetAdrenalineInfo().adrenaline);
            Click(Hud + "General/Adrenaline/Activate");
            EngineLoop.RunFrames(10);
            Assert.Equal(30, Session.GetAdrenalineInfo().adrenaline);
            AssertNoError();
        }

        [Fact]
        public void TheItemBarsHealingPotionHealsTheHeroForItsAction_AndIsUsedUp()
        {
            StartQuest01(1, "ArtusCimber", "Dragonbait");
            // The first hero's walk explores a tile, whose monster hexes the party.
            Act(new SquareId(SquareOf(Phases.CurrentHero).x, 3));
            EndTurn();
            BaseHero hero = Phases.CurrentHero;
            Assert.Equal(9, HitPoints(hero));
            var potion = new ItemId("Item_PotionOfHealing");
            Assert.Equal(1, Inventory.GetQuantity(potion, hero.InventoryId));

            Click(Hud + "Player/Inventory/Item0");
            WaitUntil(() => HitPoints(hero) == 10 && Phases.CanEndTurn);

            Assert.Equal(0, Inventory.GetQuantity(potion, hero.InventoryId));
            Assert.Contains("GameAnalytics: resource Sink 1 item_potionofhealing (item:use)", Log.ToString());
            Assert.False(Phases.HeroCanDoAction);
            Assert.True(Phases.HeroCanMove);
            AssertNoError();
        }

        [Fact]
        public void AKillDrawingMoreLootThanTheHeroKeeps_ShowsTheDrawInTheHeroPanel_TheClickedItemIsKept()
        {
            StartQuest01(1, "ArtusCimber", "Dragonbait");
            BaseHero hero = Phases.CurrentHero;
            BaseMonster monster = SpawnMonster(new SquareId(0, 1));
            // As a piece of gear drawing one loot more would.
            hero.AddModifier(EStat.LootToDraw, new StatModifier(new GenericId("Gear"), 1, true, false, StatModifier.EModifierType.Flat, StatModifier.EModifierTarget.Value));
            int items = Items(hero);

            Strike(monster, 2);
            Transform draw = WaitFor(HeroSection + "Loot/List").transform;
            Assert.Equal(2, draw.childCount);
            Assert.Null(GameObject.Find(HeroSection + "Actions"));
            ItemId picked = draw.GetChild(0).GetComponent<SelectItemPopupItemSlot>().ItemData.Id;
            int held = Items(hero, picked);

            Click(HeroSection + "Loot/List/HudLootSlot(Clone)");
            WaitUntil(() => GameObject.Find(HeroSection + "Loot") == null);
            Assert.NotNull(GameObject.Find(HeroSection + "Actions"));
            Assert.Equal(items + 1, Items(hero));
            Assert.Equal(held + 1, Items(hero, picked));
            AssertNoError();
        }
    }
}
