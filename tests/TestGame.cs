using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;
using Core.Config;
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

        private static IEnumerator Then(object routine, Action done)
        {
            yield return routine;
            done();
        }
    }
}
