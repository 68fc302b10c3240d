using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using Core.Config;
using Modules.Save;
using Torrotor.Framework.AssetBundle;
using UnityEngine;

namespace Tests
{
    /// <summary>
    /// The set-up the tests share: the frame loop reset, the game's paths in a temp folder, the
    /// test's bundle or resources written there, the engine given its bundle module and modules as
    /// its Initialize gives them, routines run to their end through the frame loop. Dispose
    /// disposes the engine, signs out of Steam, resets the frame loop and deletes the folder.
    /// </summary>
    public abstract class TestGame : IDisposable
    {
        private const string Platform = "StandaloneLinux64";
        protected const ulong SteamId = 76561198000000001;

        private readonly string bundle;
        private readonly List<Type> registered = new List<Type>();
        private GameEngine engine;

        /// <param name="bundle">The name of the test's bundle, which Asset and the Write methods use.</param>
        protected TestGame(string bundle = "configs")
        {
            this.bundle = bundle;
            EngineLoop.Reset();
            ForgetEntityModule();
            Application.SetPersistentDataPath(Path.Combine(Root, "persistent"));
            Application.SetStreamingAssetsPath(Path.Combine(Root, "StreamingAssets"));
        }

        /// <summary>The temp folder; the persistent data, StreamingAssets and Assets folders are in it.</summary>
        protected string Root { get; } = Path.Combine(Path.GetTempPath(), "tests-" + Guid.NewGuid().ToString("N"));

        /// <summary>The version's folder in StreamingAssets, which the bundle module mirrors.</summary>
        protected string Source => Path.Combine(Root, "StreamingAssets", Platform);

        /// <summary>The bundle module's local copy.</summary>
        protected string LocalCopy => Path.Combine(Root, "persistent", "AssetBundles", Platform);

        /// <summary>The floating text the HUD's FloatingTextSystem spawns, as an entry of a bundle's object.</summary>
        protected const string FloatingTextAsset = @"""FloatingText"": {""$type"": ""GameObject"", ""name"": ""FloatingText"",
    ""components"": [{""$type"": ""RectTransform""}, {""$type"": ""FloatingTextItem"", ""defaultText"": {""$ref"": ""Text""}, ""textLinks"": [], ""speed"": 1, ""duration"": 1}],
    ""children"": [{""name"": ""Text"", ""components"": [{""$type"": ""RectTransform""}, {""$type"": ""TextMeshProUGUI""}]}]},";

        /// <summary>The save spinner every save shows, as an entry of a bundle's object.</summary>
        protected const string SaveSpinnerAsset = @"""SaveSpinner"": {""$type"": ""GameObject"", ""name"": ""SaveSpinner"", ""components"": [{""$type"": ""SaveSpinner""}]},";

        /// <summary>A hero's empty spell database, as an entry of a bundle's object.</summary>
        protected const string NoSpellsAsset = @"""NoSpells"": {""$type"": ""HeroAttackSpellDatabase"", ""spellSlots"": [], ""spells"": []},";

        /// <summary>The entity module's configs of the four heroes, none unlocked by default, each with no spells.</summary>
        protected const string HeroConfigs = @"[{""$type"": ""HeroConfigEntry"", ""heroId"": {""id"": ""ArtusCimber""}, ""hero"": ""ArtusCimber"", ""heroSpells"": ""NoSpells""}, {""$type"": ""HeroConfigEntry"", ""heroId"": {""id"": ""Asharra""}, ""hero"": ""Asharra"", ""heroSpells"": ""NoSpells""},
      {""$type"": ""HeroConfigEntry"", ""heroId"": {""id"": ""Birdsong""}, ""hero"": ""Birdsong"", ""heroSpells"": ""NoSpells""}, {""$type"": ""HeroConfigEntry"", ""heroId"": {""id"": ""Dragonbait""}, ""hero"": ""Dragonbait"", ""heroSpells"": ""NoSpells""}]";

        /// <summary>A hero's stats with 10 hit points and plain attack and damage, as an entry of a bundle's object.</summary>
        protected const string HeroStatsAsset = @"""HeroStats"": {""$type"": ""DefaultStatsSet"", ""stats"": [
    {""stat"": ""HitPoints"", ""value"": 10, ""min"": 0, ""max"": 10}, {""stat"": ""AttackMultiplier"", ""value"": 100, ""min"": 0, ""max"": 1000},
    {""stat"": ""DamageMultiplier"", ""value"": 100, ""min"": 0, ""max"": 1000}]},";

