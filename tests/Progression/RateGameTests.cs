using Core.Enum;
using Core.Interface;
using Modules.Armory;
using Modules.Inventory;
using UnityEngine;
using Xunit;

namespace Tests.Progression
{
    /// <summary>
    /// The ask for a Steam review, as the map screen's intro raises it after the game over phase
    /// has counted the quests won in a row; the popup's buttons give the choice.
    /// </summary>
    public class RateGameTests : ProgressionGame
    {
        private const string Assets = @"
  ""ScreenModuleConfig"": {""$type"": ""ScreenModuleConfig"", ""permanentScreens"": [], ""states"": [],
    ""screens"": [{""screen"": ""SaveSpinner"", ""prefab"": {""assetBundle"": ""game"", ""assetName"": ""SaveSpinner""}},
      {""screen"": ""RateGameScreen"", ""prefab"": {""assetBundle"": ""game"", ""assetName"": ""RateGame""}}]},
  ""ArmoryModuleConfig"": {""$type"": ""ArmoryModuleConfig"", ""heroConfig"": []},
  ""PopupAnimator"": {""$type"": ""RuntimeAnimatorController"", ""defaultState"": ""Shown"", ""states"": [{""name"": ""Shown"", ""length"": 1, ""loop"": true},
    {""name"": ""Hide"", ""length"": 0.3, ""events"": [{""time"": 0.3, ""functionName"": ""TriggerEvent"", ""stringParameter"": ""Phase1AnimOutDone""}]}],
    ""transitions"": [{""trigger"": ""Hide"", ""to"": ""Hide""}]},
  ""RateGame"": {""$type"": ""GameObject"", ""name"": ""RateGame"",
    ""components"": [{""$type"": ""Canvas""}, {""$type"": ""Animator"", ""runtimeAnimatorController"": ""PopupAnimator""}, {""$type"": ""TriggerAnimationEvent""},
      {""$type"": ""RateGameScreen"", ""mainAnimator"": {""$ref"": """"}, ""animationTrigger"": {""$ref"": """"}}],
    ""children"": [{""name"": ""Yes"", ""components"": [{""$type"": ""Button"", ""onClick"": {""m_PersistentCalls"": [{""m_Target"": {""$ref"": """", ""$component"": ""RateGameScreen""}, ""m_MethodName"": ""OnChoiceClick"", ""m_Mode"": ""Int"", ""m_IntArgument"": 0}]}}]},
      {""name"": ""No"", ""components"": [{""$type"": ""Button"", ""onClick"": {""m_PersistentCalls"": [{""m_Target"": {""$ref"": """", ""$component"": ""RateGameScreen""}, ""m_MethodName"": ""OnChoiceClick"", ""m_Mode"": ""Int"", ""m_IntArgument"": 1}]}}]}]}
";

        public RateGameTests() : base(Assets)
        {
            Start();
            RateGameManager.ResetConsecutiveQuestCount();
            RateGameManager.ResetCraftingCount();
        }

        protected override void AddModules()
        {
            RegisterOnly<IInventoryModule>(new InventoryModule(null));
            Add<IArmoryModule>(new ArmoryModule(Asset("ArmoryModuleConfig")));
        }

        /// <summary>
        /// Quests won in a row, then the map's intro, as the game goes back to the map each time.
        /// </summary>
        private void WinQuestsAndReturnToMap(int quests)
        {
            for (int i = 0; i < quests; i++)
                RateGameManager.IncrementConsecutiveQuestCount();
            GameEngine.CoroutineRunner.Invoke(RateGameManager.CheckForRatingPopup());
            EngineLoop.RunFrames(10);
        }

        [Fact]
        public void ThreeQuestsWonInARowAskOnce_TheChoiceClosesThePopup()
        {
            WinQuestsAndReturnToMap(2);
            Assert.False(Screens.IsScreenLoaded(EScreen.RateGameScreen));

            WinQuestsAndReturnToMap(1);
            Assert.True(Screens.IsShown(EScreen.RateGameScreen));
            Assert.True(Save.GameSave.RateGameDone);

            DeviceEvents.Handle("click RateGame(Clone)/Yes");
            Assert.True(EngineLoop.RunUntil(() => !Screens.IsScreenLoaded(EScreen.RateGameScreen), 30));

            WinQuestsAndReturnToMap(3);
            Assert.False(Screens.IsScreenLoaded(EScreen.RateGameScreen));
        }
    }
}
