using System;
using System.IO;
using System.Runtime.CompilerServices;
using UnityEngine;
using Xunit;

namespace Tests.Start
{
    /// <summary>
    /// The start behind the Steam check, on the shipped Assets: every module initializes on the
    /// bundles' data, the game save is written, the loading screen goes and the main menu shows.
    /// </summary>
    public class MainMenuTests : IDisposable
    {
        private readonly TextWriter console = Console.Out;
        private readonly string root = Path.Combine(Path.GetTempPath(), "mainmenu-" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            Console.SetOut(console);
            SteamManager.SignOut();
            EngineLoop.Reset();
            TestGame.ForgetEntityModule();
            Directory.Delete(root, true);
        }

        private static string Assets([CallerFilePath] string here = "")
        {
            return Path.GetFullPath(Path.Combine(Path.GetDirectoryName(here), "..", "..", "Assets"));
        }

        [Fact]
        public void WithSteamTheLauncherInitializesEveryModuleWritesTheSaveAndShowsTheMainMenu()
        {
            EngineLoop.Reset();
            TestGame.ForgetEntityModule();
            // With Steam the save goes next to the game's data folder: a temp one that sees the Resources.
            string data = Directory.CreateDirectory(Path.Combine(root, "Game_Data")).FullName;
            Directory.CreateSymbolicLink(Path.Combine(data, "Resources"), Path.Combine(Assets(), "Resources"));
            Application.SetDataPath(data);
            Application.SetStreamingAssetsPath(Path.Combine(Assets(), "StreamingAssets"));
            Application.SetPersistentDataPath(Path.Combine(root, "persistent"));
            SteamManager.SignIn(76561190000000001, "Tester");
            var log = new StringWriter();
            Console.SetOut(log);

            Program.BuildFirstScene();

            Assert.True(EngineLoop.RunUntil(() => GameObject.Find("LoadingScreen(Clone)") == null, 3000), log.ToString());
            Assert.True(EngineLoop.RunUntil(() => GameObject.Find("MainMenu(Clone)/Menu/MainMenuPanel") != null, 600), log.ToString());
            Assert.Contains("New Game", DeviceEvents.Screen());
            Assert.True(File.Exists(Path.Combine(root, "Save", "main.save")));
            Assert.False(log.ToString().Contains("Error") || log.ToString().Contains("Exception"), log.ToString());
        }
    }
}