        /// <summary>A progression with two slots at level 1 and no quest graph, as an entry of a bundle's object.</summary>
        protected const string ProgressionAsset = @"""ProgressionModuleConfig"": {""$type"": ""ProgressionModuleConfig"", ""playerConfig"": {""$type"": ""PlayerProgressionConfig"", ""baseXpPerLevel"": 100, ""slotUnlockLevel"": [1, 1], ""chestUnlockLevel"": []}, ""difficulties"": [], ""leaderboards"": [],
    ""questGraphConfig"": {""$type"": ""QuestGraphConfig"", ""questGraph"": []}},";

        /// <summary>The databases holder's config, naming the bundle's databases, and an empty quest database.</summary>
        protected static string DatabasesAssets(string bundle)
        {
            return @"""DatabasesHolderConfig"": {""$type"": ""DatabasesHolderConfig"",
    ""attackSpellDatabase"": {""assetBundle"": ""$BUNDLE"", ""assetName"": ""AttackSpells""},
    ""statusDatabase"": {""assetBundle"": ""$BUNDLE"", ""assetName"": ""Statuses""},
    ""questDatabase"": {""assetBundle"": ""$BUNDLE"", ""assetName"": ""Quests""},
    ""spellCardDatabase"": {""assetBundle"": ""$BUNDLE"", ""assetName"": ""SpellCards""}, ""fakeEntity"": {""id"": ""EncounterFakeEntity""}},
  ""Quests"": {""$type"": ""QuestDatabase"", ""database"": []},".Replace("$BUNDLE", bundle);
        }

