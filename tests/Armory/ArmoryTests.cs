using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Core.DataTypes;
using Core.Enum;
using Core.Interface;
using Modules.Inventory;
using Modules.Save;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests.Armory
{
    /// <summary>
    /// The armory on the shipped data, from a new game's map: opened on a hero, its equipment tabs
    /// list the five rarities, equip and craft, as clicks do; crafts unlock their achievements.
    /// </summary>
    public class ArmoryTests : ShippedGame
    {
        private const string Screen = "Armory(Clone)/";
        private static readonly ItemId Gold = new ItemId("Gold");
        private static readonly ItemId Metal = new ItemId("Metal");

        /// <summary>From the main menu to a new game's map, then the armory on that hero.</summary>
        private void OpenArmory(EHero hero)
        {
            StartToTheMainMenu();
            NewGameToTheMap();
            // The map's hero buttons stand in the order of its heroIds.
            Click("Map(Clone)/Heroes/Hero" + Array.IndexOf(new[] { EHero.ArtusCimber, EHero.Asharra, EHero.Birdsong, EHero.Dragonbait }, hero) + "/ArmoryButton");
            WaitFor(Screen + "EquipmentPanel/Name");
            // The screen's intro plays.
            EngineLoop.RunFrames(15);
        }

        private static string Text(string path)
        {
            return GameObject.Find(Screen + path).GetComponent<TextMeshProUGUI>().text;
        }

        private static bool Interactable(string path)
        {
            return GameObject.Find(Screen + path).GetComponent<Button>().interactable;
        }

        private static List<ItemId> Equipped(EHero hero)
        {
            SaveModule save = (SaveModule)GameEngine.Module<ISaveModule>();
            return save.LoadSlotSave(ESlots.SLOT_0, save.GameSave.SteamId).ArmorySave.LoadEquipment()[hero].GetAllEquipped();
        }

        /// <summary>Gives the player what the first quest's loot brings (D's board): materials and gold.</summary>
        private static void Loot(params (string item, int quantity)[] items)
        {
            foreach (var (item, quantity) in items)
            {
                GameEngine.Module<IInventoryModule>().AddItemToPlayerInventory(new ItemId(item), quantity);
            }
        }

        /// <summary>Crafts the tab's item as clicks do and closes the popup.</summary>
        private void Craft(string tab, string item)
        {
            Click(Screen + "Tabs/" + tab);
            Click(Screen + "EquipmentPanel/" + item);
            Click(Screen + "EquipmentPanel/CraftButton");
            Click(Screen + "CraftingPopup/CloseButton");
        }

        /// <summary>The achievements unlocked so far, in the order they first were.</summary>
        private string[] Achievements()
        {
            return Regex.Matches(Log.ToString(), "Achievement unlocked : (\\w+)").Select(m => m.Groups[1].Value).Distinct().ToArray();
        }

        private static int Held(ItemId item)
        {
            IInventoryModule inventory = GameEngine.Module<IInventoryModule>();
            return inventory.GetQuantity(item, inventory.GetPlayerInventoryId());
        }

        [Fact]
        public void OpenedOnAHero_ACraftSpendsTheMaterialsAndGold_EquipsTheItem_KeptInTheSlotSave()
        {
            OpenArmory(EHero.Dragonbait);
            Assert.Equal(1f, GameObject.Find(Screen + "Heroes/Hero3").GetComponent<CanvasGroup>().alpha);
            Assert.Equal(0.6f, GameObject.Find(Screen + "Heroes/Hero0").GetComponent<CanvasGroup>().alpha);
            Assert.Equal("Worn weapon", Text("EquipmentPanel/Name"));
            Loot(("Metal", 2), ("Wood", 1), ("Leather", 1), ("Gold", 75));

            Click(Screen + "EquipmentPanel/Item0");
            Assert.Equal("Fine weapon", Text("EquipmentPanel/Name"));
            Assert.Equal("25", Text("EquipmentPanel/Recipe/Gold/Value"));
            Click(Screen + "EquipmentPanel/CraftButton");
            // The popup shows the result, then its close button.
            WaitFor(Screen + "CraftingPopup/CloseButton");
            Assert.DoesNotContain("no sound with id", Log.ToString());

            Assert.Equal(new[] { 50, 1, 0 }, new[] { Held(Gold), Held(Metal), Held(new ItemId("Wood")) });
            Assert.Contains(new ItemId("FineWeapon"), Equipped(EHero.Dragonbait));
            Assert.DoesNotContain(new ItemId("WornWeapon"), Equipped(EHero.Dragonbait));
            Assert.False(Interactable("EquipmentPanel/CraftButton"));
            Click(Screen + "CraftingPopup/CloseButton");
            // The shown hero wears it: the info tab's damage counts the weapon's bonus.
            Click(Screen + "Tabs/Info");
            Assert.Equal("110", Text("InfoPanel/Stats/DamageMultiplier/Value"));
            Assert.Equal(new[] { "ACH_FIRST_CRAFT" }, Achievements());

            // Each tab lists after its Common item one of the other rarities; every hero has one of
            // each rarity to craft.
            string[] tabs = { "MainWeapon", "SecondaryWeapon", "Armors", "Accessories" };
            string[] rarities = { "Uncommon", "Rare", "Very rare", "Legendary" };
            for (int i = 0; i < tabs.Length; i++)
            {
                Click(Screen + "Tabs/" + tabs[i]);
                Click(Screen + "EquipmentPanel/Item1");
                Assert.Contains(">" + rarities[i] + "<", Text("EquipmentPanel/Rarity"));
            }
            IArmoryModule armory = GameEngine.Module<IArmoryModule>();
            Assert.All(new[] { EHero.ArtusCimber, EHero.Asharra, EHero.Birdsong, EHero.Dragonbait }, hero => Assert.All(
                (ERarity[])Enum.GetValues(typeof(ERarity)), rarity => Assert.False(armory.IsAllUnlocked(hero, rarity))));

            // The hero's last Common item completes its Common set alone, its Uncommon item the
            // Uncommon one.
            armory.Unlock(EHero.Dragonbait, new ItemId("FineOffhand"));
            armory.Unlock(EHero.Dragonbait, new ItemId("ReinforcedArmor"));
            Loot(("Metal", 2), ("Wood", 2), ("Leather", 1), ("Gem", 1), ("Gold", 25));
            Craft("Accessories", "Item0");
            Assert.Equal(new[] { "ACH_FIRST_CRAFT", "ACH_CRAFT_DRAGONBAIT_COMMON" }, Achievements());
            Craft("MainWeapon", "Item1");
            Assert.Equal(new[] { "ACH_FIRST_CRAFT", "ACH_CRAFT_DRAGONBAIT_COMMON", "ACH_CRAFT_DRAGONBAIT_UNCOMMON" }, Achievements());
            Click(Screen + "Tabs/Info");
            Assert.Equal("120", Text("InfoPanel/Stats/DamageMultiplier/Value"));
            AssertNoError();
        }

        [Fact]
        public void AnUnlockedItemIsEquippedFromItsTab_InPlaceOfTheEquippedOne()
        {
            OpenArmory(EHero.ArtusCimber);
            // As a craft leaves it: unlocked, and here not equipped.
            GameEngine.Module<IArmoryModule>().Unlock(EHero.ArtusCimber, new ItemId("ReinforcedArmor"));
            Click(Screen + "Tabs/Armors");
            Assert.False(Interactable("EquipmentPanel/EquipButton"));

            Click(Screen + "EquipmentPanel/Item0");
            Click(Screen + "EquipmentPanel/EquipButton");
            Assert.Contains(new ItemId("ReinforcedArmor"), Equipped(EHero.ArtusCimber));
            Assert.DoesNotContain(new ItemId("WornArmor"), Equipped(EHero.ArtusCimber));
            Assert.False(Interactable("EquipmentPanel/EquipButton"));
            Click(Screen + "Tabs/Info");
            Assert.Equal("15", Text("InfoPanel/Stats/ArmorClass/Value"));

            // Two heroes clicked before the first has loaded: the last one is shown.
            Click(Screen + "Heroes/Hero2");
            Click(Screen + "Heroes/Hero1");
            EngineLoop.RunFrames(30);
            Click(Screen + "Tabs/Info");
            Assert.Equal("Arcane Focus", Text("InfoPanel/AbilityTitle"));
            AssertNoError();
        }

        [Fact]
        public void ACraftWithoutEnoughMaterialsIsRefused()
        {
            OpenArmory(EHero.Birdsong);
            Loot(("Metal", 1), ("Wood", 1), ("Gold", 75));

            Click(Screen + "EquipmentPanel/Item0");
            Assert.Equal("0", GameObject.Find(Screen + "EquipmentPanel/Recipe/Material2/InStock").GetComponent<TextMeshProUGUI>().text.Split('\n')[0]);
            Assert.False(Interactable("EquipmentPanel/CraftButton"));
            DeviceEvents.Handle("click " + Screen + "EquipmentPanel/CraftButton");
            Assert.Null(GameObject.Find(Screen + "CraftingPopup"));
            // Nor does the armory craft it when asked.
            IArmoryModule armory = GameEngine.Module<IArmoryModule>();
            armory.CraftAndEquip(EHero.Birdsong, EEquipmentType.MAIN_WEAPON, new ItemId("FineWeapon"));
            EngineLoop.RunFrame();

            Assert.False(armory.GetArmoryEquipmentPanelModel(EHero.Birdsong, EEquipmentType.MAIN_WEAPON).equipments[0].isUnlocked);
            Assert.Equal(new[] { 75, 1, 1 }, new[] { Held(Gold), Held(Metal), Held(new ItemId("Wood")) });
            AssertNoError();
        }
    }
}
