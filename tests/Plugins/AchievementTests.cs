using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;
using Core.Config;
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
    using Assert = Xunit.Assert;

    /// <summary>
    /// The achievement module as GameEngine builds and registers it, with the modules it hooks,
    /// over a bundle holding its config.
    /// </summary>
    public class AchievementTests : IDisposable
    {
        private readonly string root = Path.Combine(Path.GetTempPath(), "achievement-" + Guid.NewGuid().ToString("N"));

        public AchievementTests()
        {
            EngineLoop.Reset();
            Application.SetStreamingAssetsPath(Path.Combine(root, "StreamingAssets"));
            Application.SetPersistentDataPath(Path.Combine(root, "persistent"));
        }

        public void Dispose()
        {
            SteamManager.SignOut();
            EngineLoop.Reset();
            Directory.Delete(root, true);
        }

        private AchievementModule StartAchievements()
        {
            string source = Directory.CreateDirectory(Path.Combine(root, "StreamingAssets", "StandaloneLinux64")).FullName;
            File.WriteAllText(Path.Combine(source, "versioning.ab"), "1.0");
            File.WriteAllText(Path.Combine(source, "1.0"), "{\"$bundle\": {\"AssetBundleManifest\": {\"$type\": \"AssetBundleManifest\", \"bundles\": [\"configs\"]}}}");
            File.WriteAllText(Path.Combine(source, "configs"), "{\"$bundle\": {\"Achievements\": {\"$type\": \"AchievementModuleConfig\", \"first20DiceRoll\": {\"achievementId\": \"ACH_NATURAL_20 \"}}}}");
            string hash = Convert.ToHexString(MD5.HashData(File.ReadAllBytes(Path.Combine(source, "configs"))));
            File.WriteAllText(Path.Combine(source, "1.0_checksum"), "{\"database\": [{\"fileName\": \"configs\", \"hash\": \"" + hash + "\"}]}");

            Type engineType = typeof(BaseModule).Assembly.GetType("GameEngine");
            Activator.CreateInstance(engineType, true);
            CoroutineRunner runner = (CoroutineRunner)engineType.GetProperty("CoroutineRunner").GetValue(null);
            AppConfig config = new AppConfig("version=1.0");
            AssetBundleModule bundles = new AssetBundleModule(a => runner.Invoke(a), config.AssetBundleSource, config.AssetBundleVersion);
            engineType.GetProperty("AssetBundleModule").SetValue(null, bundles);
            Run(runner, bundles.Initialize());

            var modules = (Dictionary<Type, IBaseModule>)engineType.GetField("modules", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
            AssetPath none = new AssetPath();
            modules.Add(typeof(ICheatModule), new CheatModule(none));
            modules.Add(typeof(IArmoryModule), new ArmoryModule(none));
            modules.Add(typeof(IGamePhasesModule), new GamePhasesModule(none));
            var achievements = new AchievementModule(JsonUtility.FromJson<AssetPath>("{\"assetBundle\": \"configs\", \"assetName\": \"Achievements\"}"));
            modules.Add(typeof(IAchievementModule), achievements);
            Run(runner, achievements.Initialize());
            return achievements;
        }

        private static void Run(CoroutineRunner runner, object routine)
        {
            bool done = false;
            runner.Invoke(Then(routine, () => done = true));
            Assert.True(EngineLoop.RunUntil(() => done, 200));
        }

        private static IEnumerator Then(object routine, Action done)
        {
            yield return routine;
            done();
        }

        [Fact]
        public void ANatural20UnlocksItsAchievementOnSteam()
        {
            SteamManager.SignIn(76561198000000001, "Tester");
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
            SteamManager.SignIn(76561198000000001, "Tester");
            EngineLoop.RunFrames(40);

            bool achieved;
            SteamUserStats.GetAchievement("ACH_NATURAL_20", out achieved);
            Assert.False(achieved);
        }
    }
}
