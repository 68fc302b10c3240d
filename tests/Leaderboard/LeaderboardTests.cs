using System.Linq;
using Core.Interface;
using Modules.GamePhases;
using Modules.Progression;
using Steamworks;
using TMPro;
using Tests.Quest;
using UnityEngine;
using Xunit;

namespace Tests.Leaderboard
{
    /// <summary>
    /// The Endless Dungeon played from the map until its party falls: the end takes the victory
    /// path, the run's tiles and kills go to the Steam leaderboards of the party's size, and the
    /// results light "new best" against that party size's records from before the run.
    /// </summary>
    public class LeaderboardTests : QuestGame
    {
        /// <summary>
        /// The user's best score on a leaderboard, as a zero upload with KeepBest answers it.
        /// </summary>
        private static int BestScore(string leaderboard)
        {
            SteamLeaderboard_t handle = default;
            var find = new CallResult<LeaderboardFindResult_t>();
            find.Set(SteamUserStats.FindLeaderboard(leaderboard), (r, failure) => handle = r.m_hSteamLeaderboard);
            SteamAPI.RunCallbacks();
            int best = -1;
            var upload = new CallResult<LeaderboardScoreUploaded_t>();
            upload.Set(SteamUserStats.UploadLeaderboardScore(handle, ELeaderboardUploadScoreMethod.k_ELeaderboardUploadScoreMethodKeepBest, 0, null, 0), (r, failure) => best = r.m_nScore);
            SteamAPI.RunCallbacks();
            return best;
        }

        private const string Stats = "Result(Clone)/Summary/Stats/";

        /// <summary>
        /// An Endless run from the map whose party explores fewer than explore tiles, fighting
        /// what comes, until the monsters have it; then its results.
        /// </summary>
        private void Run(int explore, params string[] heroes)
        {
            StartQuestOnTheMap("Endless", "Endless Dungeon", 1, heroes);
            PlayToTheEnd(200, explore);
            ToTheResults();
        }

        private void ToTheResults()
        {
            OpenTheChestsToTheResults();
            WaitUntil(() => GameObject.Find(Stats + "Tiles/Value")?.GetComponent<TextMeshProUGUI>().text == Explored().ToString());
        }

        /// <summary>The level-ups the results' experience brings, once up, answered; then Back to map.</summary>
        private void BackToTheMap()
        {
            EngineLoop.RunFrames(60);
            WaitUntil(() =>
            {
                Answer();
                return GameObject.Find("LevelUpScreen(Clone)") == null;
            }, 1500);
            Click("Result(Clone)/BackToMap");
            WaitFor("Map(Clone)/Scroll/Content/Nodes/Endless", 600);
        }

        [Fact]
        public void AnEndlessRunsEndPostsItsTilesAndKillsToThePartySizesLeaderboards_ItsResultsCompareWithThatSizesRecords()
        {
            StartToTheMainMenu();
            NewGameToTheMap();
            StartQuestOnTheMap("Endless", "Endless Dungeon", 2, "ArtusCimber", "Dragonbait");
            PlayToTheEnd(200, 3);
            Assert.IsType<GameOverPhase>(Phases.CurrentPhase);
            Assert.False(Phases.Win);

            WaitFor("OpenChestScreen(Clone)/Title/Text", 600);
            // The achievement module's loop hands Steam's answers on once a second.
            EngineLoop.RunFrames(70);
            QuestProgressionInfo run = GameEngine.Module<IProgressionModule>().EndlessProgression.GetProgression(2, null);
            Assert.True(run.BestTileExplored > 0 && run.BestKillCount > 0);
            Assert.Equal(run.BestTileExplored, BestScore("Endless_Exploration_2"));
            Assert.Equal(run.BestKillCount, BestScore("Endless_KillCount_2"));
            Assert.Equal(0, BestScore("Endless_Exploration_1"));
            Assert.Equal(0, BestScore("Endless_KillCount_3"));

            // The first run beats the empty records; one with fewer tiles beats none, one with more
            // tiles beats them again; three heroes have records of their own.
            ToTheResults();
            Assert.NotNull(GameObject.Find(Stats + "Tiles/NewBest"));
            Assert.NotNull(GameObject.Find(Stats + "Kills/NewBest"));
            BackToTheMap();
            Run(1, "ArtusCimber", "Dragonbait");
            Assert.True(Explored() < run.BestTileExplored, Explored() + " " + run.BestTileExplored);
            Assert.Null(GameObject.Find(Stats + "Tiles/NewBest"));
            BackToTheMap();
            Run(int.MaxValue, "ArtusCimber", "Dragonbait");
            Assert.True(Explored() > run.BestTileExplored, Explored() + " " + run.BestTileExplored);
            Assert.NotNull(GameObject.Find(Stats + "Tiles/NewBest"));
            BackToTheMap();
            Run(1, "ArtusCimber", "Asharra", "Dragonbait");
            Assert.NotNull(GameObject.Find(Stats + "Tiles/NewBest"));
            AssertNoError();
        }
    }
}
