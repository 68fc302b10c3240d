using Core.DataTypes;
using Core.Enum;
using Core.Interface;
using Modules.AlbeTiaInput;
using Modules.Board;
using Modules.GamePhases;
using Modules.GameSession;
using Modules.Inventory;
using Modules.Progression;
using Modules.Reward;
using Modules.Sound;
using TMPro;
using UnityEngine;
using Xunit;

namespace Tests.Progression
{
    /// <summary>
    /// A level reached in a quest: the game phases module pauses the game and shows the level-up
    /// screen with the level's rewards; skipping its first page opens the level's chest into the
    /// player's inventory, and Continue closes it, or shows the next level queued.
    /// </summary>
    public class LevelUpTests : ProgressionGame
    {
        private const string Assets = @"
  ""ScreenModuleConfig"": {""$type"": ""ScreenModuleConfig"", ""permanentScreens"": [], ""states"": [],
    ""screens"": [{""screen"": ""SaveSpinner"", ""prefab"": {""assetBundle"": ""game"", ""assetName"": ""SaveSpinner""}},
      {""screen"": ""LevelUpScreen"", ""prefab"": {""assetBundle"": ""game"", ""assetName"": ""LevelUp""}}]},
  ""ProgressionModuleConfig"": {""$type"": ""ProgressionModuleConfig"",
    ""playerConfig"": {""$type"": ""PlayerProgressionConfig"", ""baseXpPerLevel"": 100, ""levelSoftCap"": 10,
      ""slotUnlockLevel"": [1, 3], ""chestUnlockLevel"": [{""levelMultiple"": 1, ""chestRarity"": ""Common""}, {""levelMultiple"": 2, ""chestRarity"": ""Rare""}]},
    ""difficulties"": [], ""leaderboards"": [], ""questGraphConfig"": {""$type"": ""QuestGraphConfig"", ""questGraph"": []}},
  ""GamePhasesModuleConfig"": {""$type"": ""GamePhasesModuleConfig""},
  ""SoundModuleConfig"": {""$type"": ""SoundModuleConfig"", ""sounds"": []},
  ""InputConfig"": {""$type"": ""InputModuleConfig"", ""inputLockImmunity"": [], ""groups"": [
    {""id"": ""EndPhase"", ""linkedInput"": [{""entryType"": ""keyboardMouse"", ""keyCode"": ""Space""}]}]},
  ""InputTranslations"": {""$type"": ""InputTranslationsConfig"", ""translations"": []},
  ""Wood"": {""$type"": ""CraftingItemData"", ""id"": {""id"": ""Wood""}, ""type"": ""Crafting"", ""craftingItemType"": ""WOOD"", ""isStackable"": true, ""itemPrefab"": ""Stack""},
  ""Gem"": {""$type"": ""CraftingItemData"", ""id"": {""id"": ""Gem""}, ""type"": ""Crafting"", ""craftingItemType"": ""GEM"", ""rarity"": ""Rare"", ""isStackable"": true, ""itemPrefab"": ""Stack""},
  ""Stack"": {""$type"": ""GameObject"", ""name"": ""Stack"", ""components"": [{""$type"": ""Stackable""}]},
  ""ItemDatabase"": {""$type"": ""ItemDatabase"", ""items"": [""Wood"", ""Gem""]},
  ""InventoryModuleConfig"": {""$type"": ""InventoryModuleConfig"", ""itemDatabase"": ""ItemDatabase"",
    ""playerInventoryId"": {""id"": ""Player""}, ""questInventoryId"": {""id"": ""Quest""}, ""defaultInventory"": [], ""heroPackSystemConfig"": {""packs"": []}},
  ""RewardModuleConfig"": {""$type"": ""RewardModuleConfig"", ""chestItemIdLinks"": [],
    ""chestItemLootConfig"": {""$type"": ""CraftingMatsLootConfig"", ""rarityLootConfigs"": [
      {""itemRarity"": ""Common"", ""minItemNb"": 1, ""maxItemNb"": 1, ""maxDifferentItemNb"": 1, ""rarityProbability"": [{""itemRarity"": ""Common"", ""weight"": 1}]},
      {""itemRarity"": ""Rare"", ""minItemNb"": 1, ""maxItemNb"": 1, ""maxDifferentItemNb"": 1, ""rarityProbability"": [{""itemRarity"": ""Rare"", ""weight"": 1}]}]},
    ""craftingMatsLootTables"": [
      {""rarity"": ""Common"", ""itemProbabilityTable"": {""$type"": ""ItemProbabilityTable"", ""itemProbabilities"": [{""itemId"": {""id"": ""Wood""}, ""probability"": 1}]}},
      {""rarity"": ""Rare"", ""itemProbabilityTable"": {""$type"": ""ItemProbabilityTable"", ""itemProbabilities"": [{""itemId"": {""id"": ""Gem""}, ""probability"": 1}]}}],
    ""chestVisualConfig"": {""$type"": ""ChestVisualConfig"", ""chestConfig"": [
      {""rarity"": ""Common"", ""sprite"": {""$type"": ""Sprite""}, ""highResSprite"": {""$type"": ""Sprite"", ""name"": ""CommonChest""}},
      {""rarity"": ""Rare"", ""sprite"": {""$type"": ""Sprite""}, ""highResSprite"": {""$type"": ""Sprite"", ""name"": ""RareChest""}}]}},
  ""PanelAnimator"": {""$type"": ""RuntimeAnimatorController"", ""defaultState"": ""Intro"", ""states"": [
    {""name"": ""Intro"", ""length"": 0.3, ""next"": ""Idle"", ""events"": [{""time"": 0.3, ""functionName"": ""TriggerEvent"", ""stringParameter"": ""Phase1AnimInDone""}]},
    {""name"": ""Idle"", ""length"": 1, ""loop"": true},
    {""name"": ""Outro"", ""length"": 0.3, ""next"": ""Hidden"", ""events"": [{""time"": 0.3, ""functionName"": ""TriggerEvent"", ""stringParameter"": ""Phase1AnimOutDone""}]},
    {""name"": ""Hidden"", ""length"": 1, ""loop"": true}],
    ""transitions"": [{""trigger"": ""Outro"", ""to"": ""Outro""}]},
  ""LootAnimator"": {""$type"": ""RuntimeAnimatorController"", ""defaultState"": ""Intro"", ""states"": [
    {""name"": ""Intro"", ""length"": 0.3, ""next"": ""Idle"", ""events"": [{""time"": 0.3, ""functionName"": ""TriggerEvent"", ""stringParameter"": ""Phase2AnimInDone""}]},
    {""name"": ""Idle"", ""length"": 1, ""loop"": true},
    {""name"": ""Outro"", ""length"": 0.3, ""next"": ""Hidden"", ""events"": [{""time"": 0.3, ""functionName"": ""TriggerEvent"", ""stringParameter"": ""Phase2AnimOutDone""}]},
    {""name"": ""Hidden"", ""length"": 1, ""loop"": true}],
    ""transitions"": [{""trigger"": ""Outro"", ""to"": ""Outro""}]},
  ""HeroSlotReward"": {""$type"": ""GameObject"", ""name"": ""HeroSlotReward"", ""components"": [{""$type"": ""LevelHeroSlotItem"", ""slotDescription"": {""$ref"": ""Text""}}],
    ""children"": [{""name"": ""Text"", ""components"": [{""$type"": ""TextMeshProUGUI""}]}]},
  ""ChestReward"": {""$type"": ""GameObject"", ""name"": ""ChestReward"", ""components"": [{""$type"": ""LevelChestItem"", ""chestImage"": {""$ref"": ""Image""}, ""chestDescription"": {""$ref"": ""Text""}}],
    ""children"": [{""name"": ""Image"", ""components"": [{""$type"": ""Image""}]}, {""name"": ""Text"", ""components"": [{""$type"": ""TextMeshProUGUI""}]}]},
  ""LevelUp"": {""$type"": ""GameObject"", ""name"": ""LevelUp"", ""components"": [{""$type"": ""Canvas""}, {""$type"": ""LevelUpScreen"", ""panel"": {""$ref"": ""Panel""}}],
    ""children"": [{""name"": ""Panel"", ""components"": [{""$type"": ""LevelUpPanel"", ""heroSlotPrefab"": ""HeroSlotReward"", ""chestPrefab"": ""ChestReward"",
        ""container"": {""$ref"": ""Panel/Rewards""}, ""phase1Object"": {""$ref"": ""Panel/Phase1""}, ""phase2Object"": {""$ref"": ""Panel/Phase2""},
        ""menuAnimator"": {""$ref"": ""Panel/Menu""}, ""phase1Animator"": {""$ref"": ""Panel/Phase1""}, ""phase2Animator"": {""$ref"": ""Panel/Phase2""},
        ""levelTitle"": {""$ref"": ""Panel/Title""}, ""lootPanel"": {""$ref"": ""Panel/Phase2/Loot""}, ""continueButton"": {""$ref"": ""Panel/Phase2/Continue""}}],
      ""children"": [
        {""name"": ""Menu"", ""components"": [{""$type"": ""Animator"", ""runtimeAnimatorController"": ""PanelAnimator"", ""updateMode"": ""UnscaledTime""}, {""$type"": ""TriggerAnimationEvent""}]},
        {""name"": ""Title"", ""components"": [{""$type"": ""TextMeshProUGUI""}]},
        {""name"": ""Rewards"", ""components"": [{""$type"": ""RectTransform""}]},
        {""name"": ""Phase1"", ""components"": [{""$type"": ""Animator""}],
         ""children"": [{""name"": ""Skip"", ""components"": [{""$type"": ""Button"", ""onClick"": {""m_PersistentCalls"": [{""m_Target"": {""$ref"": ""Panel"", ""$component"": ""LevelUpPanel""}, ""m_MethodName"": ""OnClick""}]}}]}]},
        {""name"": ""Phase2"", ""active"": false, ""components"": [{""$type"": ""Animator"", ""runtimeAnimatorController"": ""LootAnimator"", ""updateMode"": ""UnscaledTime""}, {""$type"": ""TriggerAnimationEvent""}],
         ""children"": [
          {""name"": ""Loot"", ""components"": [{""$type"": ""YourLootPanel"", ""yourLootItemPrefab"": [{""$ref"": ""Panel/Phase2/Loot/Common""}, {""$ref"": ""Panel/Phase2/Loot/Rare""}], ""content"": {""$ref"": ""Panel/Phase2/Loot/Content""}}],
           ""children"": [{""name"": ""Content""},
            {""name"": ""Common"", ""components"": [{""$type"": ""YourLootItem"", ""rarity"": ""Common"", ""icon"": {""$ref"": ""Panel/Phase2/Loot/Common""}, ""nameTxt"": {""$ref"": ""Panel/Phase2/Loot/Common/Text""}, ""quantityTxt"": {""$ref"": ""Panel/Phase2/Loot/Common/Text""}}, {""$type"": ""Image""}, {""$type"": ""IconItem""}],
             ""children"": [{""name"": ""Text"", ""components"": [{""$type"": ""TextMeshProUGUI""}]}]},
            {""name"": ""Rare"", ""components"": [{""$type"": ""YourLootItem"", ""rarity"": ""Rare"", ""icon"": {""$ref"": ""Panel/Phase2/Loot/Rare""}, ""nameTxt"": {""$ref"": ""Panel/Phase2/Loot/Rare/Text""}, ""quantityTxt"": {""$ref"": ""Panel/Phase2/Loot/Rare/Text""}}, {""$type"": ""Image""}, {""$type"": ""IconItem""}],
             ""children"": [{""name"": ""Text"", ""components"": [{""$type"": ""TextMeshProUGUI""}]}]}]},
          {""name"": ""Continue"", ""components"": [{""$type"": ""Button"", ""onClick"": {""m_PersistentCalls"": [{""m_Target"": {""$ref"": ""Panel"", ""$component"": ""LevelUpPanel""}, ""m_MethodName"": ""OnContinueButtonClick""}]}}]}]}]}]}
";

