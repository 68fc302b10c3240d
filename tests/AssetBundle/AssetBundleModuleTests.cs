/*
 * Tests the asset bundle module's Initialize on bundles written as JSON text. The first run copies
 * both bundles, "configs" and "old", to the local folder, and the Greeting asset is then loaded
 * from "configs". The local "configs" is then overwritten, and the source is rewritten with
 * "configs" alone. The second run must restore "configs" to match the source and remove "old".
 */
using System.IO;
using Torrotor.Framework.AssetBundle;
using UnityEngine;
using Xunit;

namespace Tests.AssetBundle
{
    /// <summary>
    /// AssetBundleModule as GameEngine builds it, over bundles written to a temp StreamingAssets.
    /// </summary>
    public class AssetBundleModuleTests : TestGame
    {
        private static (string, string) Greeting(string name)
        {
            // The Greeting text names its own bundle, so a loaded asset shows which bundle it came
            // from.
            return (name, "{\"$bundle\": {\"Greeting\": {\"$type\": \"TextAsset\", \"text\": \"hello from " + name + "\"}}}");
        }

        [Fact]
        public void InitializeMirrorsTheBundles_RepairsCorruptOnes_DeletesUnlistedOnes()
        {
            WriteSource(Greeting("configs"), Greeting("old"));
            StartEngine();
            IAssetBundleModule module = GameEngine.AssetBundleModule;

            Run(module.Initialize());

            IAssetRequest<TextAsset> request = module.GetAsset<TextAsset>(Asset("Greeting"));
            Assert.True(EngineLoop.RunUntil(() => request.Complete, 10));
            Assert.Equal("hello from configs", request.Asset.text);
            Assert.True(File.Exists(Path.Combine(LocalCopy, "old")));
            request.Unload();

            // Only the local copy is corrupted; the source keeps the good bundle that the later
            // comparison reads.
            File.WriteAllText(Path.Combine(LocalCopy, "configs"), "corrupted");
            WriteSource(Greeting("configs"));

            Run(module.Initialize());

            Assert.Equal(File.ReadAllText(Path.Combine(Source, "configs")), File.ReadAllText(Path.Combine(LocalCopy, "configs")));
            Assert.False(File.Exists(Path.Combine(LocalCopy, "old")));
            // The version's checksum file stays, with the manifest.
            Assert.True(File.Exists(Path.Combine(LocalCopy, "1.0_checksum")));
        }
    }
}
