using Core.Interface;
using Modules.GamePhases;
using Modules.Progression;
using Steamworks;
using Tests.Quest;
using UnityEngine;
using Xunit;

namespace Tests.Leaderboard
{
    /// <summary>
    /// The Endless Dungeon played from the map until its party falls: the end takes the victory
    /// path, and the run's tiles and kills go to the Steam leaderboards of the party's size.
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

        [Fact]
        public void AnEndlessRunsEndPostsItsTilesAndKillsToThePartySizesLeaderboards()
        {
            StartToTheMainMenu();
            NewGameToTheMap();
            StartQuestOnTheMap("Endless", "Endless Dungeon", 2, "ArtusCimber", "Dragonbait");
            PlayToTheEnd(200);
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
            AssertNoError();
        }
    }
}
