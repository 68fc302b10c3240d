using System.Collections.Generic;
using Core.DataTypes;
using Core.Interface;
using Modules.Inventory;
using Modules.Save;
using Modules.Screen;
using Steamworks;
using Xunit;

namespace Tests.Armory
{
    /// <summary>
    /// The inventory's hero pack system over a bundle with one pack (the shipped data has none):
    /// the save, screen and inventory modules as GameEngine registers them, a Steam user signed in
    /// and a new slot selected.
    /// </summary>
    public class HeroPackTests : TestGame
    {
        private const uint ExplorerAppId = 9001;
        private static readonly GenericId Explorer = new GenericId("ExplorerPack");
        private SaveModule save;
        private IInventoryModule inventory;

        private const string Configs = @"{""$bundle"": {
  ""SaveModuleConfig"": {""$type"": ""SaveModuleConfig"", ""gameSaveId"": {""id"": ""Game""}},
  ""ScreenModuleConfig"": {""$type"": ""ScreenModuleConfig"", ""permanentScreens"": [""SaveSpinner""],
    ""screens"": [{""screen"": ""SaveSpinner"", ""prefab"": {""assetBundle"": ""configs"", ""assetName"": ""SaveSpinner""}}], ""states"": []},
  " + SaveSpinnerAsset + @"
  ""InventoryModuleConfig"": {""$type"": ""InventoryModuleConfig"", ""itemDatabase"": {""$type"": ""ItemDatabase"", ""items"": []},
    ""playerInventoryId"": {""id"": ""Player""}, ""questInventoryId"": {""id"": ""Quest""}, ""defaultInventory"": [],
    ""heroPackSystemConfig"": {""packs"": [{""packId"": {""id"": ""ExplorerPack""}, ""steamAppId"": 9001, ""packBonusValue"": 2}]}}
}}";

        public HeroPackTests()
        {
            SignIn();
        }

        /// <summary>Registers and initializes the modules as GameEngine does, then selects a new slot.</summary>
        private void StartGame()
        {
            WriteSource(Configs);
            StartEngine();
            Run(GameEngine.AssetBundleModule.Initialize());

            save = (SaveModule)Add<ISaveModule>(new SaveModule(Asset("SaveModuleConfig")));
            Add<IScreenModule>(new ScreenModule(Asset("ScreenModuleConfig")));
            inventory = Add<IInventoryModule>(new InventoryModule(Asset("InventoryModuleConfig")));
            save.LoadGameSaveOrInit();
            save.CreateSlotSave(ESlots.SLOT_0);
            save.SelectedSlot = ESlots.SLOT_0;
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
