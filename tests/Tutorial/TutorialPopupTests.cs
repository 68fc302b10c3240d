using Core.Enum;
using Core.Interface;
using Modules.GamePhases;
using Modules.Progression;
using Modules.Tutorial;
using Tests.Progression;
using Torrotor.Framework.AssetBundle;
using UnityEngine;
using Xunit;

namespace Tests.Tutorial
{
    /// <summary>
    /// A tutorial quest whose one step shows a popup and waits until the player confirms it.
    /// </summary>
    public class TutorialPopupTests : ProgressionGame
    {
        private const string Assets = @"
  ""ScreenModuleConfig"": {""$type"": ""ScreenModuleConfig"", ""permanentScreens"": [], ""states"": [],
    ""screens"": [{""screen"": ""SaveSpinner"", ""prefab"": {""assetBundle"": ""game"", ""assetName"": ""SaveSpinner""}},
      {""screen"": ""TutorialPopup"", ""prefab"": {""assetBundle"": ""game"", ""assetName"": ""TutorialPopup""}}]},
  ""ProgressionModuleConfig"": {""$type"": ""ProgressionModuleConfig"",
    ""playerConfig"": {""$type"": ""PlayerProgressionConfig"", ""baseXpPerLevel"": 100, ""xpPerLevelMultiplier"": 10, ""levelSoftCap"": 10, ""slotUnlockLevel"": [1, 2, 4], ""chestUnlockLevel"": []},
    ""difficulties"": [], ""leaderboards"": [],
    ""questGraphConfig"": {""$type"": ""QuestGraphConfig"", ""tutorialQuestId"": {""id"": ""Quest_Tutorial""}, ""questGraph"": []}},
  ""TutorialModuleConfig"": {""$type"": ""TutorialModuleConfig"", ""tutorialQuestId"": {""id"": ""Quest_Tutorial""},
    ""boardArrowIndicatorAsset"": {""assetBundle"": ""game"", ""assetName"": ""Arrow""},
    ""tutorialQuestHeroes"": [{""id"": ""Asharra""}], ""tutorialQuestFirstHero"": {""id"": ""Asharra""},
    ""tutorialQuestSteps"": [{""assetBundle"": ""game"", ""assetName"": ""Steps""}], ""tutorialStepOccurences"": []},
  ""Arrow"": {""$type"": ""GameObject"", ""name"": ""Arrow"", ""components"": [{""$type"": ""RectTransform""}]},
  ""Steps"": {""$type"": ""GameObject"", ""name"": ""Steps"",
    ""components"": [{""$type"": ""CompositeTutorialStep"", ""steps"": [{""$ref"": ""Popup"", ""$component"": ""DisplayPopupTutorialStep""}]}],
    ""children"": [{""name"": ""Popup"", ""components"": [{""$type"": ""DisplayPopupTutorialStep"", ""info"": {""textLocId"": ""MainMenuScreen/Back_ID""}}]}]},
  ""TutorialPopup"": {""$type"": ""GameObject"", ""name"": ""TutorialPopup"",
    ""components"": [{""$type"": ""RectTransform""}, {""$type"": ""TutorialPopup"", ""text"": {""$ref"": ""Text""}}],
    ""children"": [{""name"": ""Text"", ""components"": [{""$type"": ""RectTransform""}, {""$type"": ""TextMeshProUGUI""}]},
      {""name"": ""Confirm"", ""components"": [{""$type"": ""RectTransform""},
        {""$type"": ""Button"", ""onClick"": {""m_PersistentCalls"": [{""m_Target"": {""$ref"": """", ""$component"": ""TutorialPopup""}, ""m_MethodName"": ""OnConfirmClick""}]}}]}]}
";

        public TutorialPopupTests() : base(Assets)
        {
            Start();
        }

        protected override void AddModules()
        {
            Add<IProgressionModule>(new ProgressionModule(Asset("ProgressionModuleConfig")));
            RegisterOnly<IGamePhasesModule>(new GamePhasesModule(new AssetPath()));
        }

        [Fact]
        public void ThePopupStepWaitsUntilThePopupIsConfirmed()
        {
            ITutorialModule tutorial = GameEngine.Module<ITutorialModule>();
            tutorial.PlayTutorialQuestSteps();
            Assert.True(EngineLoop.RunUntil(() => Screens.IsShown(EScreen.TutorialPopup), 30));
            EngineLoop.RunFrames(5);
            Assert.True(tutorial.IsTutorialInProgress());
            Assert.Equal("Back", Screens.GetScreen<TutorialPopup>(EScreen.TutorialPopup).GetComponentInChildren<TMPro.TextMeshProUGUI>().text);

            DeviceEvents.Handle("click Screens/TutorialPopup(Clone)/Confirm");
            Assert.True(EngineLoop.RunUntil(() => !tutorial.IsTutorialInProgress(), 10));
            Assert.False(Screens.IsShown(EScreen.TutorialPopup));
        }
    }
}
