using System.Collections;
using System.Collections.Generic;
using Core.DataTypes;
using Core.Enum;
using Core.Interface;
using Modules.AlbeTiaInput;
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
    /// The tutorial quest's scripted steps, loaded from the bundle as the quest starts them: the
    /// forced heroes, then two composite steps that force the dice, lock and unlock the input and
    /// wait for tutorial events, the first event held until a later step releases it.
    /// </summary>
    public class TutorialQuestTests : ProgressionGame
    {
        private const string Assets = @"
  ""ScreenModuleConfig"": {""$type"": ""ScreenModuleConfig"", ""permanentScreens"": [], ""states"": [],
    ""screens"": [{""screen"": ""SaveSpinner"", ""prefab"": {""assetBundle"": ""game"", ""assetName"": ""SaveSpinner""}}]},
  ""ProgressionModuleConfig"": {""$type"": ""ProgressionModuleConfig"",
    ""playerConfig"": {""$type"": ""PlayerProgressionConfig"", ""baseXpPerLevel"": 100, ""xpPerLevelMultiplier"": 10, ""levelSoftCap"": 10, ""slotUnlockLevel"": [1, 2, 4], ""chestUnlockLevel"": []},
    ""difficulties"": [], ""leaderboards"": [],
    ""questGraphConfig"": {""$type"": ""QuestGraphConfig"", ""tutorialQuestId"": {""id"": ""Quest_Tutorial""}, ""questGraph"": []}},
  ""InputConfig"": {""$type"": ""InputModuleConfig"", ""scrollWheelAxisName"": ""Mouse ScrollWheel"", ""inputLockImmunity"": [], ""groups"": [
    {""id"": ""EndPhase"", ""linkedInput"": [{""entryType"": ""keyboardMouse"", ""keyCode"": ""Space""}]}]},
  ""InputTranslations"": {""$type"": ""InputTranslationsConfig"", ""translations"": []},
  ""TutorialModuleConfig"": {""$type"": ""TutorialModuleConfig"", ""tutorialQuestId"": {""id"": ""Quest_Tutorial""},
    ""boardArrowIndicatorAsset"": {""assetBundle"": ""game"", ""assetName"": ""Arrow""},
    ""tutorialQuestHeroes"": [{""id"": ""Asharra""}, {""id"": ""Birdsong""}], ""tutorialQuestFirstHero"": {""id"": ""Asharra""},
    ""tutorialQuestSteps"": [{""assetBundle"": ""game"", ""assetName"": ""FirstSteps""}, {""assetBundle"": ""game"", ""assetName"": ""LastSteps""}],
    ""tutorialStepOccurences"": []},
  ""Arrow"": {""$type"": ""GameObject"", ""name"": ""Arrow"", ""components"": [{""$type"": ""RectTransform""}]},
  ""FirstSteps"": {""$type"": ""GameObject"", ""name"": ""FirstSteps"",
    ""components"": [{""$type"": ""CompositeTutorialStep"", ""steps"": [{""$ref"": ""Dice"", ""$component"": ""ForceDiceResultTutorialStep""},
      {""$ref"": ""Lock"", ""$component"": ""ToggleInputTutorialStep""}, {""$ref"": ""Wait"", ""$component"": ""WaitForEventTutorialStep""}]}],
    ""children"": [{""name"": ""Dice"", ""components"": [{""$type"": ""ForceDiceResultTutorialStep"", ""resultMode"": ""Critical""}]},
      {""name"": ""Lock"", ""components"": [{""$type"": ""ToggleInputTutorialStep"", ""blockInput"": ""LockAll""}]},
      {""name"": ""Wait"", ""components"": [{""$type"": ""WaitForEventTutorialStep"", ""eventType"": ""HeroPhaseStart"", ""waitForReleaseAfterEvent"": true}]}]},
  ""LastSteps"": {""$type"": ""GameObject"", ""name"": ""LastSteps"",
    ""components"": [{""$type"": ""CompositeTutorialStep"", ""steps"": [{""$ref"": ""Wait"", ""$component"": ""WaitForEventTutorialStep""},
      {""$ref"": ""Release"", ""$component"": ""ReleaseEventWaiterTutorialStep""}, {""$ref"": ""Unlock"", ""$component"": ""ToggleInputTutorialStep""}]}],
    ""children"": [{""name"": ""Wait"", ""components"": [{""$type"": ""WaitForEventTutorialStep"", ""eventType"": ""MovementDone""}]},
      {""name"": ""Release"", ""components"": [{""$type"": ""ReleaseEventWaiterTutorialStep""}]},
      {""name"": ""Unlock"", ""components"": [{""$type"": ""ToggleInputTutorialStep"", ""blockInput"": ""UnlockAll""}]}]}
";

        public TutorialQuestTests() : base(Assets)
        {
            Start();
        }

        public override void Dispose()
        {
            DiceRoller.diceHackActive = false;
            base.Dispose();
        }

        protected override void AddModules()
        {
            Add<IProgressionModule>(new ProgressionModule(Asset("ProgressionModuleConfig")));
            Add<IInputModule>(new InputModule(Asset("InputConfig"), Asset("InputTranslations")));
            RegisterOnly<IGamePhasesModule>(new GamePhasesModule(new AssetPath()));
        }

        private static bool EndPhasePressed()
        {
            Input.SimulateKeyDown(KeyCode.Space);
            EngineLoop.RunFrame();
            return GameEngine.Module<IInputModule>().IsInputUsed(InputRef.EndPhase);
        }

        /// <summary>Notifies the event as the game phases do; the result tells if the notifier went on.</summary>
        private static System.Func<bool> Notify(ETutorialEvent type)
        {
            bool done = false;
            GameEngine.CoroutineRunner(Then(GameEngine.Module<ITutorialModule>().NotifyTutorialEvent(type), () => done = true));
            EngineLoop.RunFrames(3);
            return () => done;
        }

        [Fact]
        public void TheQuestStepsForceTheHeroesAndDice_LockInputUntilTheirEvents()
        {
            ITutorialModule tutorial = GameEngine.Module<ITutorialModule>();
            tutorial.PlayTutorialQuestSteps();
            Assert.True(EngineLoop.RunUntil(() => DiceRoller.diceHackActive, 30));

            Assert.True(tutorial.IsTutorialInProgress());
            Assert.Equal(new List<EntityId> { new EntityId("Asharra"), new EntityId("Birdsong") }, GameEngine.Module<IProgressionModule>().HeroesProgression.GetSelectedHeroId());
            Assert.Equal(EHitResult.CriticalHit, DiceRoller.hackResult);
            Assert.False(EndPhasePressed());

            Assert.True(Notify(ETutorialEvent.MovementDone)());
            System.Func<bool> heroPhaseStarted = Notify(ETutorialEvent.HeroPhaseStart);
            Assert.False(heroPhaseStarted());
            Assert.True(tutorial.IsTutorialInProgress());
            Assert.False(EndPhasePressed());

            Assert.True(Notify(ETutorialEvent.MovementDone)());
            Assert.True(heroPhaseStarted());
            Assert.False(tutorial.IsTutorialInProgress());
            Assert.True(EndPhasePressed());
        }
    }
}
