using System.Collections.Generic;
using System.Reflection;
using Core.DataTypes;
using Core.Enum;
using Core.Interface;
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
using Modules.Sound;
using Tests.Progression;
using UnityEngine;
using Xunit;

namespace Tests.Reward
{
    /// <summary>
    /// A chest on the board opened by the hero in play: its rarity is drawn from the dungeon
    /// chest table, its loot goes to the hero's inventory, and the chest counts among the quest's
    /// reward chests.
    /// </summary>
    public class LootTests : ProgressionGame
    {
        private const string Entities = @"[{""id"": {""id"": ""ArtusCimber""}, ""assetPath"": {""assetBundle"": ""game"", ""assetName"": ""Artus""}},
  {""id"": {""id"": ""Chest""}, ""assetPath"": {""assetBundle"": ""game"", ""assetName"": ""Chest""}}]";

        private const string Assets = @"
  ""ScreenModuleConfig"": {""$type"": ""ScreenModuleConfig"", ""permanentScreens"": [], ""states"": [],
    ""screens"": [{""screen"": ""SaveSpinner"", ""prefab"": {""assetBundle"": ""game"", ""assetName"": ""SaveSpinner""}},
      {""screen"": ""Hud"", ""prefab"": {""assetBundle"": ""game"", ""assetName"": ""Hud""}}]},
  ""ProgressionModuleConfig"": {""$type"": ""ProgressionModuleConfig"",
    ""playerConfig"": {""$type"": ""PlayerProgressionConfig"", ""baseXpPerLevel"": 100, ""slotUnlockLevel"": [1, 1], ""chestUnlockLevel"": []},
    ""difficulties"": [], ""leaderboards"": [], ""questGraphConfig"": {""$type"": ""QuestGraphConfig"", ""questGraph"": []}},
  ""GamePhasesModuleConfig"": {""$type"": ""GamePhasesModuleConfig""},
  ""SoundModuleConfig"": {""$type"": ""SoundModuleConfig"", ""sounds"": []},
  ""ArmoryModuleConfig"": {""$type"": ""ArmoryModuleConfig"", ""heroConfig"": []},
  ""DatabasesHolderConfig"": {""$type"": ""DatabasesHolderConfig"",
    ""attackSpellDatabase"": {""assetBundle"": ""game"", ""assetName"": ""AttackSpells""}, ""statusDatabase"": {""assetBundle"": ""game"", ""assetName"": ""Statuses""},
    ""questDatabase"": {""assetBundle"": ""game"", ""assetName"": ""Quests""}, ""spellCardDatabase"": {""assetBundle"": ""game"", ""assetName"": ""SpellCards""}},
  ""AttackSpells"": {""$type"": ""AttackSpellDatabase"", ""database"": []},
  ""Statuses"": {""$type"": ""StatusDatabase"", ""database"": []},
  ""Quests"": {""$type"": ""QuestDatabase"", ""database"": []},
  ""SpellCards"": {""$type"": ""SpellCardDatabase"", ""database"": []},
  ""Potion"": {""$type"": ""ItemData"", ""id"": {""id"": ""Potion""}, ""inventoryDestination"": ""CURRENT_HERO"", ""cost"": {}, ""attackSpellId"": {""id"": """"}, ""itemPrefab"": {""$type"": ""GameObject"", ""name"": ""Potion""}},
  ""InventoryModuleConfig"": {""$type"": ""InventoryModuleConfig"", ""itemDatabase"": {""$type"": ""ItemDatabase"", ""items"": [""Potion""]},
    ""playerInventoryId"": {""id"": ""Player""}, ""questInventoryId"": {""id"": ""Quest""}, ""defaultInventory"": [], ""heroPackSystemConfig"": {""packs"": []}},
  ""RewardModuleConfig"": {""$type"": ""RewardModuleConfig"",
    ""dungeonChestProbabilityTable"": {""$type"": ""ChestProbabilityTable"", ""chestProbabilities"": [{""chestRarity"": ""Rare"", ""probability"": 1}]},
    ""dungeonRarityLootTables"": [{""rarity"": ""Rare"", ""itemProbabilityTable"": {""$type"": ""ItemProbabilityTable"", ""itemProbabilities"": [{""itemId"": {""id"": ""Potion""}, ""probability"": 1, ""quantity"": 2}]}}],
    ""dungeonChestVisuals"": [{""rarity"": ""Rare"", ""visualAssetPath"": {""assetBundle"": ""game"", ""assetName"": ""RareChest""}}]},
  ""HeroStats"": {""$type"": ""DefaultStatsSet"", ""stats"": [{""stat"": ""HitPoints"", ""value"": 10, ""min"": 0, ""max"": 10}]},
  ""Artus"": {""$type"": ""GameObject"", ""name"": ""Artus"", ""components"": [
    {""$type"": ""StatsSystem"", ""defaultStatsSets"": [""HeroStats""]},
    {""$type"": ""BaseHero"", ""id"": {""id"": ""ArtusCimber""}, ""teamId"": {""id"": ""Heroes""}, ""type"": ""Hero"", ""genericToolTipInfos"": {}}]},
  ""Chest"": {""$type"": ""GameObject"", ""name"": ""Chest"", ""components"": [{""$type"": ""RandomChestEntity"", ""id"": {""id"": ""Chest""}, ""type"": ""Chest"", ""genericToolTipInfos"": {}}]},
  ""ChestAnimator"": {""$type"": ""RuntimeAnimatorController"", ""defaultState"": ""Closed"", ""states"": [{""name"": ""Closed"", ""length"": 1, ""loop"": true},
    {""name"": ""Open"", ""length"": 0.5, ""next"": ""Opened"", ""events"": [{""time"": 0.5, ""functionName"": ""TriggerEvent"", ""stringParameter"": ""OpenDone""}]},
    {""name"": ""Opened"", ""length"": 1, ""loop"": true}],
    ""transitions"": [{""trigger"": ""Open"", ""to"": ""Open""}]},
  ""RareChest"": {""$type"": ""GameObject"", ""name"": ""RareChest"", ""components"": [{""$type"": ""Animator"", ""runtimeAnimatorController"": ""ChestAnimator""},
      {""$type"": ""TriggerAnimationEvent""}, {""$type"": ""ChestVisualBehavior"", ""openedFX"": {""$ref"": ""Fx""}}],
    ""children"": [{""name"": ""Fx"", ""active"": false}]},
  ""Hud"": {""$type"": ""GameObject"", ""name"": ""Hud"", ""components"": [{""$type"": ""HudScreen"", ""lootPanel"": {""$ref"": ""Loot""}, ""powerSelector"": {""$ref"": ""Loot""}}],
    ""children"": [{""name"": ""Loot"", ""active"": false, ""components"": [{""$type"": ""PowerSelector""},
      {""$type"": ""LootPanel"", ""itemContainer"": {""$ref"": ""Loot""}, ""goldContainer"": {""$ref"": ""Loot""}}]}]}
";

        public LootTests() : base(Assets, Entities)
        {
            Start();
        }

        protected override void AddModules()
        {
            Add<IProgressionModule>(new ProgressionModule(Asset("ProgressionModuleConfig")));
            Add<IDatabasesHolder>(new DatabasesHolder(Asset("DatabasesHolderConfig")));
            Add<ISoundModule>(new SoundModule(Asset("SoundModuleConfig")));
            RegisterOnly<IBoardModule>(new BoardModule(null));
            RegisterOnly<IGameSessionModule>(new GameSessionModule(null));
            Add<IInventoryModule>(new InventoryModule(Asset("InventoryModuleConfig")));
            Add<IArmoryModule>(new ArmoryModule(Asset("ArmoryModuleConfig")));
            Add<IRewardModule>(new RewardModule(Asset("RewardModuleConfig")));
            Add<IGamePhasesModule>(new GamePhasesModule(Asset("GamePhasesModuleConfig")));
            // Loaded but not shown: its panels need a whole quest.
            Run(Screens.LoadScreen(EScreen.Hud));
        }

        private static IEntity Spawn(string id)
        {
            IEntityRequest request = GameEngine.Module<IEntityModule>().GetEntityRequest(id);
            Run(request);
            return request.entity;
        }

        [Fact]
        public void TheHeroOpeningABoardChestGetsItsLoot_AndTheChestJoinsTheQuestRewards()
        {
            GameEngine.Module<IInventoryModule>().SetDefaultInventories();
            var hero = (BaseHero)Spawn("ArtusCimber");
            var phases = (GamePhasesModule)GameEngine.Module<IGamePhasesModule>();
            // The hero in play, as CreateHeroesWithInitiative leaves the list.
            typeof(GamePhasesModule).GetField("heroes", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(phases, new List<BaseHero> { hero });
            typeof(GamePhasesModule).GetField("heroIndex", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(phases, 0);
            var chest = (RandomChestEntity)Spawn("Chest");
            Assert.True(EngineLoop.RunUntil(() => chest.Visual != null, 30));

            Run(chest.ApplyInteraction(new InteractableAction("Open", EInteractableActionType.OPEN_CHEST), hero));

            IInventoryModule inventory = GameEngine.Module<IInventoryModule>();
            Assert.Equal(2, inventory.GetItemsInInventory(hero.InventoryId).FindAll(x => x.ItemData.Id == new ItemId("Potion")).Count);
            Assert.Equal(new List<ERarity> { ERarity.Rare }, phases.ChestOpened);
        }
    }
}