        /// <summary>The camera module's config and the camera prefab it names in the bundle.</summary>
        protected static string CameraAssets(string bundle)
        {
            return @"""CameraModuleConfig"": {""$type"": ""CameraModuleConfig"", ""cameraPrefab"": {""assetBundle"": ""$BUNDLE"", ""assetName"": ""GameCamera""}, ""planeConfig"": {}, ""shakes"": []},
  ""GameCamera"": {""$type"": ""GameObject"", ""name"": ""GameCamera"",
    ""components"": [{""$type"": ""GameCamera"", ""holder"": {""$ref"": ""Holder""}, ""support"": {""$ref"": ""Holder/Support""}, ""gameCamera"": {""$ref"": ""Holder/Support/Camera""}}],
    ""children"": [{""name"": ""Holder"", ""children"": [{""name"": ""Support"", ""children"": [{""name"": ""Camera"", ""components"": [{""$type"": ""Camera""}]}]}]}]},".Replace("$BUNDLE", bundle);
        }

        protected static Dictionary<Type, IBaseModule> Modules => (Dictionary<Type, IBaseModule>)typeof(GameEngine).GetField("modules", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);

        public virtual void Dispose()
        {
            // The objects go first, while the modules their OnDestroy looks up are still there.
            EngineLoop.Reset();
            if (engine != null)
            {
                // A module registered without Add may never have been initialized, and its Dispose
                // expects its Initialize.
                registered.ForEach(type => Modules.Remove(type));
                engine.Dispose();
            }
            SteamManager.SignOut();
            EngineLoop.Reset();
            ForgetEntityModule();
            Application.SetDataPath(null);
            if (Directory.Exists(Root))
            {
                Directory.Delete(Root, true);
            }
        }

        /// <summary>HeroUtil keeps the first entity module it finds for the whole run, as the game has one engine.</summary>
        public static void ForgetEntityModule()
        {
            typeof(HeroUtil).GetField("entityModule", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        }

        protected AssetPath Asset(string name)
        {
            return JsonUtility.FromJson<AssetPath>("{\"assetBundle\": \"" + bundle + "\", \"assetName\": \"" + name + "\"}");
        }

        /// <summary>
        /// Writes the test's bundle straight into the local copy, as the bundle module's Initialize
        /// leaves it.
        /// </summary>
        protected void WriteLocalCopy(string json)
        {
            File.WriteAllText(Path.Combine(Directory.CreateDirectory(LocalCopy).FullName, bundle), json);
        }

        protected void WriteSource(string json)
        {
            WriteSource((bundle, json));
        }

        /// <summary>
        /// Writes version 1.0 of the bundles to StreamingAssets: versioning.ab, the manifest listing
        /// them, the bundles and their checksums.
        /// </summary>
        protected void WriteSource(params (string Name, string Json)[] bundles)
        {
            Directory.CreateDirectory(Source);
            File.WriteAllText(Path.Combine(Source, "versioning.ab"), "1.0");
            var names = new List<string>();
            var entries = new List<string>();
            foreach ((string name, string json) in bundles)
            {
                File.WriteAllText(Path.Combine(Source, name), json);
                string hash = Convert.ToHexString(MD5.HashData(File.ReadAllBytes(Path.Combine(Source, name))));
                names.Add("\"" + name + "\"");
                entries.Add("{\"fileName\": \"" + name + "\", \"hash\": \"" + hash + "\"}");
            }
            File.WriteAllText(Path.Combine(Source, "1.0"), "{\"$bundle\": {\"AssetBundleManifest\": {\"$type\": \"AssetBundleManifest\", \"bundles\": [" + string.Join(", ", names) + "]}}}");
            File.WriteAllText(Path.Combine(Source, "1.0_checksum"), "{\"database\": [" + string.Join(", ", entries) + "]}");
        }

        /// <summary>Writes Assets/Resources/&lt;name&gt;.json and points the data path at that Assets folder.</summary>
        protected void WriteResource(string name, string json)
        {
            string resources = Directory.CreateDirectory(Path.Combine(Root, "Assets", "Resources")).FullName;
            File.WriteAllText(Path.Combine(resources, name + ".json"), json);
            Application.SetDataPath(Path.Combine(Root, "Assets"));
        }

        /// <summary>
        /// Signs in to the Steam stand-in; the game save is then found beside the data folder, which
        /// is pointed into the temp folder.
        /// </summary>
        protected void SignIn()
        {
            Application.SetDataPath(Directory.CreateDirectory(Path.Combine(Root, "Assets")).FullName);
            SteamManager.SignIn(SteamId, "Tester");
        }

        /// <summary>
        /// Points the data path at the temp folder's Assets, whose Resources are the shipped ones,
        /// the localization's term table among them.
        /// </summary>
        protected void LinkShippedResources()
        {
            string assets = Directory.CreateDirectory(Path.Combine(Root, "Assets")).FullName;
            Application.SetDataPath(assets);
            Directory.CreateSymbolicLink(Path.Combine(assets, "Resources"), ShippedResources());
        }

        /// <summary>The repo's Assets/Resources folder.</summary>
        private static string ShippedResources([CallerFilePath] string here = "")
        {
            return Path.GetFullPath(Path.Combine(Path.GetDirectoryName(here), "..", "Assets", "Resources"));
        }

        /// <summary>Loads the game save, or makes it, and starts a new game in the first slot, made then.</summary>
        protected static void SelectNewSlot(SaveModule save)
        {
            save.LoadGameSaveOrInit();
            save.CreateSlotSave(ESlots.SLOT_0);
            save.SelectedSlot = ESlots.SLOT_0;
        }

        /// <summary>
        /// Builds the engine and gives it the bundle module its Initialize builds, over
        /// StreamingAssets at version 1.0; the module is not initialized.
        /// </summary>
        protected void StartEngine()
        {
            engine = new GameEngine();
            AppConfig config = new AppConfig("version=1.0");
            typeof(GameEngine).GetProperty("AssetBundleModule").SetValue(null, new AssetBundleModule(a => GameEngine.CoroutineRunner(a), config.AssetBundleSource, config.AssetBundleVersion));
        }

        /// <summary>Registers the module under TInterface, as the engine's Initialize does, and initializes it.</summary>
        protected TInterface Add<TInterface>(TInterface module) where TInterface : IBaseModule
        {
            Modules.Add(typeof(TInterface), module);
            Run(module.Initialize());
            return module;
        }

        /// <summary>Registers the module under TInterface only; the test initializes it, or not.</summary>
        protected void Register<TInterface>(IBaseModule module)
        {
            Modules.Add(typeof(TInterface), module);
            registered.Add(typeof(TInterface));
        }

        /// <summary>Runs a routine (a Coroutine, an IEnumerator) on the engine's runner to its end.</summary>
        protected static void Run(object routine)
        {
            bool done = false;
            GameEngine.CoroutineRunner(Then(routine, () => done = true));
            Assert.True(EngineLoop.RunUntil(() => done, 300));
        }

        /// <summary>The routine, then the action.</summary>
        protected static IEnumerator Then(object routine, Action done)
        {
            yield return routine;
            done();
        }
    }
}
