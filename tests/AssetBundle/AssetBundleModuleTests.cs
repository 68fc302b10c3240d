using System;
using System.Collections;
using System.IO;
using System.Security.Cryptography;
using Core.Config;
using Torrotor.Framework.AssetBundle;
using UnityEngine;
using Xunit;

namespace Tests.AssetBundle
{
    /// <summary>
    /// AssetBundleModule as GameEngine builds it, over bundles written to a temp StreamingAssets.
    /// </summary>
    public class AssetBundleModuleTests : IDisposable
    {
        private const string Platform = "StandaloneLinux64";
        private readonly string root;
        private readonly string source;
        private readonly string mirror;

        public AssetBundleModuleTests()
        {
            EngineLoop.Reset();
            root = Path.Combine(Path.GetTempPath(), "coredata-" + Guid.NewGuid().ToString("N"));
            Application.SetStreamingAssetsPath(Path.Combine(root, "StreamingAssets"));
            Application.SetPersistentDataPath(Path.Combine(root, "persistent"));
            source = Directory.CreateDirectory(Path.Combine(root, "StreamingAssets", Platform)).FullName;
            mirror = Path.Combine(root, "persistent", "AssetBundles", Platform);
        }

        public void Dispose()
        {
            EngineLoop.Reset();
            Directory.Delete(root, true);
        }

        private void WriteSource(params string[] bundleNames)
        {
            File.WriteAllText(Path.Combine(source, "versioning.ab"), "1.0");
            File.WriteAllText(Path.Combine(source, "1.0"),
                "{\"$bundle\": {\"AssetBundleManifest\": {\"$type\": \"AssetBundleManifest\", \"bundles\": [\"" + string.Join("\", \"", bundleNames) + "\"]}}}");
            string entries = "";
            foreach (string name in bundleNames)
            {
                string path = Path.Combine(source, name);
                File.WriteAllText(path, "{\"$bundle\": {\"Greeting\": {\"$type\": \"TextAsset\", \"text\": \"hello from " + name + "\"}}}");
                string hash = Convert.ToHexString(MD5.HashData(File.ReadAllBytes(path)));
                entries += (entries.Length > 0 ? ", " : "") + "{\"fileName\": \"" + name + "\", \"hash\": \"" + hash + "\"}";
            }
            File.WriteAllText(Path.Combine(source, "1.0_checksum"), "{\"database\": [" + entries + "]}");
        }

        private static void Run(MonoBehaviour runner, IEnumerator routine)
        {
            bool done = false;
            runner.StartCoroutine(Wrap(routine, () => done = true));
            Assert.True(EngineLoop.RunUntil(() => done, 100));
        }

        private static IEnumerator Wrap(IEnumerator routine, Action done)
        {
            yield return routine;
            done();
        }

        [Fact]
        public void InitializeMirrorsTheBundles_RepairsCorruptOnes_DeletesUnlistedOnes()
        {
            WriteSource("configs", "old");
            AppConfig config = new AppConfig("version=1.0");
            CoroutineComponent runner = new GameObject("GameEngine").AddComponent<CoroutineComponent>();
            AssetBundleModule module = new AssetBundleModule(a => runner.StartCoroutine(a), config.AssetBundleSource, config.AssetBundleVersion);

            Run(runner, module.Initialize());

            IAssetRequest<TextAsset> request = module.GetAsset<TextAsset>(JsonUtility.FromJson<AssetPath>("{\"assetBundle\": \"configs\", \"assetName\": \"Greeting\"}"));
            Assert.True(EngineLoop.RunUntil(() => request.Complete, 10));
            Assert.Equal("hello from configs", request.Asset.text);
            Assert.True(File.Exists(Path.Combine(mirror, "old")));
            request.Unload();

            File.WriteAllText(Path.Combine(mirror, "configs"), "corrupted");
            WriteSource("configs");

            Run(runner, module.Initialize());

            Assert.Equal(File.ReadAllText(Path.Combine(source, "configs")), File.ReadAllText(Path.Combine(mirror, "configs")));
            Assert.False(File.Exists(Path.Combine(mirror, "old")));
        }
    }
}
