using Modules.Progression;
using Steamworks;
using Tests.Quest;
using Xunit;

namespace Tests.Plugins
{
    /// <summary>
    /// Quest_01 won from the map with the other quests of the graph already won: its achievement,
    /// its monster's and the all-quests one of the difficulty unlock on Steam.
    /// </summary>
    public class AchievementTests : QuestGame
    {
        private static bool Achieved(string id)
        {
            bool achieved;
            return SteamUserStats.GetAchievement(id, out achieved) && achieved;
        }

        [Fact]
        public void AQuestWinUnlocksItsAchievement_AndWithEveryQuestWonTheDifficultysOne()
        {
            StartToTheMainMenu();
            NewGameToTheMap();
            RecordWinsThenTheMap("Node1/Button", "Quest_02", "Quest_03", "Quest_04", "Quest_05", "Quest_06",
                "Quest_07", "Quest_08", "Quest_09", "Quest_10", "Quest_11");
            StartQuestOnTheMap("Node1/Button", "Quest 1: The Cellar", 1, "ArtusCimber", "Dragonbait");
            Assert.False(Achieved("ACH_QUEST_01"));
            PlayToTheEnd();

            // The win is recorded once the chest screen shows.
            WaitFor("OpenChestScreen(Clone)/Title/Text", 600);
            WaitUntil(() => Achieved("ACH_QUEST_01"), 30);
            Assert.True(Achieved("ACH_DEFEAT_BATIRIWARRIOR"));
            Assert.True(Achieved("ACH_ALL_QUESTS_NORMAL"));
            Assert.False(Achieved("ACH_ALL_QUESTS_HARD"));
            // Quests recorded without a win in the game unlock nothing.
            Assert.False(Achieved("ACH_QUEST_02"));
            AssertNoError();
        }
    }
}