        public LevelUpTests() : base(Assets)
        {
            Start();
        }

        protected override void AddModules()
        {
            Add<IProgressionModule>(new ProgressionModule(Asset("ProgressionModuleConfig")));
            Add<ISoundModule>(new SoundModule(Asset("SoundModuleConfig")));
            Add<IInputModule>(new InputModule(Asset("InputConfig"), Asset("InputTranslations")));
            Add<IInventoryModule>(new InventoryModule(Asset("InventoryModuleConfig")));
            Add<IRewardModule>(new RewardModule(Asset("RewardModuleConfig")));
            RegisterOnly<IBoardModule>(new BoardModule(null));
            RegisterOnly<IGameSessionModule>(new GameSessionModule(null));
            Add<IGamePhasesModule>(new GamePhasesModule(Asset("GamePhasesModuleConfig")));
        }

        private int Owned(string item)
        {
            IInventoryModule inventory = GameEngine.Module<IInventoryModule>();
            return inventory.GetQuantity(new ItemId(item), inventory.GetPlayerInventoryId());
        }

        /// <summary>
        /// Skips the first page once its intro is done, then continues once the chest's loot is shown.
        /// </summary>
        private void ClickThroughLevel()
        {
            EngineLoop.RunFrames(12);
            DeviceEvents.Handle("click LevelUp(Clone)/Panel/Phase1/Skip");
            Assert.True(EngineLoop.RunUntil(() => GameObject.Find("LevelUp(Clone)/Panel/Phase2/Continue") != null, 60));
            DeviceEvents.Handle("click LevelUp(Clone)/Panel/Phase2/Continue");
        }

