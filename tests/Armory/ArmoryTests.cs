using System.Collections.Generic;
using Core.DataTypes;
using Core.Enum;
using Core.Interface;
using Modules.Armory;
using Modules.Inventory;
using Modules.Save;
using Modules.Screen;
using Modules.Sound;
using Steamworks;
using Torrotor.Framework.AssetBundle;
using UnityEngine;
using Xunit;

namespace Tests.Armory
{
    /// <summary>
    /// The save, screen, sound, inventory and armory modules as GameEngine builds and registers
    /// them, over one configs bundle holding their configs, a few items and an armory screen with
    /// its equipment tab and crafting popup; a Steam user is signed in and a new slot selected.
    /// </summary>
    public class ArmoryTests : TestGame
    {
        private const uint ExplorerAppId = 9001;
        private SaveModule save;
        private IInventoryModule inventory;
        private IArmoryModule armory;

        private static readonly ItemId Sword = new ItemId("Sword");
        private static readonly ItemId Club = new ItemId("Club");
        private static readonly ItemId Gold = new ItemId("Gold");
        private static readonly ItemId Metal = new ItemId("Metal");
        private static readonly GenericId Explorer = new GenericId("ExplorerPack");

        private const string Configs = @"{""$bundle"": {
  ""SaveModuleConfig"": {""$type"": ""SaveModuleConfig"", ""gameSaveId"": {""id"": ""Game""}},
  ""ScreenModuleConfig"": {""$type"": ""ScreenModuleConfig"",
    ""screens"": [{""screen"": ""SaveSpinner"", ""prefab"": {""assetBundle"": ""configs"", ""assetName"": ""SaveSpinner""}}], ""states"": []},
  ""SoundModuleConfig"": {""$type"": ""SoundModuleConfig"", ""sounds"": []},
  ""ArmoryScreen"": {""$type"": ""GameObject"", ""name"": ""Armory"",
  ""components"": [{""$type"": ""RectTransform""}, {""$type"": ""Canvas""}, {""$type"": ""ArmoryScreen"", ""craftingPopup"": {""$ref"": ""Popup""}}],
  ""children"": [
    {""name"": ""Equipment"", ""active"": false, ""components"": [{""$type"": ""RectTransform""}, {""$type"": ""ArmoryEquipmentPanel"", ""armoryScreen"": {""$ref"": """"},
      ""defaultEquipmentIcon"": {""$ref"": ""Equipment/Default""}, ""equipmentIcons"": [{""$ref"": ""Equipment/Item0""}],
      ""itemName"": {""$ref"": ""Equipment/Info""}, ""itemDescription"": {""$ref"": ""Equipment/Info""}, ""rarity"": {""$ref"": ""Equipment/Info""},
      ""enhancementLvl"": {""$ref"": ""Equipment/Info""}, ""powerType"": {""$ref"": ""Equipment/Info""},
      ""equipButton"": {""$ref"": ""Equipment/Equip""}, ""craftButton"": {""$ref"": ""Equipment/Craft""}, ""recipeOverlay"": {""$ref"": ""Equipment/Recipe""}}],
     ""children"": [
      {""name"": ""Default"", ""components"": [{""$type"": ""RectTransform""}, {""$type"": ""Button""}, {""$type"": ""ArmoryItemIcon"", ""icon"": {""$ref"": ""Equipment/Default/Icon""}}],
       ""children"": [{""name"": ""Icon"", ""components"": [{""$type"": ""RectTransform""}, {""$type"": ""Image""}, {""$type"": ""IconItem""}]}]},
      {""name"": ""Item0"", ""components"": [{""$type"": ""RectTransform""}, {""$type"": ""Button""}, {""$type"": ""ArmoryItemIcon"", ""icon"": {""$ref"": ""Equipment/Item0/Icon""}}],
       ""children"": [{""name"": ""Icon"", ""components"": [{""$type"": ""RectTransform""}, {""$type"": ""Image""}, {""$type"": ""IconItem""}]}]},
      {""name"": ""Info"", ""components"": [{""$type"": ""RectTransform""}, {""$type"": ""TextMeshProUGUI""}]},
      {""name"": ""Equip"", ""components"": [{""$type"": ""RectTransform""}, {""$type"": ""Button""}]},
      {""name"": ""Craft"", ""components"": [{""$type"": ""RectTransform""}, {""$type"": ""Button""}]},
      {""name"": ""Recipe"", ""components"": [{""$type"": ""RectTransform""}, {""$type"": ""CraftingRecipeOverlay"", ""recipeNeededVisual"": [], ""goldNeeded"": {""$ref"": ""Equipment/Info""}}]}]},
    {""name"": ""Popup"", ""active"": false, ""components"": [{""$type"": ""RectTransform""}, {""$type"": ""CraftingPopup"",
      ""titleTxt"": {""$ref"": ""Popup/Text""}, ""successChanceTitleTxt"": {""$ref"": ""Popup/Text""}, ""successChanceDescTxt"": {""$ref"": ""Popup/Text""},
      ""chancePercentTxt"": {""$ref"": ""Popup/Text""}, ""goldCostTxt"": {""$ref"": ""Popup/Text""}, ""goldIcon"": {""$ref"": ""Popup/Text""}, ""mask"": {""$ref"": ""Popup/Text""},
      ""minusChanceButton"": {""$ref"": ""Popup/Button""}, ""plusChanceButton"": {""$ref"": ""Popup/Button""}, ""confirmButton"": {""$ref"": ""Popup/Button""},
      ""closeButton"": {""$ref"": ""Popup/Button""}, ""craftingResult"": {""$ref"": ""Popup/Result""}}],
     ""children"": [
      {""name"": ""Text"", ""components"": [{""$type"": ""RectTransform""}, {""$type"": ""TextMeshProUGUI""}]},
      {""name"": ""Button"", ""components"": [{""$type"": ""RectTransform""}, {""$type"": ""Button""}]},
      {""name"": ""Result"", ""components"": [{""$type"": ""RectTransform""}, {""$type"": ""Animator""}, {""$type"": ""CraftingResult"",
        ""successTxt"": {""$ref"": ""Popup/Text""}, ""failTxt"": {""$ref"": ""Popup/Text""}, ""itemIcon"": {""$ref"": ""Popup/Result/Icon""},
        ""recipeIcons"": [{""$ref"": ""Popup/Result/Icon""}, {""$ref"": ""Popup/Result/Icon""}, {""$ref"": ""Popup/Result/Icon""}], ""animator"": {""$ref"": ""Popup/Result""}}],
       ""children"": [{""name"": ""Icon"", ""components"": [{""$type"": ""RectTransform""}, {""$type"": ""Image""}, {""$type"": ""IconItem""}]}]}]}]},
  ""SaveSpinner"": {""$type"": ""GameObject"", ""name"": ""SaveSpinner"", ""components"": [{""$type"": ""SaveSpinner""}]},
  ""Gold"": {""$type"": ""ItemData"", ""id"": {""id"": ""Gold""}, ""type"": ""Currency"", ""isStackable"": true, ""itemPrefab"": ""Stack""},
  ""Metal"": {""$type"": ""CraftingItemData"", ""id"": {""id"": ""Metal""}, ""type"": ""Crafting"", ""craftingItemType"": ""METAL"", ""isStackable"": true, ""itemPrefab"": ""Stack""},
  ""Wood"": {""$type"": ""CraftingItemData"", ""id"": {""id"": ""Wood""}, ""type"": ""Crafting"", ""craftingItemType"": ""WOOD"", ""isStackable"": true, ""itemPrefab"": ""Stack""},
  ""Gem"": {""$type"": ""CraftingItemData"", ""id"": {""id"": ""Gem""}, ""type"": ""Crafting"", ""craftingItemType"": ""GEM"", ""isStackable"": true, ""itemPrefab"": ""Stack""},
  ""Stack"": {""$type"": ""GameObject"", ""name"": ""Stack"", ""components"": [{""$type"": ""Stackable""}]},
  ""Club"": {""$type"": ""EquipmentData"", ""id"": {""id"": ""Club""}, ""equipmentType"": ""MAIN_WEAPON""},
  ""Sword"": {""$type"": ""EquipmentData"", ""id"": {""id"": ""Sword""}, ""equipmentType"": ""MAIN_WEAPON"", ""rarity"": ""Rare"",
    ""recipe"": {""requirements"": [{""craftItemId"": {""id"": ""Metal""}, ""quantity"": 3},
      {""craftItemId"": {""id"": ""Wood""}, ""quantity"": 2}, {""craftItemId"": {""id"": ""Gem""}, ""quantity"": 1}]}},
  ""ItemDatabase"": {""$type"": ""ItemDatabase"", ""items"": [""Gold"", ""Metal"", ""Wood"", ""Gem"", ""Club"", ""Sword""]},
  ""InventoryModuleConfig"": {""$type"": ""InventoryModuleConfig"", ""itemDatabase"": ""ItemDatabase"",
    ""playerInventoryId"": {""id"": ""Player""}, ""questInventoryId"": {""id"": ""Quest""}, ""defaultInventory"": [],
    ""heroPackSystemConfig"": {""packs"": [{""packId"": {""id"": ""ExplorerPack""}, ""steamAppId"": 9001, ""packBonusValue"": 2}]}},
  ""ArtusArmory"": {""$type"": ""ArmoryHeroConfig"", ""hero"": ""ArtusCimber"",
    ""defaultEquipped"": [{""equipmentType"": ""MAIN_WEAPON"", ""equipmentData"": [""Club""]}],
    ""equipment"": [{""equipmentType"": ""MAIN_WEAPON"", ""equipmentData"": [""Club"", ""Sword""]}]},
  ""ArmoryModuleConfig"": {""$type"": ""ArmoryModuleConfig"", ""heroConfig"": [""ArtusArmory""],
    ""craftingConfig"": {""autoSuccesPercent"": 100, ""rarityCosts"": [{""rarity"": ""Rare"", ""costs"": [{""percent"": 50, ""cost"": 20}, {""percent"": 100, ""cost"": 50}]}]}}
}}";

        public ArmoryTests()
        {
            SignIn();
        }

        /// <summary>
        /// Builds the engine and registers these modules as GameEngine's start does, then loads the
        /// game save and selects a new slot, which the modules reload from.
        /// </summary>
        private void StartGame()
        {
            WriteSource(Configs);
            StartEngine();
            Run(GameEngine.AssetBundleModule.Initialize());

            SaveModule saveModule = new SaveModule(Asset("SaveModuleConfig"));
            ScreenModule screenModule = new ScreenModule(Asset("ScreenModuleConfig"));
            InventoryModule inventoryModule = new InventoryModule(Asset("InventoryModuleConfig"));
            SoundModule soundModule = new SoundModule(Asset("SoundModuleConfig"));
            ArmoryModule armoryModule = new ArmoryModule(Asset("ArmoryModuleConfig"));
            Register<ISaveModule>(saveModule);
            Register<IScreenModule>(screenModule);
            Register<ISoundModule>(soundModule);
            Register<IInventoryModule>(inventoryModule);
            Register<IArmoryModule>(armoryModule);

            Run(saveModule.Initialize());
            Run(screenModule.Initialize());
            // Every save shows the save spinner, so its screen must be loaded before the first one.
            Run(screenModule.LoadScreen(EScreen.SaveSpinner));
            Run(soundModule.Initialize());
            Run(inventoryModule.Initialize());
            Run(armoryModule.Initialize());
            saveModule.LoadGameSaveOrInit();

            save = saveModule;
            inventory = inventoryModule;
            armory = armoryModule;
            save.CreateSlotSave(ESlots.SLOT_0);
            save.SelectedSlot = ESlots.SLOT_0;
        }

        /// <summary>
        /// Opens the armory screen on Artus's main weapons as the screen opens a tab: the model
        /// first, then the panel shown.
        /// </summary>
        private void OpenMainWeaponTab()
        {
            IAssetRequest<GameObject> screen = GameEngine.AssetBundleModule.GetAsset<GameObject>(Asset("ArmoryScreen"));
            Assert.True(EngineLoop.RunUntil(() => screen.Complete, 10));
            GameObject armoryScreen = UnityEngine.Object.Instantiate(screen.Asset);
            armoryScreen.name = "Armory";
            ArmoryEquipmentPanel panel = armoryScreen.GetComponentInChildren<ArmoryEquipmentPanel>(true);
            panel.SetModel(armory.GetArmoryEquipmentPanelModel(EHero.ArtusCimber, EEquipmentType.MAIN_WEAPON));
            panel.gameObject.SetActive(true);
            EngineLoop.RunFrame();
        }

        [Fact]
        public void EquippingAnUnlockedItemFromTheEquipmentTab_ReplacesTheEquippedOne()
        {
            StartGame();
            armory.Unlock(EHero.ArtusCimber, Sword);
            OpenMainWeaponTab();

            DeviceEvents.Handle("click Armory/Equipment/Item0");
            DeviceEvents.Handle("click Armory/Equipment/Equip");

            ArmoryEquipmentPanelModel model = armory.GetArmoryEquipmentPanelModel(EHero.ArtusCimber, EEquipmentType.MAIN_WEAPON);
            Assert.True(model.equipments[0].isEquipped);
            Assert.False(model.defaultEquipment.isEquipped);
        }

        [Fact]
        public void CraftingFromTheEquipmentTabSpendsTheRecipeAndGold_EquipsTheItem_KeptInTheSlotSave()
        {
            StartGame();
            InventoryId player = inventory.GetPlayerInventoryId();
            inventory.AddItemToPlayerInventory(Metal, 4);
            inventory.AddItemToPlayerInventory(new ItemId("Wood"), 2);
            inventory.AddItemToPlayerInventory(new ItemId("Gem"), 1);
            inventory.AddItemToPlayerInventory(Gold, 60);
            OpenMainWeaponTab();

            DeviceEvents.Handle("click Armory/Equipment/Item0");
            DeviceEvents.Handle("click Armory/Equipment/Craft");

            Assert.True(EngineLoop.RunUntil(() => inventory.GetQuantity(Gold, player) == 10, 300));
            Assert.Equal(1, inventory.GetQuantity(Metal, player));
            Assert.Equal(0, inventory.GetQuantity(new ItemId("Gem"), player));
            ArmoryEquipmentPanelModel model = armory.GetArmoryEquipmentPanelModel(EHero.ArtusCimber, EEquipmentType.MAIN_WEAPON);
            Assert.True(model.equipments[0].isEquipped);
            Assert.False(model.defaultEquipment.isEquipped);
            SlotSave onDisk = save.LoadSlotSave(ESlots.SLOT_0, SteamId);
            Assert.Equal(new List<ItemId> { Sword }, onDisk.ArmorySave.LoadEquipment()[EHero.ArtusCimber].GetAllEquipped());
        }

        [Fact]
        public void AnOwnedPackIsToUnlockOnce_ThenUnlocked_AndItsBonusToggleIsSaved()
        {
            SteamManager.SetDlcOwned(new AppId_t(ExplorerAppId), true);
            StartGame();
            IHeroPackSystem packs = inventory.PackSystem;

            Assert.Equal(new List<GenericId> { Explorer }, packs.GetPackToUnlock());
            packs.UnlockPack(Explorer);
            Assert.Empty(packs.GetPackToUnlock());
            Assert.True(save.LoadSlotSave(ESlots.SLOT_0, SteamId).HeroPackSave.IsUnlocked(Explorer));

            packs.ToggleHeroPackBonus(Explorer, true);
            packs.SaveHeroPackBonusActivation();
            save.LoadGameSaveOrInit();
            Assert.True(packs.IsPackBonusActive(Explorer));
        }

        [Fact]
        public void WithNothingSetNoPackIsOwned()
        {
            StartGame();
            IHeroPackSystem packs = inventory.PackSystem;
            packs.ToggleHeroPackBonus(Explorer, true);

            Assert.False(packs.IsPackOwned(Explorer));
            Assert.Empty(packs.GetPackToUnlock());
            Assert.False(packs.IsPackBonusActive(Explorer));
        }
    }
}
