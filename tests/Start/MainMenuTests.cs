using System;
using System.IO;
using System.Runtime.CompilerServices;
using Core.DataTypes;
using Core.Enum;
using Core.Interface;
using Modules.Inventory;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests.Start
{
    /// <summary>
    /// The start behind the Steam check, on the shipped Assets: every module initializes on the
    /// bundles' data, the game save is written, the loading screen goes and the main menu shows;
    /// from there a new game goes through the introduction to the map.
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

        /// <summary>Starts the game as GameLauncher does, with Steam signed in, and waits for the main menu.</summary>
        private StringWriter StartToTheMainMenu()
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
            return log;
        }

        [Fact]
        public void WithSteamTheLauncherInitializesEveryModuleWritesTheSaveAndShowsTheMainMenu()
        {
            StringWriter log = StartToTheMainMenu();

            Assert.Contains("New Game", DeviceEvents.Screen());
            Assert.True(File.Exists(Path.Combine(root, "Save", "main.save")));
            Assert.False(log.ToString().Contains("Error") || log.ToString().Contains("Exception"), log.ToString());
        }

        [Fact]
        public void NewGameOnAFreeSlotGivesTheDefaultItemsShowsTheIntroductionAndContinueShowsTheMap()
        {
            StringWriter log = StartToTheMainMenu();

            DeviceEvents.Handle("click MainMenu(Clone)/Menu/MainMenuPanel/NewGameButton");
            Assert.True(EngineLoop.RunUntil(() => GameObject.Find("MainMenu(Clone)/Menu/NewGamePanel/Slot0/Empty/NewButton") != null, 100), log.ToString());
            DeviceEvents.Handle("click MainMenu(Clone)/Menu/NewGamePanel/Slot0/Empty/NewButton");
            IInventoryModule inventory = GameEngine.Module<IInventoryModule>();
            Assert.Equal(1, inventory.GetQuantity(new ItemId("HealingPotion"), inventory.GetHeroInventoryId(EHero.ArtusCimber)));
            Assert.True(EngineLoop.RunUntil(() => GameObject.Find("IntroductionScreen(Clone)/ContinueButton") != null
                && GameObject.Find("IntroductionScreen(Clone)/ContinueButton").GetComponent<Button>().interactable, 300), DeviceEvents.Screen() + log);
            DeviceEvents.Handle("click IntroductionScreen(Clone)/ContinueButton");
            Assert.True(EngineLoop.RunUntil(() => GameEngine.Module<IScreenModule>().IsShown(EScreen.Map), 300), DeviceEvents.Screen() + log);
            Assert.True(EngineLoop.RunUntil(() => GameObject.Find("TwoButtonPopup(Clone)/FirstButton") != null, 300), DeviceEvents.Screen() + log);
            Assert.Contains("Skip the tutorial?", DeviceEvents.Screen());

            // Skipping the tutorial reveals the quest nodes, the tutorial's first.
            DeviceEvents.Handle("click TwoButtonPopup(Clone)/FirstButton");
            Assert.True(EngineLoop.RunUntil(() => GameObject.Find("Map(Clone)/Scroll/Content/Nodes/Node0/Button/Label") != null, 100), DeviceEvents.Screen() + log);
            Assert.Contains("Tutorial", DeviceEvents.Screen());
            Assert.False(log.ToString().Contains("Error") || log.ToString().Contains("Exception"), log.ToString());
        }
    }
}
