using Core.Interface;
using Modules.Achievement;
using Modules.Armory;
using Modules.Cheat;
using Modules.GamePhases;
using Steamworks;
using Torrotor.Framework.AssetBundle;
using UnityEngine;
using Xunit;

namespace Tests.Plugins
{
    /// <summary>
    /// The achievement module as GameEngine builds and registers it, with the modules it hooks,
    /// over a bundle holding its config.
    /// </summary>
    public class AchievementTests : TestGame
    {
        private AchievementModule StartAchievements()
        {
            WriteSource("{\"$bundle\": {\"Achievements\": {\"$type\": \"AchievementModuleConfig\", \"first20DiceRoll\": {\"achievementId\": \"ACH_NATURAL_20 \"}}}}");
            StartEngine();
            Run(GameEngine.AssetBundleModule.Initialize());

            AssetPath none = new AssetPath();
            Register<ICheatModule>(new CheatModule(none));
            Register<IArmoryModule>(new ArmoryModule(none));
            Register<IGamePhasesModule>(new GamePhasesModule(none));
            var achievements = new AchievementModule(Asset("Achievements"));
            Register<IAchievementModule>(achievements);
            Run(achievements.Initialize());
            return achievements;
        }

        [Fact]
        public void ANatural20UnlocksItsAchievementOnSteam()
        {
            SignIn();
            AchievementModule achievements = StartAchievements();

            achievements.CheckDiceRollAchievement(20);

            bool achieved;
            Assert.True(SteamUserStats.GetAchievement("ACH_NATURAL_20", out achieved));
            Assert.True(achieved);
        }

        [Fact]
        public void WithoutSteamTheUnlockIsDroppedNotQueued()
        {
            AchievementModule achievements = StartAchievements();
            achievements.CheckDiceRollAchievement(20);
            SignIn();
            EngineLoop.RunFrames(40);

            bool achieved;
            SteamUserStats.GetAchievement("ACH_NATURAL_20", out achieved);
            Assert.False(achieved);
        }
    }
}