        [Fact]
        public void TwoLevelsAtOnceAreShownInTurn_EachChestIsLooted_ThenTheGameGoesOn()
        {
            IPlayerProgression player = GameEngine.Module<IProgressionModule>().PlayerProgression;

            player.AddExperience(230);
            Assert.Equal(3, player.Level);
            Assert.Equal(30, player.Experience);
            Assert.True(EngineLoop.RunUntil(() => Screens.IsShown(EScreen.LevelUpScreen), 30));
            Assert.Equal(0f, Time.timeScale);
            Assert.Equal("Level 2 reached!", GameObject.Find("LevelUp(Clone)/Panel/Title").GetComponent<TextMeshProUGUI>().text);
            Transform rewards = GameObject.Find("LevelUp(Clone)/Panel/Rewards").transform;
            Assert.Equal(1, rewards.childCount);
            Assert.Equal("RareChest", rewards.GetChild(0).GetComponentInChildren<UnityEngine.UI.Image>().sprite.name);

            ClickThroughLevel();
            Assert.Equal(1, Owned("Gem"));
            Assert.True(EngineLoop.RunUntil(() => GameObject.Find("LevelUp(Clone)/Panel/Phase1") != null, 30));
            Assert.Equal(2, rewards.childCount);
            Assert.NotNull(rewards.GetChild(0).GetComponent<LevelHeroSlotItem>());

            ClickThroughLevel();
            Assert.True(EngineLoop.RunUntil(() => !Screens.IsScreenLoaded(EScreen.LevelUpScreen), 30));
            Assert.Equal(1, Owned("Wood"));
            Assert.Equal(1f, Time.timeScale);
            Assert.Equal(1, player.HeroSlotToUnlock);
        }
    }
}
