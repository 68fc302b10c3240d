using Core.DataTypes;
using Core.Enum;
using Core.Interface;
using Modules.Progression;
using Xunit;

namespace Tests.Progression
{
    /// <summary>
    /// The progression module over a two-quest graph (the crypt needs the cellar), in a game with
    /// a selected slot, as the game over phase records a won quest.
    /// </summary>
    public class ProgressionTests : ProgressionGame
    {
        private const string Assets = @"
  ""ScreenModuleConfig"": {""$type"": ""ScreenModuleConfig"", ""permanentScreens"": [], ""states"": [],
    ""screens"": [{""screen"": ""SaveSpinner"", ""prefab"": {""assetBundle"": ""game"", ""assetName"": ""SaveSpinner""}}]},
  ""ProgressionModuleConfig"": {""$type"": ""ProgressionModuleConfig"",
    ""playerConfig"": {""$type"": ""PlayerProgressionConfig"", ""baseXpPerLevel"": 100, ""xpPerLevelMultiplier"": 10, ""levelSoftCap"": 10,
      ""slotUnlockLevel"": [1, 2, 4], ""chestUnlockLevel"": [{""levelMultiple"": 1, ""chestRarity"": ""Common""}, {""levelMultiple"": 2, ""chestRarity"": ""Rare""}]},
    ""difficulties"": [], ""leaderboards"": [],
    ""questGraphConfig"": {""$type"": ""QuestGraphConfig"", ""finalQuestId"": {""id"": ""Quest_Crypt""}, ""tutorialQuestId"": {""id"": ""Quest_Tutorial""},
      ""questGraph"": [{""quest"": {""id"": ""Quest_Cellar""}, ""requisites"": []},
        {""quest"": {""id"": ""Quest_Crypt""}, ""requisites"": [{""id"": {""id"": ""Quest_Cellar""}}]}]}}
";

        private static readonly QuestId Cellar = new QuestId("Quest_Cellar");
        private static readonly QuestId Crypt = new QuestId("Quest_Crypt");

        public ProgressionTests() : base(Assets)
        {
            Start();
        }

        protected override void AddModules()
        {
            Add<IProgressionModule>(new ProgressionModule(Asset("ProgressionModuleConfig")));
        }

        private static IProgressionModule Progression => GameEngine.Module<IProgressionModule>();

        [Fact]
        public void AWonQuestUnlocksTheNext_AndItsBestResultsComeBackWithTheSlot()
        {
            Assert.True(Progression.QuestProgression.IsQuestUnlocked(Cellar));
            Assert.False(Progression.QuestProgression.IsQuestUnlocked(Crypt));

            Progression.QuestProgression.RegisterNewProgression(Cellar, new QuestProgressionInfo(EDifficulty.Hard, 300f, 4, 12));
            Progression.QuestProgression.RegisterNewProgression(Cellar, new QuestProgressionInfo(EDifficulty.Normal, 200f, 2, 15));
            Progression.SaveProgression();
            Restart();

            Assert.True(Progression.QuestProgression.IsQuestUnlocked(Crypt));
            QuestProgressionInfo best = Progression.QuestProgression.GetProgression(Cellar);
            Assert.Equal(EDifficulty.Hard, best.BestDifficulty);
            Assert.Equal(200f, best.BestTime);
            Assert.Equal(4, best.BestKillCount);
            Assert.Equal(15, best.BestTileExplored);
            Assert.Equal(2, Progression.QuestProgression.NbQuestCompleted);
            Assert.Equal(Cellar, Progression.QuestProgression.LastQuest);
            Assert.Equal(2f / 6f, Progression.GetOverallProgression(ESlots.SLOT_0));
        }
    }
}
