/*
 * Starts the game from its first scene, using the repo's Assets with persistent data in a fresh
 * temp folder and console output captured. It then runs the frame loop until the missing-Steam
 * message is logged, and checks the video, the loading screen, the mirrored configs bundle and
 * that no save module exists. Dispose undoes the redirect, loop state and folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using Core.Interface;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests.Start
{
    public class StartTests : IDisposable
    {
        /// <summary>
        /// Kept before the test redirects Console.Out, so Dispose can put it back.
        /// </summary>
        private readonly TextWriter console = Console.Out;
        private readonly string persistent = Path.Combine(Path.GetTempPath(), "start-" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            Console.SetOut(console);
            EngineLoop.Reset();
            Directory.Delete(persistent, true);
        }

        private static string Assets([CallerFilePath] string here = "")
        {
            // Climbs two folders from this source file's directory, which CallerFilePath fills in
            // at compile time.
            return Path.Combine(Path.GetDirectoryName(here), "..", "..", "Assets");
        }

        [Fact]
        public void LauncherPlaysBothVideosThenMirrorsTheBundlesAndStopsWithoutSteam()
        {
            EngineLoop.Reset();
            Application.SetDataPath(Assets());
            Application.SetStreamingAssetsPath(Path.Combine(Assets(), "StreamingAssets"));
            Application.SetPersistentDataPath(persistent);
            var log = new StringWriter();
            Console.SetOut(log);

            Program.BuildFirstScene();

            Assert.True(EngineLoop.RunUntil(() => log.ToString().Contains("SteamManager is not initialized, Open Steam"), 600));
            Assert.False(GameObject.Find("Canvas/VideoImage").GetComponent<RawImage>().enabled);
            Assert.True(GameObject.Find("LoadingScreen(Clone)").activeInHierarchy);
            Assert.True(File.Exists(Path.Combine(persistent, "AssetBundles", "StandaloneLinux64", "configs")));
            // The lookup must throw, showing the save module was never registered.
            Assert.Throws<KeyNotFoundException>(() => GameEngine.Module<ISaveModule>());
        }
    }
}
