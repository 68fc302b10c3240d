using System.IO;
using Core.DataTypes;
using Core.Enum;
using Core.Interface;
using Modules.Inventory;
using UnityEngine;
using Xunit;

namespace Tests.Start
{
    /// <summary>
    /// The start behind the Steam check, on the shipped Assets: every module initializes on the
    /// bundles' data, the game save is written, the loading screen goes and the main menu shows;
    /// from there a new game goes through the introduction to the map.
    /// </summary>
    public class MainMenuTests : ShippedGame
    {
        [Fact]
        public void WithSteamTheLauncherInitializesEveryModuleWritesTheSaveAndShowsTheMainMenu()
        {
            StartToTheMainMenu();

            Assert.Contains("New Game", DeviceEvents.Screen());
            Assert.True(File.Exists(Path.Combine(SaveFolder, "main.save")));
            // The game's version and the bundles' version; the first scene's cursor lock kept and the cursor confined.
            WaitUntil(() => DeviceEvents.Screen().Contains("Version \"1.0.0(1.0.0)\""));
            Assert.NotNull(GameObject.Find("CursorLock"));
            Assert.Equal(CursorLockMode.Confined, Cursor.lockState);
            AssertNoError();
        }

        [Fact]
        public void NewGameOnAFreeSlotGivesTheDefaultItemsShowsTheIntroductionAndContinueShowsTheMap()
        {
            StartToTheMainMenu();

            // A main-menu button plays its hover and click sounds.
            DeviceEvents.Handle("hover MainMenu(Clone)/Menu/MainMenuPanel/NewGameButton");
            Assert.NotNull(GameObject.Find("SoundModule/SFX_Button_Hover"));
            Click("MainMenu(Clone)/Menu/MainMenuPanel/NewGameButton");
            Assert.NotNull(GameObject.Find("SoundModule/SFX_Button_Click"));
            Click("MainMenu(Clone)/Menu/NewGamePanel/Slot0/Empty/NewButton");
            IInventoryModule inventory = GameEngine.Module<IInventoryModule>();
            Assert.Equal(1, inventory.GetQuantity(new ItemId("Item_PotionOfHealing"), inventory.GetHeroInventoryId(EHero.ArtusCimber)));
            WaitUntil(() => GameObject.Find("IntroductionScreen(Clone)/ContinueButton") != null
                && GameObject.Find("IntroductionScreen(Clone)/ContinueButton").GetComponent<UnityEngine.UI.Button>().interactable);
            Click("IntroductionScreen(Clone)/ContinueButton");
            WaitUntil(() => GameEngine.Module<IScreenModule>().IsShown(EScreen.Map));
            WaitFor("TwoButtonPopup(Clone)/FirstButton");
            Assert.Contains("Skip the tutorial?", DeviceEvents.Screen());
            AssertNoError();
        }
    }
}
