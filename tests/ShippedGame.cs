using System;
using System.IO;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.UI;

namespace Tests
{
    /// <summary>
    /// The game as the Player starts it, on the shipped Assets, with Steam signed in by the test: the
    /// first scene, the launcher's frames to the main menu, then device events as a user gives them.
    /// The game's data folder, where the saves go beside it, and its persistent folder are in a temp
    /// folder; Dispose signs out of Steam, resets the frame loop and deletes that folder.
    /// </summary>
    public abstract class ShippedGame : IDisposable
    {
        /// <summary>The Steam user the test signs in.</summary>
        protected const ulong SteamId = 76561190000000001;

        private readonly TextWriter console = Console.Out;

        /// <summary>The temp folder: Game_Data (its Resources are the shipped ones), Save and persistent.</summary>
        protected string Root { get; } = Path.Combine(Path.GetTempPath(), "shipped-" + Guid.NewGuid().ToString("N"));

        /// <summary>What the game printed since the start.</summary>
        protected StringWriter Log { get; } = new StringWriter();

        /// <summary>The game save's folder, beside the data folder as it is with Steam.</summary>
        protected string SaveFolder => Path.Combine(Root, "Save");

        public virtual void Dispose()
        {
            Console.SetOut(console);
            EngineLoop.Reset();
            SteamManager.SignOut();
            EngineLoop.Reset();
            TestGame.ForgetEntityModule();
            if (Directory.Exists(Root))
            {
                Directory.Delete(Root, true);
            }
        }

        /// <summary>The repo's Assets folder.</summary>
        protected static string ShippedAssets([CallerFilePath] string here = "")
        {
            return Path.GetFullPath(Path.Combine(Path.GetDirectoryName(here), "..", "Assets"));
        }

        /// <summary>Starts the game as the Player does, with Steam signed in, and waits for the main menu.</summary>
        protected void StartToTheMainMenu()
        {
            EngineLoop.Reset();
            TestGame.ForgetEntityModule();
            // A session's counts of the rating popup start at zero.
            RateGameManager.ResetConsecutiveQuestCount();
            RateGameManager.ResetCraftingCount();
            string data = Directory.CreateDirectory(Path.Combine(Root, "Game_Data")).FullName;
            Directory.CreateSymbolicLink(Path.Combine(data, "Resources"), Path.Combine(ShippedAssets(), "Resources"));
            Application.SetDataPath(data);
            Application.SetStreamingAssetsPath(Path.Combine(ShippedAssets(), "StreamingAssets"));
            Application.SetPersistentDataPath(Path.Combine(Root, "persistent"));
            SteamManager.SignIn(SteamId, "Tester");
            Console.SetOut(Log);

            Program.BuildFirstScene();

            WaitUntil(() => GameObject.Find("LoadingScreen(Clone)") == null, 3000);
            WaitFor("MainMenu(Clone)/Menu/MainMenuPanel");
        }

        /// <summary>
        /// From the main menu: New Game on the first slot, Continue on the introduction, then the map
        /// with its offer to skip the tutorial; skipTutorial answers it.
        /// </summary>
        protected void NewGameToTheMap(bool skipTutorial = true)
        {
            Click("MainMenu(Clone)/Menu/MainMenuPanel/NewGameButton");
            Click("MainMenu(Clone)/Menu/NewGamePanel/Slot0/Empty/NewButton");
            WaitUntil(() => GameObject.Find("IntroductionScreen(Clone)/ContinueButton") != null
                && GameObject.Find("IntroductionScreen(Clone)/ContinueButton").GetComponent<Button>().interactable);
            Click("IntroductionScreen(Clone)/ContinueButton");
            Click(skipTutorial ? "TwoButtonPopup(Clone)/FirstButton" : "TwoButtonPopup(Clone)/SecondButton");
        }

        /// <summary>Waits for the active object at path, then clicks it as a mouse does.</summary>
        protected void Click(string path, int frames = 300)
        {
            WaitFor(path, frames);
            DeviceEvents.Handle("click " + path);
        }

        /// <summary>Runs frames until an active object stands at path.</summary>
        protected GameObject WaitFor(string path, int frames = 300)
        {
            WaitUntil(() => GameObject.Find(path) != null, frames, "no " + path);
            return GameObject.Find(path);
        }

        /// <summary>Runs frames until done holds; else fails with the screen and the log.</summary>
        protected void WaitUntil(Func<bool> done, int frames = 300, string what = "")
        {
            Assert.True(EngineLoop.RunUntil(done, frames), what + "\n" + DeviceEvents.Screen() + Log);
        }

        /// <summary>The log holds no error and no exception.</summary>
        protected void AssertNoError()
        {
            Assert.False(Log.ToString().Contains("Error") || Log.ToString().Contains("Exception"), Log.ToString());
        }
    }
}
