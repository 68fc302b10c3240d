using System.Collections.Generic;
using System.Reflection;
using Core.DataTypes;
using Core.Enum;
using Core.Interface;
using Modules.AlbeTiaInput;
using Modules.Armory;
using Modules.Board;
using Modules.Character;
using Modules.Database;
using Modules.Entity;
using Modules.GamePhases;
using Modules.GameSession;
using Modules.Inventory;
using Modules.Progression;
using Modules.Reward;
using Modules.Save;
using Modules.Screen;
using Modules.Tutorial;
using UnityEngine;
using Xunit;

namespace Tests.Inventory
{
    /// <summary>
    /// A hero whose five inventory slots hold potions is given a sword in a quest: the modules a
    /// quest's loot runs through, with the full-inventory popup and the scrap loot screen from the
    /// test's bundle; the HUD is loaded but not shown, as its panels need a whole quest.
    /// </summary>
    public class ScrapTests : TestGame
    {
        private const string LootPanel = @"{""$type"": ""LootPanel"", ""animator"": {""$ref"": ""Loot""}, ""itemContainer"": {""$ref"": ""Loot/Item""},
      ""itemIcon"": {""$ref"": ""Loot/Item""}, ""itemTxt"": {""$ref"": ""Loot/Item""}, ""itemQntTxt"": {""$ref"": ""Loot/Item""},
      ""goldContainer"": {""$ref"": ""Loot/Item""}, ""goldQntTxt"": {""$ref"": ""Loot/Item""}}";

        private const string LootChildren = @"[{""name"": ""Item"", ""components"": [{""$type"": ""RectTransform""}, {""$type"": ""Image""}, {""$type"": ""IconItem""}, {""$type"": ""TextMeshProUGUI""}]}]";

