using System.IO;
using Core.DataTypes;
using Core.Enum;
using Core.Interface;
using Modules.Inventory;
using Modules.Save;
using Modules.Screen;
using UnityEngine;
using Xunit;

namespace Tests.Inventory
{
    /// <summary>
    /// The save, screen and inventory modules as GameEngine builds them, over a bundle with their
    /// configs and a few items, a Steam user signed in and the game save loaded.
    /// </summary>
    public class InventoryTests : TestGame
    {
        private const string Configs = @"{""$bundle"": {
  ""SaveModuleConfig"": {""$type"": ""SaveModuleConfig"", ""gameSaveId"": {""id"": ""Game""}},
  ""ScreenModuleConfig"": {""$type"": ""ScreenModuleConfig"",
    ""screens"": [{""screen"": ""SaveSpinner"", ""prefab"": {""assetBundle"": ""configs"", ""assetName"": ""SaveSpinner""}}], ""states"": []},
  ""SaveSpinner"": {""$type"": ""GameObject"", ""name"": ""SaveSpinner"", ""components"": [{""$type"": ""SaveSpinner"", ""spinner"": {""$ref"": ""Spinner""}}],
    ""children"": [{""name"": ""Spinner"", ""active"": false}]},
  ""Stack"": {""$type"": ""GameObject"", ""name"": ""Stack"", ""components"": [{""$type"": ""Stackable""}]},
  ""Gold"": {""$type"": ""ItemData"", ""id"": {""id"": ""Gold""}, ""type"": ""Currency"", ""inventoryDestination"": ""PLAYER"", ""isStackable"": true, ""itemPrefab"": ""Stack""},
  ""Key"": {""$type"": ""ItemData"", ""id"": {""id"": ""Key""}, ""type"": ""Quest"", ""inventoryDestination"": ""QUEST"", ""itemPrefab"": {""$type"": ""GameObject"", ""name"": ""Key""}},
  ""Potion"": {""$type"": ""ItemData"", ""id"": {""id"": ""Potion""}, ""inventoryDestination"": ""CURRENT_HERO"", ""itemPrefab"": {""$type"": ""GameObject"", ""name"": ""Potion""}},
  ""InventoryModuleConfig"": {""$type"": ""InventoryModuleConfig"", ""itemDatabase"": {""$type"": ""ItemDatabase"", ""items"": [""Gold"", ""Key"", ""Potion""]},
    ""playerInventoryId"": {""id"": ""Player""}, ""questInventoryId"": {""id"": ""Quest""},
    ""defaultInventory"": [{""itemId"": {""id"": ""Potion""}, ""quantity"": 2}], ""heroPackSystemConfig"": {""packs"": []}}
}}";

        private static readonly ItemId Gold = new ItemId("Gold");
        private static readonly ItemId Key = new ItemId("Key");
        private static readonly ItemId Potion = new ItemId("Potion");

        private ISaveModule save;
        private IInventoryModule inventory;

        public InventoryTests()
        {
            SignIn();
            WriteSource(Configs);
            StartEngine();
            Run(GameEngine.AssetBundleModule.Initialize());
            save = Add<ISaveModule>(new SaveModule(Asset("SaveModuleConfig")));
            IScreenModule screens = Add<IScreenModule>(new ScreenModule(Asset("ScreenModuleConfig")));
            // The save spinner is a permanent screen: loaded and shown before any save.
            Run(screens.LoadScreen(EScreen.SaveSpinner));
            Run(screens.ShowScreen(EScreen.SaveSpinner));
            inventory = Add<IInventoryModule>(new InventoryModule(Asset("InventoryModuleConfig")));
        }

        private string SlotFile()
        {
            return Path.Combine(Root, "Save", "slot_SLOT_0.save");
        }

        [Fact]
        public void ANewSlotGivesEveryHeroTheDefaultsAndLootGoesToTheInventoryItsTypeNames()
        {
            ((SaveModule)save).LoadGameSaveOrInit();
            save.CreateSlotSave(ESlots.SLOT_0);
            save.SelectedSlot = ESlots.SLOT_0;
            inventory.SetDefaultInventories();
            InventoryId artus = inventory.GetHeroInventoryId(EHero.ArtusCimber);

            inventory.AddItemToInventory(Gold, artus, 30);
            inventory.AddItemToInventory(Gold, artus, 20);
            inventory.AddItemToInventory(Key, artus);
            EngineLoop.RunFrames(2);

            Assert.Equal(2, inventory.GetItemsInInventory(inventory.GetHeroInventoryId(EHero.Asharra)).Count);
            Assert.Equal(0, inventory.GetQuantity(Gold, artus));
            Assert.Equal(50, inventory.GetQuantity(Gold, inventory.GetPlayerInventoryId()));
            Assert.Equal(1, inventory.GetQuantity(Key, inventory.GetQuestInventoryId()));
            string slot = EncryptorDecryptor.EncryptDecrypt(File.ReadAllText(SlotFile()));
            Assert.Matches("\"id\": \"Gold\"\\s*},\\s*\"quantity\": 50", slot);
        }

        [Fact]
        public void LoadingASlotRestoresItsPlayerAndHeroItems()
        {
            Directory.CreateDirectory(Path.Combine(Root, "Save"));
            File.WriteAllText(Path.Combine(Root, "Save", "main.save"), EncryptorDecryptor.EncryptDecrypt("{\"steamId\": " + SteamId + ", \"slotsUsed\": 1}"));
            File.WriteAllText(SlotFile(), EncryptorDecryptor.EncryptDecrypt("{\"steamId\": " + SteamId + ", \"inventorySave\": {"
                + "\"playerInventory\": [{\"itemId\": {\"id\": \"Gold\"}, \"quantity\": 40}],"
                + "\"heroesInventory\": [{\"hero\": 2, \"items\": [{\"itemId\": {\"id\": \"Potion\"}, \"quantity\": 1}]}]}}"));
            ((SaveModule)save).LoadGameSaveOrInit();

            save.SelectedSlot = ESlots.SLOT_0;

            Assert.Equal(40, inventory.GetQuantity(Gold, inventory.GetPlayerInventoryId()));
            Assert.Equal(1, inventory.GetQuantity(Potion, inventory.GetHeroInventoryId(EHero.Birdsong)));
        }
    }
}
