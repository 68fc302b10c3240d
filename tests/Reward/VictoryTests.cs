using Core.DataTypes;
using Core.Enum;
using Core.Interface;
using Modules.Achievement;
using Modules.Armory;
using Modules.Board;
using Modules.Cheat;
using Modules.Database;
using Modules.Entity;
using Modules.GamePhases;
using Modules.GameSession;
using Modules.Inventory;
using Modules.Progression;
using Modules.Quest;
using Modules.Reward;
using Modules.Sound;
using Tests.Progression;
using TMPro;
using UnityEngine;
using Xunit;

namespace Tests.Reward
{
    /// <summary>
    /// A quest won, from the game over phase's next screen: the reward chests open into the
    /// player's inventory, the quest's results are recorded, and the results screen grants the
    /// quest's gold and experience.
    /// </summary>
    public class VictoryTests : ProgressionGame
    {
        private const string Heroes = @"[{""id"": {""id"": ""ArtusCimber""}, ""assetPath"": {""assetBundle"": ""game"", ""assetName"": ""Artus""}}]";

        private const string Assets = @"
  ""ScreenModuleConfig"": {""$type"": ""ScreenModuleConfig"", ""permanentScreens"": [],
    ""states"": [{""state"": ""CharacterSelection"", ""screens"": []}],
    ""screens"": [{""screen"": ""SaveSpinner"", ""prefab"": {""assetBundle"": ""game"", ""assetName"": ""SaveSpinner""}},
      {""screen"": ""Hud"", ""prefab"": {""assetBundle"": ""game"", ""assetName"": ""Hud""}},
      {""screen"": ""OpenChestScreen"", ""prefab"": {""assetBundle"": ""game"", ""assetName"": ""OpenChest""}},
      {""screen"": ""Result"", ""prefab"": {""assetBundle"": ""game"", ""assetName"": ""Result""}}]},
  ""ProgressionModuleConfig"": {""$type"": ""ProgressionModuleConfig"",
    ""playerConfig"": {""$type"": ""PlayerProgressionConfig"", ""baseXpPerLevel"": 100, ""slotUnlockLevel"": [1, 1], ""chestUnlockLevel"": []},
    ""difficulties"": [{""$type"": ""DifficultyConfig"", ""difficulty"": ""Normal"", ""locId"": ""Difficulty/Normal_ID"", ""difficultyModifiers"": [], ""difficultyScaling"": []}], ""leaderboards"": [],
    ""questGraphConfig"": {""$type"": ""QuestGraphConfig"", ""finalQuestId"": {""id"": ""Quest_Crypt""},
      ""questGraph"": [{""quest"": {""id"": ""Quest_Cellar""}, ""requisites"": []},
        {""quest"": {""id"": ""Quest_Crypt""}, ""requisites"": [{""id"": {""id"": ""Quest_Cellar""}}]}]}},
  ""GameSessionModuleConfig"": {""$type"": ""GameSessionModuleConfig""},
  ""ArmoryModuleConfig"": {""$type"": ""ArmoryModuleConfig"", ""heroConfig"": []},
  ""GamePhasesModuleConfig"": {""$type"": ""GamePhasesModuleConfig""},
  ""AchievementModuleConfig"": {""$type"": ""AchievementModuleConfig"", ""questAchievements"": [{""quest"": {""id"": ""Quest_Cellar""}, ""achievementId"": ""ACH_CELLAR""}],
    ""monsterDefeatedAchievements"": [], ""craftingAchievements"": [], ""allQuestsCompleteNormal"": {""achievementId"": ""ACH_ALL_NORMAL""},
    ""allQuestsCompleteHard"": {""achievementId"": ""ACH_ALL_HARD""}, ""allQuestsCompleteHorrific"": {""achievementId"": ""ACH_ALL_HORRIFIC""},
    ""completeChallengeHero"": {""quest"": {""id"": ""Quest_Crypt""}, ""achievementId"": ""ACH_SOLO""}, ""kotharPounceChallenge"": {""quest"": {""id"": ""Quest_Crypt""}, ""achievementId"": ""ACH_KOTHAR""},
    ""vegepygmyStunChallenge"": {""quest"": {""id"": ""Quest_Crypt""}, ""achievementId"": ""ACH_VEGE""}},
  ""SoundModuleConfig"": {""$type"": ""SoundModuleConfig"", ""sounds"": []},
  ""Gold"": {""$type"": ""ItemData"", ""id"": {""id"": ""Gold""}, ""type"": ""Currency"", ""isStackable"": true, ""itemPrefab"": ""Stack""},
  ""Gem"": {""$type"": ""CraftingItemData"", ""id"": {""id"": ""Gem""}, ""type"": ""Crafting"", ""craftingItemType"": ""GEM"", ""rarity"": ""Rare"", ""isStackable"": true, ""itemPrefab"": ""Stack""},
  ""Stack"": {""$type"": ""GameObject"", ""name"": ""Stack"", ""components"": [{""$type"": ""Stackable""}]},
  ""ItemDatabase"": {""$type"": ""ItemDatabase"", ""items"": [""Gold"", ""Gem""]},
  ""InventoryModuleConfig"": {""$type"": ""InventoryModuleConfig"", ""itemDatabase"": ""ItemDatabase"",
    ""playerInventoryId"": {""id"": ""Player""}, ""questInventoryId"": {""id"": ""Quest""}, ""defaultInventory"": [], ""heroPackSystemConfig"": {""packs"": []}},
  ""RewardModuleConfig"": {""$type"": ""RewardModuleConfig"", ""chestItemIdLinks"": [],
    ""chestItemLootConfig"": {""$type"": ""CraftingMatsLootConfig"", ""rarityLootConfigs"": [
      {""itemRarity"": ""Rare"", ""minItemNb"": 1, ""maxItemNb"": 1, ""maxDifferentItemNb"": 1, ""rarityProbability"": [{""itemRarity"": ""Rare"", ""weight"": 1}]}]},
    ""craftingMatsLootTables"": [{""rarity"": ""Rare"", ""itemProbabilityTable"": {""$type"": ""ItemProbabilityTable"", ""itemProbabilities"": [{""itemId"": {""id"": ""Gem""}, ""probability"": 1}]}}],
    ""chestVisualConfig"": {""$type"": ""ChestVisualConfig"", ""chestConfig"": [{""rarity"": ""Rare"", ""sprite"": {""$type"": ""Sprite""}, ""highResSprite"": {""$type"": ""Sprite"", ""name"": ""RareChest""}}]}},
  ""Cellar"": {""$type"": ""GameObject"", ""name"": ""Cellar"", ""components"": [{""$type"": ""QuestData"", ""questId"": {""id"": ""Quest_Cellar""}, ""analyticId"": ""cellar"",
      ""titleLocId"": ""Quest/Cellar/Title_ID"", ""rewards"": [{""$ref"": ""Normal""}]}],
    ""children"": [{""name"": ""Normal"", ""components"": [{""$type"": ""QuestReward"", ""difficulty"": ""Normal"", ""gold"": 50, ""exp"": 40, ""chestCount"": 2, ""chestRarity"": ""Rare""}]}]},
  ""HeroStats"": {""$type"": ""DefaultStatsSet"", ""stats"": [{""stat"": ""HitPoints"", ""value"": 10, ""min"": 0, ""max"": 10}]},
  ""Artus"": {""$type"": ""GameObject"", ""name"": ""Artus"", ""components"": [
    {""$type"": ""StatsSystem"", ""defaultStatsSets"": [""HeroStats""]},
    {""$type"": ""BaseHero"", ""id"": {""id"": ""ArtusCimber""}, ""teamId"": {""id"": ""Heroes""}, ""type"": ""Hero"", ""genericToolTipInfos"": {}}]},
  ""ScreenAnimator"": {""$type"": ""RuntimeAnimatorController"", ""defaultState"": ""Hidden"", ""states"": [{""name"": ""Hidden"", ""length"": 1, ""loop"": true},
    {""name"": ""Intro"", ""length"": 0.3, ""next"": ""Idle"", ""events"": [{""time"": 0.3, ""functionName"": ""TriggerEvent"", ""stringParameter"": ""IntroDone""}]},
    {""name"": ""Idle"", ""length"": 1, ""loop"": true},
    {""name"": ""Outro"", ""length"": 0.3, ""next"": ""Hidden"", ""events"": [{""time"": 0.3, ""functionName"": ""TriggerEvent"", ""stringParameter"": ""OutroDone""}]}],
    ""transitions"": [{""trigger"": ""Intro"", ""to"": ""Intro""}, {""trigger"": ""Outro"", ""to"": ""Outro""}]},
  ""Hud"": {""$type"": ""GameObject"", ""name"": ""Hud"", ""components"": [{""$type"": ""CanvasGroup""}, {""$type"": ""HudScreen"", ""objectivePanel"": {""$ref"": ""Objectives""}, ""powerSelector"": {""$ref"": ""Powers""}}],
    ""children"": [{""name"": ""Powers"", ""components"": [{""$type"": ""PowerSelector""}]},{""name"": ""Objectives"", ""components"": [{""$type"": ""ObjectivePanel"", ""layout"": {""$ref"": ""Objectives/Layout""}}],
      ""children"": [{""name"": ""Layout"", ""components"": [{""$type"": ""RectTransform""}]}]}]},
  ""ChestSetup"": {""$type"": ""GameObject"", ""name"": ""ChestSetup"", ""components"": [{""$type"": ""ChestSetup"", ""chestEntries"": [
      {""rarity"": ""Common"", ""light"": {""$ref"": ""Light""}, ""chest"": {""$ref"": ""Chest""}, ""disappearVFX"": {""$ref"": ""Vfx""}},
      {""rarity"": ""Uncommon"", ""light"": {""$ref"": ""Light""}, ""chest"": {""$ref"": ""Chest""}, ""disappearVFX"": {""$ref"": ""Vfx""}},
      {""rarity"": ""Rare"", ""light"": {""$ref"": ""Light""}, ""chest"": {""$ref"": ""Chest""}, ""disappearVFX"": {""$ref"": ""Vfx""}},
      {""rarity"": ""VeryRare"", ""light"": {""$ref"": ""Light""}, ""chest"": {""$ref"": ""Chest""}, ""disappearVFX"": {""$ref"": ""Vfx""}},
      {""rarity"": ""Legendary"", ""light"": {""$ref"": ""Light""}, ""chest"": {""$ref"": ""Chest""}, ""disappearVFX"": {""$ref"": ""Vfx""}}]}],
    ""children"": [{""name"": ""Light"", ""active"": false}, {""name"": ""Chest"", ""active"": false, ""components"": [{""$type"": ""Animator""}]}, {""name"": ""Vfx"", ""active"": false}]},
  ""OpenChest"": {""$type"": ""GameObject"", ""name"": ""OpenChest"", ""components"": [{""$type"": ""Canvas""},
      {""$type"": ""Animator"", ""runtimeAnimatorController"": ""ScreenAnimator""}, {""$type"": ""TriggerAnimationEvent""},
      {""$type"": ""OpenChestScreen"", ""animator"": {""$ref"": """"}, ""animationTrigger"": {""$ref"": """"}, ""chestSetupPrefab"": ""ChestSetup"",
        ""yourLootPanel"": {""$ref"": ""Loot""}, ""button"": {""$ref"": ""Button""}, ""buttonTxt"": {""$ref"": ""Button""}, ""titleContainer"": {""$ref"": ""Title""}, ""titleTxt"": {""$ref"": ""Title""},
        ""chestEntries"": [{""$ref"": ""Entries/Common""}, {""$ref"": ""Entries/Uncommon""}, {""$ref"": ""Entries/Rare""}, {""$ref"": ""Entries/VeryRare""}, {""$ref"": ""Entries/Legendary""}],
        ""background"": {""$ref"": ""Title""}, ""hlgWrapperChest"": {""$ref"": ""Entries""}}],
    ""children"": [
      {""name"": ""Loot"", ""components"": [{""$type"": ""YourLootPanel"", ""yourLootItemPrefab"": [{""$ref"": ""Loot/Rare""}], ""content"": {""$ref"": ""Loot/Content""}}],
       ""children"": [{""name"": ""Content""}, {""name"": ""Rare"", ""components"": [{""$type"": ""YourLootItem"", ""rarity"": ""Rare"", ""icon"": {""$ref"": ""Loot/Rare""}, ""nameTxt"": {""$ref"": ""Loot/Rare""}, ""quantityTxt"": {""$ref"": ""Loot/Rare""}},
         {""$type"": ""Image""}, {""$type"": ""IconItem""}, {""$type"": ""TextMeshProUGUI""}]}]},
      {""name"": ""Button"", ""components"": [{""$type"": ""TextMeshProUGUI""}, {""$type"": ""Button"", ""onClick"": {""m_PersistentCalls"": [{""m_Target"": {""$ref"": """", ""$component"": ""OpenChestScreen""}, ""m_MethodName"": ""OnButtonClick""}]}}]},
      {""name"": ""Title"", ""components"": [{""$type"": ""TextMeshProUGUI""}]},
      {""name"": ""Entries"", ""components"": [{""$type"": ""HorizontalLayoutGroup""}], ""children"": [
        {""name"": ""Common"", ""components"": [{""$type"": ""ChestEntry"", ""rarity"": ""Common"", ""quantityTxt"": {""$ref"": ""Entries/Common""}}, {""$type"": ""TextMeshProUGUI""}]},
        {""name"": ""Uncommon"", ""components"": [{""$type"": ""ChestEntry"", ""rarity"": ""Uncommon"", ""quantityTxt"": {""$ref"": ""Entries/Uncommon""}}, {""$type"": ""TextMeshProUGUI""}]},
        {""name"": ""Rare"", ""components"": [{""$type"": ""ChestEntry"", ""rarity"": ""Rare"", ""quantityTxt"": {""$ref"": ""Entries/Rare""}}, {""$type"": ""TextMeshProUGUI""}]},
        {""name"": ""VeryRare"", ""components"": [{""$type"": ""ChestEntry"", ""rarity"": ""VeryRare"", ""quantityTxt"": {""$ref"": ""Entries/VeryRare""}}, {""$type"": ""TextMeshProUGUI""}]},
        {""name"": ""Legendary"", ""components"": [{""$type"": ""ChestEntry"", ""rarity"": ""Legendary"", ""quantityTxt"": {""$ref"": ""Entries/Legendary""}}, {""$type"": ""TextMeshProUGUI""}]}]}]},
  ""ChestUIReward"": {""$type"": ""GameObject"", ""name"": ""ChestUIReward"", ""components"": [{""$type"": ""ChestUIRewardItem"", ""icon"": {""$ref"": """"}, ""nbText"": {""$ref"": """"}}, {""$type"": ""Image""}, {""$type"": ""TextMeshProUGUI""}]},
  ""Result"": {""$type"": ""GameObject"", ""name"": ""Result"", ""components"": [{""$type"": ""Canvas""}, {""$type"": ""CanvasGroup""},
      {""$type"": ""Animator"", ""runtimeAnimatorController"": ""ScreenAnimator""}, {""$type"": ""TriggerAnimationEvent""},
      {""$type"": ""ResultScreen"", ""animator"": {""$ref"": """"}, ""animationTrigger"": {""$ref"": """"}, ""summary"": {""$ref"": ""Summary""}, ""bestHeroResult"": {""$ref"": ""BestHero""},
        ""uiContainer"": {""$ref"": """"}, ""summaryLoot"": {""$ref"": ""Summary/Loot""}, ""heroesSummary"": [], ""chestUIRewardItemPrefab"": ""ChestUIReward"",
        ""chestRewardAnchor"": {""$ref"": ""Summary""}, ""itemLootLayout"": {""$ref"": ""Summary""}, ""summaryPanel"": {""$ref"": ""Summary""}, ""heroesPanel"": {""$ref"": ""BestHero""},
        ""lootAnimator"": {""$ref"": """"}, ""questName"": {""$ref"": ""QuestName""}, ""backToMapBtn"": {""$ref"": ""BackToMap""}, ""claimChestBtn"": {""$ref"": ""BackToMap""},
        ""restartBtn"": {""$ref"": ""BackToMap""}, ""panelButtons"": [{""$ref"": ""SummaryTab""}, {""$ref"": ""HeroesTab""}]}],
    ""children"": [
      {""name"": ""Summary"", ""components"": [{""$type"": ""ResultSummary"", ""lootPanel"": {""$ref"": ""Summary/Loot""}, ""objectivePanelAnchor"": {""$ref"": ""Summary""}, ""statsPanel"": {""$ref"": ""Summary/Stats""}}],
       ""children"": [
        {""name"": ""Loot"", ""components"": [{""$type"": ""ResultSummaryLoot"", ""goldCount"": {""$ref"": ""Summary/Loot/Gold""}, ""lootContainer"": {""$ref"": ""Summary/Loot/Chests""}}],
         ""children"": [{""name"": ""Gold"", ""components"": [{""$type"": ""TextMeshProUGUI""}]}, {""name"": ""Chests""}]},
        {""name"": ""Stats"", ""components"": [{""$type"": ""ResultSummaryStats"", ""difficulty"": {""$ref"": ""Summary/Stats/Text""}, ""time"": {""$ref"": ""Summary/Stats/Text""},
          ""vilainKilled"": {""$ref"": ""Summary/Stats/Kills""}, ""exploredTiles"": {""$ref"": ""Summary/Stats/Text""},
          ""timePanel"": {""$ref"": ""Summary/Stats/Flag""}, ""newBestTime"": {""$ref"": ""Summary/Stats/Flag""}, ""newBestKills"": {""$ref"": ""Summary/Stats/Flag""}, ""newBestTiles"": {""$ref"": ""Summary/Stats/Flag""}}],
         ""children"": [{""name"": ""Text"", ""components"": [{""$type"": ""TextMeshProUGUI""}]}, {""name"": ""Kills"", ""components"": [{""$type"": ""TextMeshProUGUI""}]}, {""name"": ""Flag""}]}]},
      {""name"": ""BestHero"", ""components"": [{""$type"": ""ResultBestHero"", ""heroName"": {""$ref"": ""BestHero/Text""}, ""heroClass"": {""$ref"": ""BestHero/Text""},
          ""defeatedMonsters"": {""$ref"": ""BestHero/Text""}, ""defeatedPercent"": {""$ref"": ""BestHero/Text""}, ""exploredTiles"": {""$ref"": ""BestHero/Text""}, ""herodisplay"": {""$ref"": ""BestHero/Display""}}],
       ""children"": [{""name"": ""Text"", ""components"": [{""$type"": ""TextMeshProUGUI""}]},
         {""name"": ""Display"", ""components"": [{""$type"": ""RawImage""}, {""$type"": ""HeroDisplayer"", ""renderImage"": {""$ref"": ""BestHero/Display""}, ""heroAnchor"": {""$ref"": ""BestHero/Display""}}]}]},
      {""name"": ""QuestName"", ""components"": [{""$type"": ""TextMeshProUGUI""}]},
      {""name"": ""BackToMap"", ""components"": [{""$type"": ""Button""}]},
      {""name"": ""SummaryTab"", ""components"": [{""$type"": ""Button""}]},
      {""name"": ""HeroesTab"", ""components"": [{""$type"": ""Button""}]}]}
";

        private static readonly ItemId Gold = new ItemId("Gold");
        private static readonly ItemId Gem = new ItemId("Gem");

        public VictoryTests() : base(Assets, Heroes)
        {
            Start();
        }

        protected override void AddModules()
        {
            Add<IProgressionModule>(new ProgressionModule(Asset("ProgressionModuleConfig")));
            Add<ISoundModule>(new SoundModule(Asset("SoundModuleConfig")));
            Add<IInventoryModule>(new InventoryModule(Asset("InventoryModuleConfig")));
            Add<IRewardModule>(new RewardModule(Asset("RewardModuleConfig")));
            Add<IGameSessionModule>(new GameSessionModule(Asset("GameSessionModuleConfig")));
            RegisterOnly<IBoardModule>(new BoardModule(null));
            Add<IGamePhasesModule>(new GamePhasesModule(Asset("GamePhasesModuleConfig")));
            RegisterOnly<ICheatModule>(new CheatModule(null));
            Add<IArmoryModule>(new ArmoryModule(Asset("ArmoryModuleConfig")));
            RegisterOnly<IDatabasesHolder>(new DatabasesHolder(null));
            Add<IAchievementModule>(new AchievementModule(Asset("AchievementModuleConfig")));
        }

        private static int Owned(ItemId item)
        {
            IInventoryModule inventory = GameEngine.Module<IInventoryModule>();
            return inventory.GetQuantity(item, inventory.GetPlayerInventoryId());
        }

        /// <summary>
        /// Artus alone plays the cellar on Normal, as the map and the character selection start
        /// it, and kills three monsters.
        /// </summary>
        private void PlayTheCellar()
        {
            IProgressionModule progression = GameEngine.Module<IProgressionModule>();
            EntityId artus = HeroUtil.GetEntityId(EHero.ArtusCimber);
            progression.HeroesProgression.GetHeroProgression(artus).ToggleHeroSelection(true);
            var quest = GameEngine.AssetBundleModule.GetAsset<GameObject>(Asset("Cellar"));
            Run(quest);
            GameEngine.Module<IGameSessionModule>().EnterCharacterSelection(quest.Asset.GetComponent<QuestData>(), EDifficulty.Normal);
            Run(Screens.LoadScreen(EScreen.Hud));
            progression.CurrentQuestProgression.StartTimer(true);
            progression.CurrentQuestProgression.AddCounter(CurrentQuestProgression.ECounterType.EMonsterKilled, artus, 3);
            EngineLoop.RunFrames(30);
        }

        [Fact]
        public void TheChestsOpenIntoTheInventory_TheWinIsRecorded_ThenTheResultsGrantGoldAndXp()
        {
            PlayTheCellar();

            Run(new GameOverPhase(GameEngine.Module<IGamePhasesModule>()).ShowNextScreen());
            Assert.True(Screens.IsShown(EScreen.OpenChestScreen));
            IProgressionModule progression = GameEngine.Module<IProgressionModule>();
            Assert.True(progression.QuestProgression.IsQuestUnlocked(new QuestId("Quest_Crypt")));
            Assert.Equal(3, progression.QuestProgression.GetProgression(new QuestId("Quest_Cellar")).BestKillCount);

            Assert.True(EngineLoop.RunUntil(() => GameObject.Find("OpenChest(Clone)/Button") != null, 200));
            Assert.Equal(2, Owned(Gem));
            Assert.Equal("x2", GameObject.Find("OpenChest(Clone)/Entries/Rare").GetComponent<TextMeshProUGUI>().text);
            DeviceEvents.Handle("click OpenChest(Clone)/Button");
            Assert.True(EngineLoop.RunUntil(() => GameObject.Find("OpenChest(Clone)/Button") != null, 100));
            Assert.Equal("x2", GameObject.Find("OpenChest(Clone)/Loot/Content").transform.GetChild(0).GetComponent<TextMeshProUGUI>().text);

            DeviceEvents.Handle("click OpenChest(Clone)/Button");
            Assert.True(EngineLoop.RunUntil(() => Screens.IsShown(EScreen.Result), 100));
            EngineLoop.RunFrames(5);
            Assert.False(Screens.IsScreenLoaded(EScreen.OpenChestScreen));
            Assert.Equal(50, Owned(Gold));
            Assert.Equal(40, progression.PlayerProgression.Experience);
            Assert.Equal("+50", GameObject.Find("Result(Clone)/Summary/Loot/Gold").GetComponent<TextMeshProUGUI>().text);
            Assert.Equal("3", GameObject.Find("Result(Clone)/Summary/Stats/Kills").GetComponent<TextMeshProUGUI>().text);
        }
    }
}