        private const string Bundle = @"{""$bundle"": {
  ""SaveModuleConfig"": {""$type"": ""SaveModuleConfig"", ""gameSaveId"": {""id"": ""Game""}},
  ""ScreenModuleConfig"": {""$type"": ""ScreenModuleConfig"", ""states"": [], ""screens"": [
    {""screen"": ""SaveSpinner"", ""prefab"": {""assetBundle"": ""configs"", ""assetName"": ""SaveSpinner""}},
    {""screen"": ""Hud"", ""prefab"": {""assetBundle"": ""configs"", ""assetName"": ""Hud""}},
    {""screen"": ""FullInventoryPopup"", ""prefab"": {""assetBundle"": ""configs"", ""assetName"": ""FullInventoryPopup""}},
    {""screen"": ""ScrapLootScreen"", ""prefab"": {""assetBundle"": ""configs"", ""assetName"": ""ScrapLootScreen""}}]},
  ""SaveSpinner"": {""$type"": ""GameObject"", ""name"": ""SaveSpinner"", ""components"": [{""$type"": ""SaveSpinner"", ""spinner"": {""$ref"": ""Spinner""}}],
    ""children"": [{""name"": ""Spinner"", ""active"": false}]},
  ""LootAnimator"": {""$type"": ""RuntimeAnimatorController"", ""name"": ""LootAnimator"", ""defaultState"": ""Hidden"", ""states"": [
    {""name"": ""Hidden"", ""length"": 1, ""loop"": true},
    {""name"": ""Show"", ""length"": 0.3, ""events"": [{""time"": 0.3, ""functionName"": ""TriggerEvent"", ""stringParameter"": ""OnLootAppearDone""}]},
    {""name"": ""Close"", ""length"": 0.3, ""next"": ""Hidden"", ""events"": [{""time"": 0.3, ""functionName"": ""TriggerEvent"", ""stringParameter"": ""OnLootClose""}]}],
    ""transitions"": [{""trigger"": ""ShowLoot"", ""to"": ""Show""}, {""trigger"": ""CloseLoot"", ""to"": ""Close""}]},
  ""Hud"": {""$type"": ""GameObject"", ""name"": ""Hud"", ""components"": [{""$type"": ""RectTransform""}, {""$type"": ""HudScreen"", ""lootPanel"": {""$ref"": ""Loot""}, ""powerSelector"": {""$ref"": ""Powers""}}],
    ""children"": [{""name"": ""Powers"", ""components"": [{""$type"": ""PowerSelector""}]}, {""name"": ""Loot"", ""active"": false, ""components"": [{""$type"": ""RectTransform""}, {""$type"": ""Animator"", ""runtimeAnimatorController"": ""LootAnimator""},
      {""$type"": ""TriggerAnimationEvent""}, " + LootPanel + @"], ""children"": " + LootChildren + @"}]},
  ""ScrapLootScreen"": {""$type"": ""GameObject"", ""name"": ""ScrapLootScreen"", ""components"": [{""$type"": ""RectTransform""}, {""$type"": ""ScrapLootScreen"", ""lootPanel"": {""$ref"": ""Loot""}}],
    ""children"": [{""name"": ""Loot"", ""active"": false, ""components"": [{""$type"": ""RectTransform""}, {""$type"": ""Animator"", ""runtimeAnimatorController"": ""LootAnimator""},
      {""$type"": ""TriggerAnimationEvent""}, " + LootPanel + @"], ""children"": " + LootChildren + @"}]},
  ""Slot"": {""$type"": ""GameObject"", ""name"": ""Slot"", ""components"": [{""$type"": ""RectTransform""}, {""$type"": ""Image""},
    {""$type"": ""Button"", ""onClick"": {""m_PersistentCalls"": [{""m_Target"": {""$ref"": """", ""$component"": ""DynamicSlot""}, ""m_MethodName"": ""OnClick""}]}},
    {""$type"": ""DynamicSlot"", ""frame"": {""$ref"": """"}, ""icon"": {""$ref"": ""Icon""}, ""iconImage"": {""$ref"": ""Icon""}, ""hotkeyTxt"": {""$ref"": ""Hotkey""},
      ""slotButton"": {""$ref"": """"}, ""toolTipDisplayer"": {""$ref"": ""Hotkey""}, ""focusAnim"": {""$ref"": ""Icon""}}],
    ""children"": [{""name"": ""Icon"", ""components"": [{""$type"": ""RectTransform""}, {""$type"": ""Image""}, {""$type"": ""IconItem""}]},
      {""name"": ""Hotkey"", ""components"": [{""$type"": ""RectTransform""}, {""$type"": ""TextMeshProUGUI""}, {""$type"": ""ToolTipDisplayer""}]}]},
  ""FullInventoryPopup"": {""$type"": ""GameObject"", ""name"": ""FullInventoryPopup"", ""components"": [{""$type"": ""RectTransform""},
    {""$type"": ""FullInventoryPopup"", ""newItemSlot"": {""$asset"": ""Slot""}, ""selector"": {""$ref"": ""Choices""}}],
    ""children"": [{""name"": ""Choices"", ""components"": [{""$type"": ""RectTransform""}, {""$type"": ""EncounterPowerSelector"", ""model"": ""Slot"", ""mainParent"": {""$ref"": ""Choices""}}]}]},
  ""Stack"": {""$type"": ""GameObject"", ""name"": ""Stack"", ""components"": [{""$type"": ""Stackable""}]},
  ""Metal"": {""$type"": ""CraftingItemData"", ""id"": {""id"": ""Metal""}, ""type"": ""Crafting"", ""craftingItemType"": ""METAL"", ""isStackable"": true, ""itemPrefab"": ""Stack""},
  ""Potion"": {""$type"": ""ItemData"", ""id"": {""id"": ""Potion""}, ""inventoryDestination"": ""CURRENT_HERO"", ""cost"": {}, ""attackSpellId"": {""id"": """"}, ""itemPrefab"": {""$type"": ""GameObject"", ""name"": ""Potion""}},
  ""Sword"": {""$type"": ""EquipmentData"", ""id"": {""id"": ""Sword""}, ""equipmentType"": ""MAIN_WEAPON"", ""inventoryDestination"": ""CURRENT_HERO"", ""cost"": {}, ""attackSpellId"": {""id"": """"}},
  ""InventoryModuleConfig"": {""$type"": ""InventoryModuleConfig"", ""itemDatabase"": {""$type"": ""ItemDatabase"", ""items"": [""Metal"", ""Potion"", ""Sword""]},
    ""playerInventoryId"": {""id"": ""Player""}, ""questInventoryId"": {""id"": ""Quest""},
    ""defaultInventory"": [{""itemId"": {""id"": ""Potion""}, ""quantity"": 5}], ""heroPackSystemConfig"": {""packs"": []}},
  ""ArmoryModuleConfig"": {""$type"": ""ArmoryModuleConfig"", ""heroConfig"": []},
  ""RewardModuleConfig"": {""$type"": ""RewardModuleConfig"",
    ""scrapItemLootConfig"": {""$type"": ""CraftingMatsLootConfig"", ""rarityLootConfigs"": [{""itemRarity"": ""Common"", ""maxDifferentItemNb"": 1, ""rarityProbability"": [{""itemRarity"": ""Common"", ""weight"": 1}]}]},
    ""craftingMatsLootTables"": [{""rarity"": ""Common"", ""itemProbabilityTable"": {""$type"": ""ItemProbabilityTable"", ""itemProbabilities"": [{""itemId"": {""id"": ""Metal""}, ""probability"": 1}]}}]},
  ""InputConfig"": {""$type"": ""InputModuleConfig"", ""scrollWheelAxisName"": ""Mouse ScrollWheel"", ""inputLockImmunity"": [], ""groups"": []},
  ""InputTranslations"": {""$type"": ""InputTranslationsConfig"", ""translations"": []},
  ""GamePhasesModuleConfig"": {""$type"": ""GamePhasesModuleConfig""},
  ""ProgressionModuleConfig"": {""$type"": ""ProgressionModuleConfig"", ""playerConfig"": {""$type"": ""PlayerProgressionConfig"", ""baseXpPerLevel"": 100, ""slotUnlockLevel"": [1, 1], ""chestUnlockLevel"": []}, ""difficulties"": [], ""leaderboards"": [],
    ""questGraphConfig"": {""$type"": ""QuestGraphConfig"", ""questGraph"": []}},
  ""EntityModuleConfig"": {""$type"": ""EntityModuleConfig"", ""monsterConfigs"": [], ""entityDatabase"": {""assetBundle"": ""configs"", ""assetName"": ""Entities""},
    ""heroConfigs"": [{""$type"": ""HeroConfigEntry"", ""heroId"": {""id"": ""ArtusCimber""}, ""hero"": ""ArtusCimber"", ""heroSpells"": ""NoSpells""},
      {""$type"": ""HeroConfigEntry"", ""heroId"": {""id"": ""Asharra""}, ""hero"": ""Asharra"", ""heroSpells"": ""NoSpells""},
      {""$type"": ""HeroConfigEntry"", ""heroId"": {""id"": ""Birdsong""}, ""hero"": ""Birdsong"", ""heroSpells"": ""NoSpells""},
      {""$type"": ""HeroConfigEntry"", ""heroId"": {""id"": ""Dragonbait""}, ""hero"": ""Dragonbait"", ""heroSpells"": ""NoSpells""}]},
  ""NoSpells"": {""$type"": ""HeroAttackSpellDatabase"", ""spellSlots"": [], ""spells"": []},
  ""DatabasesHolderConfig"": {""$type"": ""DatabasesHolderConfig"",
    ""attackSpellDatabase"": {""assetBundle"": ""configs"", ""assetName"": ""AttackSpells""}, ""statusDatabase"": {""assetBundle"": ""configs"", ""assetName"": ""Statuses""},
    ""questDatabase"": {""assetBundle"": ""configs"", ""assetName"": ""Quests""}, ""spellCardDatabase"": {""assetBundle"": ""configs"", ""assetName"": ""SpellCards""}},
  ""AttackSpells"": {""$type"": ""AttackSpellDatabase"", ""database"": []},
  ""Statuses"": {""$type"": ""StatusDatabase"", ""database"": []},
  ""Quests"": {""$type"": ""QuestDatabase"", ""database"": []},
  ""SpellCards"": {""$type"": ""SpellCardDatabase"", ""database"": []},
  ""BoardModuleConfig"": {""$type"": ""BoardModuleConfig""},
  ""GameSessionModuleConfig"": {""$type"": ""GameSessionModuleConfig""},
  ""TutorialModuleConfig"": {""$type"": ""TutorialModuleConfig""},
  ""Entities"": {""$type"": ""EntityDatabase"", ""database"": [{""id"": {""id"": ""ArtusCimber""}, ""assetPath"": {""assetBundle"": ""configs"", ""assetName"": ""Artus""}}]},
  ""HeroStats"": {""$type"": ""DefaultStatsSet"", ""stats"": [{""stat"": ""HitPoints"", ""value"": 10, ""min"": 0, ""max"": 10}]},
  ""Artus"": {""$type"": ""GameObject"", ""name"": ""Artus"", ""components"": [
    {""$type"": ""StatsSystem"", ""defaultStatsSets"": [""HeroStats""]},
    {""$type"": ""BaseHero"", ""id"": {""id"": ""ArtusCimber""}, ""teamId"": {""id"": ""Heroes""}, ""type"": ""Hero"", ""genericToolTipInfos"": {}}]}
}}";

        private static readonly ItemId Metal = new ItemId("Metal");
        private static readonly ItemId Potion = new ItemId("Potion");
        private static readonly ItemId Sword = new ItemId("Sword");

        public ScrapTests()
        {
            SignIn();
            WriteSource(Bundle);
            StartEngine();
            Run(GameEngine.AssetBundleModule.Initialize());
            SaveModule save = (SaveModule)Add<ISaveModule>(new SaveModule(Asset("SaveModuleConfig")));
            IScreenModule screens = Add<IScreenModule>(new ScreenModule(Asset("ScreenModuleConfig")));
            // The save spinner is a permanent screen: loaded and shown before any save.
            Run(screens.LoadScreen(EScreen.SaveSpinner));
            Run(screens.ShowScreen(EScreen.SaveSpinner));
            Add<IInputModule>(new InputModule(Asset("InputConfig"), Asset("InputTranslations")));
            Add<IEntityModule>(new EntityModule(Asset("EntityModuleConfig")));
            Add<IProgressionModule>(new ProgressionModule(Asset("ProgressionModuleConfig")));
            Add<ITutorialModule>(new TutorialModule(Asset("TutorialModuleConfig")));
            Add<IDatabasesHolder>(new DatabasesHolder(Asset("DatabasesHolderConfig")));
            // A quest's board and session, which the loot path fetches but does not use here.
            Register<IBoardModule>(new BoardModule(Asset("BoardModuleConfig")));
            Register<IGameSessionModule>(new GameSessionModule(Asset("GameSessionModuleConfig")));
            Add<IInventoryModule>(new InventoryModule(Asset("InventoryModuleConfig")));
            Add<IArmoryModule>(new ArmoryModule(Asset("ArmoryModuleConfig")));
            Add<IRewardModule>(new RewardModule(Asset("RewardModuleConfig")));
            Add<IGamePhasesModule>(new GamePhasesModule(Asset("GamePhasesModuleConfig")));
            Run(screens.LoadScreen(EScreen.Hud));
            save.LoadGameSaveOrInit();
            save.CreateSlotSave(ESlots.SLOT_0);
            save.SelectedSlot = ESlots.SLOT_0;
            GameEngine.Module<IInventoryModule>().SetDefaultInventories();
        }

        /// <summary>The hero whose turn it is, as the quest's initiative order makes it.</summary>
        private static BaseHero CurrentHero()
        {
            IEntityRequest request = GameEngine.Module<IEntityModule>().GetEntityRequest("ArtusCimber");
            Run(request);
            var phases = (GamePhasesModule)GameEngine.Module<IGamePhasesModule>();
            typeof(GamePhasesModule).GetField("heroes", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(phases, new List<BaseHero> { (BaseHero)request.entity });
            typeof(GamePhasesModule).GetField("heroIndex", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(phases, 0);
            return phases.CurrentHero;
        }

        [Fact]
        public void AHeldItemPickedInTheFullInventoryPopupIsScrappedIntoMaterialsAndTheLootTakesItsPlace()
        {
            BaseHero hero = CurrentHero();
            IInventoryModule inventory = GameEngine.Module<IInventoryModule>();
            bool done = false;
            GameEngine.CoroutineRunner(Then(GameEngine.Module<IGamePhasesModule>().ShowLoot(new ItemLoot(Sword, 1)), () => done = true));
            Assert.True(EngineLoop.RunUntil(() => GameObject.Find("FullInventoryPopup(Clone)/Choices/Slot(Clone)") != null, 100));

            DeviceEvents.Handle("click FullInventoryPopup(Clone)/Choices/Slot(Clone)");

            Assert.True(EngineLoop.RunUntil(() => done, 600));
            Assert.Equal(1, inventory.GetQuantity(Metal, inventory.GetPlayerInventoryId()));
            Assert.Equal(1, inventory.GetQuantity(Sword, hero.InventoryId));
            Assert.Equal(4, inventory.GetItemsInInventory(hero.InventoryId).FindAll(x => x.ItemData.Id == Potion).Count);
            Assert.Null(GameObject.Find("FullInventoryPopup(Clone)"));
        }
    }
}
