using System.Reflection;
using Core.Enum;
using Core.Interface;
using Modules.Achievement;
using Modules.Armory;
using Modules.Cheat;
using Modules.GamePhases;
using Modules.GameSession;
using Modules.Inventory;
using Modules.Progression;
using Modules.Quest;
using Modules.Sound;
using Tests.Progression;
using Torrotor.Framework.AssetBundle;
using UnityEngine;
using Xunit;

namespace Tests.Misc
{
    /// <summary>
    /// The game over phase's next screen after a won quest: the outro for the finale, the first
    /// time at a difficulty (kept in the slot), closed by a key once its intro is done; the chest
    /// screen otherwise.
    /// </summary>
    public class OutroTests : ProgressionGame
    {
        private const string Assets = @"
  ""ScreenModuleConfig"": {""$type"": ""ScreenModuleConfig"", ""permanentScreens"": [], ""states"": [],
    ""screens"": [{""screen"": ""SaveSpinner"", ""prefab"": {""assetBundle"": ""game"", ""assetName"": ""SaveSpinner""}},
      {""screen"": ""Hud"", ""prefab"": {""assetBundle"": ""game"", ""assetName"": ""Hud""}},
      {""screen"": ""OutroScreen"", ""prefab"": {""assetBundle"": ""game"", ""assetName"": ""Outro""}},
      {""screen"": ""OpenChestScreen"", ""prefab"": {""assetBundle"": ""game"", ""assetName"": ""OpenChest""}}]},
  ""ItemDatabase"": {""$type"": ""ItemDatabase"", ""items"": []},
  ""InventoryModuleConfig"": {""$type"": ""InventoryModuleConfig"", ""itemDatabase"": ""ItemDatabase"",
    ""playerInventoryId"": {""id"": ""Player""}, ""questInventoryId"": {""id"": ""Quest""}, ""defaultInventory"": [], ""heroPackSystemConfig"": {""packs"": []}},
  ""GameSessionModuleConfig"": {""$type"": ""GameSessionModuleConfig""},
  ""Achievements"": {""$type"": ""AchievementModuleConfig"", ""questAchievements"": [], ""allQuestsCompleteNormal"": {""achievementId"": ""ACH_NORMAL""}, ""allQuestsCompleteHard"": {""achievementId"": ""ACH_HARD""}, ""allQuestsCompleteHorrific"": {""achievementId"": ""ACH_HORRIFIC""},
    ""completeChallengeHero"": {""quest"": {""id"": ""Quest_Cellar""}}, ""kotharPounceChallenge"": {""quest"": {""id"": ""Quest_Cellar""}}},
  ""ProgressionModuleConfig"": {""$type"": ""ProgressionModuleConfig"",
    ""playerConfig"": {""$type"": ""PlayerProgressionConfig"", ""baseXpPerLevel"": 100, ""xpPerLevelMultiplier"": 10, ""levelSoftCap"": 10, ""slotUnlockLevel"": [1, 2, 4], ""chestUnlockLevel"": []},
    ""difficulties"": [], ""leaderboards"": [],
    ""questGraphConfig"": {""$type"": ""QuestGraphConfig"", ""finalQuestId"": {""id"": ""Quest_Crypt""}, ""tutorialQuestId"": {""id"": ""Quest_Tutorial""},
      ""questGraph"": [{""quest"": {""id"": ""Quest_Crypt""}, ""requisites"": []}]}},
  ""Crypt"": {""$type"": ""QuestData"", ""questId"": {""id"": ""Quest_Crypt""}},
  ""ScreenAnimator"": {""$type"": ""RuntimeAnimatorController"", ""defaultState"": ""Hidden"", ""states"": [{""name"": ""Hidden"", ""length"": 1, ""loop"": true},
    {""name"": ""Intro"", ""length"": 0.3, ""next"": ""Idle"", ""events"": [{""time"": 0.3, ""functionName"": ""TriggerEvent"", ""stringParameter"": ""IntroDone""}]},
    {""name"": ""Idle"", ""length"": 1, ""loop"": true},
    {""name"": ""Outro"", ""length"": 0.3, ""next"": ""Hidden"", ""events"": [{""time"": 0.3, ""functionName"": ""TriggerEvent"", ""stringParameter"": ""OutroDone""}]}],
    ""transitions"": [{""trigger"": ""Intro"", ""to"": ""Intro""}, {""trigger"": ""Outro"", ""to"": ""Outro""}]},
  ""Hud"": {""$type"": ""GameObject"", ""name"": ""Hud"", ""components"": [{""$type"": ""CanvasGroup""}, {""$type"": ""HudScreen"", ""powerSelector"": {""$ref"": ""Powers""}}],
    ""children"": [{""name"": ""Powers"", ""components"": [{""$type"": ""PowerSelector""}]}]},
  ""Outro"": {""$type"": ""GameObject"", ""name"": ""Outro"",
    ""components"": [{""$type"": ""Canvas""}, {""$type"": ""Animator"", ""runtimeAnimatorController"": ""ScreenAnimator""}, {""$type"": ""TriggerAnimationEvent""},
      {""$type"": ""OutroScreen"", ""animator"": {""$ref"": """"}, ""animationTrigger"": {""$ref"": """"}}]},
  ""OpenChest"": {""$type"": ""GameObject"", ""name"": ""OpenChest"",
    ""components"": [{""$type"": ""Canvas""}, {""$type"": ""OpenChestScreen"", ""hlgWrapperChest"": {""$ref"": ""Chests""}, ""background"": {""$ref"": ""Background""},
      ""button"": {""$ref"": ""Button""}, ""titleContainer"": {""$ref"": ""Title""}, ""titleTxt"": {""$ref"": ""Title""}, ""yourLootPanel"": {""$ref"": ""Loot""}}],
    ""children"": [{""name"": ""Chests"", ""components"": [{""$type"": ""HorizontalLayoutGroup""}]}, {""name"": ""Background""},
      {""name"": ""Button"", ""components"": [{""$type"": ""Button""}]}, {""name"": ""Title"", ""components"": [{""$type"": ""TextMeshProUGUI""}]},
      {""name"": ""Loot"", ""components"": [{""$type"": ""YourLootPanel"", ""yourLootItemPrefab"": []}]}]}
";

        public OutroTests() : base(Assets)
        {
            Start();
        }

        protected override void AddModules()
        {
            AssetPath none = new AssetPath();
            RegisterOnly<ISoundModule>(new SoundModule(none));
            Add<IInventoryModule>(new InventoryModule(Asset("InventoryModuleConfig")));
            Add<IGameSessionModule>(new GameSessionModule(Asset("GameSessionModuleConfig")));
            Add<IProgressionModule>(new ProgressionModule(Asset("ProgressionModuleConfig")));
            RegisterOnly<ICheatModule>(new CheatModule(none));
            RegisterOnly<IArmoryModule>(new ArmoryModule(none));
            RegisterOnly<IGamePhasesModule>(new GamePhasesModule(none));
            Add<IAchievementModule>(new AchievementModule(Asset("Achievements")));
        }

        /// <summary>
        /// The finale won at Hard, as the game over phase leaves it once the HUD is hidden.
        /// </summary>
        private void WinTheFinale()
        {
            IAssetRequest<QuestData> quest = GameEngine.AssetBundleModule.GetAsset<QuestData>(Asset("Crypt"));
            Assert.True(EngineLoop.RunUntil(() => quest.Complete, 10));
            IGameSessionModule session = GameEngine.Module<IGameSessionModule>();
            typeof(GameSessionModule).GetField("currentQuestData", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(session, quest.Asset);
            typeof(GameSessionModule).GetField("currentDifficulty", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(session, EDifficulty.Hard);
            Run(Screens.LoadScreen(EScreen.Hud));
            Run(new GameOverPhase(null).ShowNextScreen());
        }

        [Fact]
        public void TheFinaleShowsTheOutroOncePerDifficulty_AKeyThenOpensTheChests()
        {
            WinTheFinale();
            Assert.True(Screens.IsShown(EScreen.OutroScreen));
            EngineLoop.RunFrames(15);
            Assert.False(Screens.IsShown(EScreen.OpenChestScreen));

            DeviceEvents.Handle("key Space");
            Assert.True(EngineLoop.RunUntil(() => !Screens.IsScreenLoaded(EScreen.OutroScreen), 30));
            Assert.True(Screens.IsShown(EScreen.OpenChestScreen));

            Restart();
            IQuestProgression quests = GameEngine.Module<IProgressionModule>().QuestProgression;
            Assert.True(quests.IsOutroScreenShown(EDifficulty.Hard));
            Assert.False(quests.IsOutroScreenShown(EDifficulty.Normal));
            WinTheFinale();
            Assert.False(Screens.IsScreenLoaded(EScreen.OutroScreen));
            Assert.True(Screens.IsShown(EScreen.OpenChestScreen));
        }
    }
}
