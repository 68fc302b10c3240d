using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Core.Config;
using Core.DataTypes;
using Core.Interface;
using Modules.AlbeTiaStatus;
using Modules.Database;
using Modules.Entity;
using Torrotor.Framework.AssetBundle;
using UnityEngine;

namespace Tests.Characters
{
    // Inside the namespace, so that Xunit.Assert wins over the game's own internal Assert.
    using Xunit;

    /// <summary>
    /// An entity's StatusSystem, as BaseCharacter drives it (ReceiveStatus adds, each activation and
    /// end of turn is passed on), with the status prefabs loaded through the real DatabasesHolder.
    /// </summary>
    public class StatusTests : IDisposable
    {
        private const string Bundle = @"{""$bundle"": {
  ""DatabasesHolderConfig"": {""$type"": ""DatabasesHolderConfig"",
    ""attackSpellDatabase"": {""assetBundle"": ""statuses"", ""assetName"": ""AttackSpells""},
    ""statusDatabase"": {""assetBundle"": ""statuses"", ""assetName"": ""Statuses""},
    ""questDatabase"": {""assetBundle"": ""statuses"", ""assetName"": ""Quests""},
    ""spellCardDatabase"": {""assetBundle"": ""statuses"", ""assetName"": ""SpellCards""}},
  ""AttackSpells"": {""$type"": ""AttackSpellDatabase"", ""database"": []},
  ""Quests"": {""$type"": ""QuestDatabase"", ""database"": []},
  ""SpellCards"": {""$type"": ""SpellCardDatabase"", ""database"": []},
  ""Statuses"": {""$type"": ""StatusDatabase"", ""database"": [
    {""statusDataId"": {""id"": ""Slowed""}, ""assetPath"": {""assetBundle"": ""statuses"", ""assetName"": ""Slowed""}},
    {""statusDataId"": {""id"": ""Guarded""}, ""assetPath"": {""assetBundle"": ""statuses"", ""assetName"": ""Guarded""}}]},
  ""Slowed"": {""$type"": ""GameObject"", ""name"": ""Slowed"", ""components"": [
    {""$type"": ""StatusData"", ""id"": {""id"": ""Slowed""}, ""duration"": 2, ""conflictResolution"": ""Refresh""},
    {""$type"": ""CompositeStatus""}]},
  ""Guarded"": {""$type"": ""GameObject"", ""name"": ""Guarded"", ""components"": [
    {""$type"": ""StatusData"", ""id"": {""id"": ""Guarded""}, ""duration"": 5},
    {""$type"": ""CompositeStatus""},
    {""$type"": ""OnActivationStatusEffect"", ""effect"": ""ConsumeStack""}]},
  ""Knight"": {""$type"": ""GameObject"", ""name"": ""Knight"", ""components"": [{""$type"": ""BaseEntity"", ""genericToolTipInfos"": {}}]}
}}";

        private readonly string folder = Path.Combine(Path.GetTempPath(), "characters-" + Guid.NewGuid().ToString("N"));
        private readonly GameEngine engine;
        private readonly StatusSystem status;
        private readonly List<bool> modifications = new List<bool>();

        public StatusTests()
        {
            EngineLoop.Reset();
            Application.SetPersistentDataPath(folder);
            string bundleFolder = Directory.CreateDirectory(Path.Combine(folder, "AssetBundles", "StandaloneLinux64")).FullName;
            File.WriteAllText(Path.Combine(bundleFolder, "statuses"), Bundle);

            // The engine gets its bundles and module as its Initialize gives them; the bundle is
            // already in the local copy.
            engine = new GameEngine();
            typeof(GameEngine).GetProperty("AssetBundleModule").SetValue(null, new AssetBundleModule(a => GameEngine.CoroutineRunner(a), new ServerUrl("file://" + folder), new AssetBundleVersion(new Core.GameVersion("1.0"))));
            var databases = new DatabasesHolder(AssetAt("DatabasesHolderConfig"));
            var modules = (Dictionary<Type, IBaseModule>)typeof(GameEngine).GetField("modules", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            modules.Add(typeof(IDatabasesHolder), databases);
            Wait(databases.Initialize());

            IAssetRequest<GameObject> knight = GameEngine.AssetBundleModule.GetAsset<GameObject>(AssetAt("Knight"));
            Assert.True(EngineLoop.RunUntil(() => knight.Complete, 10));
            BaseEntity owner = UnityEngine.Object.Instantiate(knight.Asset).GetComponent<BaseEntity>();
            status = new StatusSystem(owner);
            status.OnStatusModified += (added, info) => modifications.Add(added);
        }

        public void Dispose()
        {
            engine.Dispose();
            EngineLoop.Reset();
            Directory.Delete(folder, true);
        }

        private static AssetPath AssetAt(string asset)
        {
            return JsonUtility.FromJson<AssetPath>("{\"assetBundle\": \"statuses\", \"assetName\": \"" + asset + "\"}");
        }

        private static void Wait(Coroutine routine)
        {
            Wait(WaitFor(routine));
        }

        private static void Wait(IEnumerator routine)
        {
            bool done = false;
            GameEngine.CoroutineRunner(Then(routine, () => done = true));
            Assert.True(EngineLoop.RunUntil(() => done, 100));
        }

        private static IEnumerator WaitFor(Coroutine routine)
        {
            yield return routine;
        }

        private static IEnumerator Then(IEnumerator routine, Action onDone)
        {
            yield return routine;
            onDone();
        }

        [Fact]
        public void DurationRunsOutOverTheOwnersTurns_AReceivedAgainStatusIsRefreshed()
        {
            var slowed = new StatusDataId("Slowed");
            Wait(status.AddStatus(slowed, null));
            Wait(status.OnOwnerDeactivation());
            Assert.Equal(1, status.GetStatusRemainingDuration(slowed));

            Wait(status.AddStatus(slowed, null));
            Assert.Equal(2, status.GetStatusRemainingDuration(slowed));
            Assert.Single(status.GetCurrentStatus());

            Wait(status.OnOwnerDeactivation());
            Assert.True(status.HasStatus(slowed));
            Wait(status.OnOwnerDeactivation());

            Assert.False(status.HasStatus(slowed));
            Assert.Equal(new[] { true, false }, modifications);
        }

        [Fact]
        public void AnEffectSpendingTheLastStackRemovesTheStatus()
        {
            var guarded = new StatusDataId("Guarded");
            Wait(status.AddStatus(guarded, null));
            Assert.True(status.HasStatus(guarded));

            Wait(status.OnOwnerActivation());

            Assert.False(status.HasStatus(guarded));
            Assert.Equal(new[] { true, false }, modifications);
        }
    }
}
