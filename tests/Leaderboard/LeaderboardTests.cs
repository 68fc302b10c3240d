using Core.Enum;
using Core.Interface;
using Modules.Achievement;
using Modules.Armory;
using Modules.Cheat;
using Modules.GamePhases;
using Modules.Progression;
using Steamworks;
using Tests.Progression;
using UnityEngine;
using Xunit;

namespace Tests.Leaderboard
{
    /// <summary>
    /// The end of an endless quest, as the game over phase records it: the scores go to the Steam
    /// leaderboards of the party's size, whose answers the achievement module's loop pumps.
    /// </summary>
    public class LeaderboardTests : ProgressionGame
    {
        private const string Assets = @"
  ""ScreenModuleConfig"": {""$type"": ""ScreenModuleConfig"", ""permanentScreens"": [], ""states"": [],
    ""screens"": [{""screen"": ""SaveSpinner"", ""prefab"": {""assetBundle"": ""game"", ""assetName"": ""SaveSpinner""}}]},
  ""AchievementModuleConfig"": {""$type"": ""AchievementModuleConfig""},
  ""ProgressionModuleConfig"": {""$type"": ""ProgressionModuleConfig"",
    ""playerConfig"": {""$type"": ""PlayerProgressionConfig"", ""baseXpPerLevel"": 100, ""slotUnlockLevel"": [1, 1], ""chestUnlockLevel"": []},
    ""difficulties"": [], ""questGraphConfig"": {""$type"": ""QuestGraphConfig"", ""questGraph"": []},
    ""leaderboards"": [{""id"": ""Endless_Exploration_1"", ""heroCount"": 1, ""type"": ""Exploration""},
      {""id"": ""Endless_Exploration_2"", ""heroCount"": 2, ""type"": ""Exploration""},
      {""id"": ""Endless_Kills_2"", ""heroCount"": 2, ""type"": ""KillCount""}]}
";

        public LeaderboardTests() : base(Assets)
        {
            Start();
        }

        protected override void AddModules()
        {
            Add<IProgressionModule>(new ProgressionModule(Asset("ProgressionModuleConfig")));
            RegisterOnly<ICheatModule>(new CheatModule(null));
            RegisterOnly<IArmoryModule>(new ArmoryModule(null));
            RegisterOnly<IGamePhasesModule>(new GamePhasesModule(null));
            Add<IAchievementModule>(new AchievementModule(Asset("AchievementModuleConfig")));
        }

        /// <summary>
        /// As GameOverPhase.ValidateProgression does for an endless quest.
        /// </summary>
        private static void EndEndlessQuest(int tiles, int kills)
        {
            IProgressionModule progression = GameEngine.Module<IProgressionModule>();
            int heroCount = progression.HeroesProgression.GetSelectedHero().Count;
            progression.EndlessProgression.RegisterNewProgression(heroCount, new QuestProgressionInfo(EDifficulty.Normal, 600f, kills, tiles));
            progression.SaveProgression();
            EngineLoop.RunFrames(70);
        }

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
        public void AnEndlessRunPostsItsScoresToThePartySizeLeaderboards_WhichKeepTheBest()
        {
            IHeroesProgression heroes = GameEngine.Module<IProgressionModule>().HeroesProgression;
            heroes.GetHeroProgression(HeroUtil.GetEntityId(EHero.ArtusCimber)).ToggleHeroSelection(true);
            heroes.GetHeroProgression(HeroUtil.GetEntityId(EHero.Dragonbait)).ToggleHeroSelection(true);
            EndEndlessQuest(14, 5);
            EndEndlessQuest(9, 7);

            Assert.Equal(14, BestScore("Endless_Exploration_2"));
            Assert.Equal(7, BestScore("Endless_Kills_2"));
            Assert.Equal(0, BestScore("Endless_Exploration_1"));
            Restart();
            QuestProgressionInfo record = GameEngine.Module<IProgressionModule>().EndlessProgression.GetProgression(2, null);
            Assert.Equal(14, record.BestTileExplored);
            Assert.Equal(7, record.BestKillCount);
        }
    }
}
