/*
 * Drives the shipped options screen from the main menu with slide and click events. It reads the
 * outcome back through the modules, QualitySettings, PlayerPrefs, LocalizationManager and the save
 * file reloaded from disk. Confirm writes the edited settings, while Back keeps volume changes but
 * rolls quality, layout and language back. The last two tests call the input module's rebinding
 * directly and open the cheat panel with its key chord.
 */
using System.IO;
using System.Runtime.CompilerServices;
using Core.Enum;
using Core.Interface;
using I2.Loc;
using Modules.AlbeTiaInput;
using Modules.Board;
using Modules.Entity;
using Modules.GamePhases;
using Modules.GameSession;
using Modules.Inventory;
using Modules.Progression;
using Modules.Save;
using Modules.Screen;
using Modules.Sound;
using Steamworks;
using TMPro;
using Torrotor.Framework.AssetBundle;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests.Options
{
    /// <summary>
    /// The shipped options screen opened from the main menu, driven with slides and clicks, and the
    /// cheat panel opened with its keys, from the Player's start behind Steam.
    /// </summary>
    public class OptionsTests : ShippedGame
    {
        /// <summary>
        /// Screen paths are built by joining Option with a panel prefix and a control name.
        /// </summary>
        private const string Option = "Option(Clone)/";
        private const string Audio = "Panels/AudioPanel/";
        private const string Video = "Panels/VideoPanel/";
        private const string Controls = "Panels/ControlsPanel/";
        private const string CheatRow = "CheatPanel(Clone)/Content/CheatRow(Clone)";

        public override void Dispose()
        {
            // The French test changes LocalizationManager's static language, which outlives the
            // test instance, so it is set back before the base teardown.
            LocalizationManager.CurrentLanguage = "English";
            base.Dispose();
        }

        private void OpenOptions()
        {
            StartToTheMainMenu();
            Click("MainMenu(Clone)/Menu/MainMenuPanel/OptionsButton");
            // The options screen loads asynchronously, so the helper waits until it is shown
            // before returning.
            WaitUntil(() => GameEngine.Module<IScreenModule>().IsShown(EScreen.Option));
        }

        /// <summary>Clicks one of the options screen's buttons, then waits for the screen to close.</summary>
        private void CloseWith(string button)
        {
            Click(Option + button);
            // Closing is also asynchronous; tests read results only once the screen is unloaded.
            WaitUntil(() => !GameEngine.Module<IScreenModule>().IsScreenLoaded(EScreen.Option));
        }

        /// <summary>The settings as the save file holds them.</summary>
        private static SettingsSave SavedSettings()
        {
            SaveModule save = (SaveModule)GameEngine.Module<ISaveModule>();
            // The module is cast to SaveModule to reach LoadGameSaveOrInit, which runs before the
            // settings are read.
            save.LoadGameSaveOrInit();
            return save.GameSave.SettingsSave;
        }

        private static T Find<T>(string path) where T : Component
        {
            // GetComponent on a missing object throws here, so a wrong path fails the test at
            // once.
            return GameObject.Find(Option + path).GetComponent<T>();
        }

        private static bool KeyMovesTheCamera(KeyCode key)
        {
            DeviceEvents.Handle("key " + key);
            EngineLoop.RunFrame();
            // Pressing one key for one frame tells the layouts apart: W moves the camera up under
            // QWERTY, Z under AZERTY.
            return GameEngine.Module<IInputModule>().IsInputUsed(InputRef.MoveCameraUp);
        }

        [Fact]
        public void TheMusicSliderShowsItsVolume_ApplyKeepsItInTheSave()
        {
            OpenOptions();
            DeviceEvents.Handle("slide " + Option + Audio + "MusicSlider 40");
            DeviceEvents.Handle("show");
            // After show, the log holds the dump, in which the music volume label reads 40; the
            // sound module already uses 40 before any confirm.
            Assert.Contains("MusicVolume \"40\"", Log.ToString());
            Assert.Equal(40, GameEngine.Module<ISoundModule>().GetVolumeModifier(ESoundType.Music));

            CloseWith("ConfirmButton");
            Assert.Equal(40, SavedSettings().MusicVolume);
            AssertNoError();
        }

        [Fact]
        public void BackKeepsTheNewVolumesAndRollsBackQualityLanguageAndLayout()
        {
            OpenOptions();
            DeviceEvents.Handle("slide " + Option + Audio + "SfxSlider 50");
            DeviceEvents.Handle("slide " + Option + Video + "GraphicPresetSlider 1");
            Click(Option + Controls + "RightArrow");
            // Preset slider value 1 selects quality level 1, labelled Low, and the right arrow
            // switches to AZERTY so that Z moves the camera.
            Assert.Equal(1, QualitySettings.GetQualityLevel());
            Assert.Contains("GraphicPreset \"Low\"", DeviceEvents.Screen());
            Assert.True(KeyMovesTheCamera(KeyCode.Z));
            DeviceEvents.Handle("slide " + Option + Video + "Language/LanguageSlider " + LocalizationManager.GetAllLanguages().IndexOf("French"));
            // The language slider is disabled while the switch runs, so the test waits for it
            // before pressing Back.
            WaitUntil(() => Find<Slider>(Video + "Language/LanguageSlider").interactable);

            CloseWith("BackButton");
            SettingsSave saved = SavedSettings();
            // Back keeps the new SFX volume of 50 and leaves music at 100, but quality returns to
            // level 3, the layout to QWERTY and the language to English.
            Assert.Equal(50, saved.SfxVolume);
            Assert.Equal(100, saved.MusicVolume);
            Assert.Equal(3, QualitySettings.GetQualityLevel());
            Assert.True(saved.IsQwerty);
            Assert.True(KeyMovesTheCamera(KeyCode.W));
            Assert.Equal("English", LocalizationManager.CurrentLanguage);
            Assert.Equal("English", saved.Language);

            // The next screen shown has the English fonts again.
            Click("MainMenu(Clone)/Menu/MainMenuPanel/OptionsButton");
            // Reopening the options shows the English font Main SDF on the version text again.
            WaitUntil(() => GameEngine.Module<IScreenModule>().IsShown(EScreen.Option));
            Assert.Equal("Main SDF", Find<TextMeshProUGUI>("Version").font.name);
        }

        [Fact]
        public void TheRightArrowSwitchesToAzerty_ConfirmSavesIt()
        {
            OpenOptions();
            Assert.Contains("Move camera: W A S D", DeviceEvents.Screen());

            Click(Option + Controls + "RightArrow");
            // The arrow swaps the shown keys, and only one arrow is present at a time, so there
            // are two layouts to step between.
            Assert.Contains("Move camera: Z Q S D", DeviceEvents.Screen());
            Assert.NotNull(GameObject.Find(Option + Controls + "LeftArrow"));
            Assert.Null(GameObject.Find(Option + Controls + "RightArrow"));

            CloseWith("ConfirmButton");
            Assert.False(SavedSettings().IsQwerty);
            AssertNoError();
        }

        [Fact]
        public void ANewResolutionRevertsAfterFifteenSecondsUnlessKept_ConfirmHandsItToTheLauncher()
        {
            OpenOptions();
            string resolution = Option + Video + "ResolutionSlider";
            Assert.Equal("1920x1080", Find<TextMeshProUGUI>(Video + "Resolution").text);
            DeviceEvents.Handle("slide " + resolution + " " + Find<Slider>(Video + "ResolutionSlider").value);
            // Sliding to the current value opens no confirmation popup.
            Assert.Null(GameObject.Find(Option + Video + "ResolutionPopup/Popup"));

            DeviceEvents.Handle("slide " + resolution + " 0");
            // Index 0 is 1280 wide and applies at once. The popup counts 15 seconds, and the test
            // counts 30 frames per second of it: the width is still 1280 after 14 seconds and back
            // to 1920 after 16.
            Assert.Equal(1280, UnityEngine.Screen.width);
            Assert.Contains("Countdown \"Reverting in 15 seconds\"", DeviceEvents.Screen());
            EngineLoop.RunFrames(14 * 30);
            Assert.Equal(1280, UnityEngine.Screen.width);
            EngineLoop.RunFrames(2 * 30);
            Assert.Equal(1920, UnityEngine.Screen.width);
            Assert.Equal("1920x1080", Find<TextMeshProUGUI>(Video + "Resolution").text);
            Assert.Null(GameObject.Find(Option + Video + "ResolutionPopup/Popup"));

            DeviceEvents.Handle("slide " + resolution + " 0");
            // Keep stops the countdown, so 16 seconds later the width is still 1280; display mode
            // 0 is Windowed.
            Click(Option + Video + "ResolutionPopup/Popup/KeepButton");
            DeviceEvents.Handle("slide " + Option + Video + "DisplayModeSlider 0");
            Assert.False(UnityEngine.Screen.fullScreen);
            Assert.Contains("DisplayMode \"Windowed\"", DeviceEvents.Screen());
            EngineLoop.RunFrames(16 * 30);
            Assert.Equal(1280, UnityEngine.Screen.width);

            CloseWith("ConfirmButton");
            // Confirm passes the kept 1280x720 windowed mode on through PlayerPrefs, with 0
            // meaning not full screen.
            Assert.Equal(1280, PlayerPrefs.GetInt(ResolutionUtil.SAVE_RESOLUTION_WIDTH));
            Assert.Equal(720, PlayerPrefs.GetInt(ResolutionUtil.SAVE_RESOLUTION_HEIGHT));
            Assert.Equal(0, PlayerPrefs.GetInt(ResolutionUtil.SAVE_RESOLUTION_FULLSCREEN));
            AssertNoError();
        }

        [Fact]
        public void TheLanguageSliderSwitchesTheFontsThenTheLanguage_ConfirmSavesIt()
        {
            OpenOptions();
            Slider language = Find<Slider>(Video + "Language/LanguageSlider");
            Assert.Equal("Main SDF", Find<TextMeshProUGUI>("Version").font.name);
            // The game's version, as the main menu shows it.
            Assert.StartsWith((string)GameEngine.Version + "[r.", Find<TextMeshProUGUI>("Version").text);

            DeviceEvents.Handle("slide " + Option + Video + "Language/LanguageSlider " + LocalizationManager.GetAllLanguages().IndexOf("French"));
            // The slider goes non-interactable while the fonts and then the language switch, and
            // comes back once French is set.
            Assert.False(language.interactable);
            WaitUntil(() => language.interactable);
            Assert.Equal("French", LocalizationManager.CurrentLanguage);
            // Both the version text and the audio panel's labels take the French font set.
            Assert.Equal("Main SDF French", Find<TextMeshProUGUI>("Version").font.name);
            Assert.Equal("Main SDF French", Find<TextMeshProUGUI>(Audio + "MusicVolume").font.name);
            string screen = DeviceEvents.Screen();
            Assert.Contains("Music \"Musique\"", screen);
            Assert.Contains("Label \"Appliquer\"", screen);

            CloseWith("ConfirmButton");
            Assert.Equal("French", SavedSettings().Language);
            AssertNoError();
        }

        [Fact]
        public void ANewKeyHeldByAnotherActionIsRefused_AFreeOneReplacesTheShortcut()
        {
            StartToTheMainMenu();
            IInputModule input = GameEngine.Module<IInputModule>();
            string answer = null;
            // WaitForNewKey runs as a coroutine and reports whether the pressed key is free, the
            // key, and the action holding it. Escape belongs to Pause, so it is refused.
            GameEngine.CoroutineRunner(input.WaitForNewKey(InputRef.EndPhase, (free, key, action) => answer = free + " " + key + " " + action));
            DeviceEvents.Handle("key Escape");
            WaitUntil(() => answer != null, 5);
            Assert.Equal("False Escape Pause", answer);

            answer = null;
            GameEngine.CoroutineRunner(input.WaitForNewKey(InputRef.EndPhase, (free, key, action) => answer = free + " " + key + " " + action));
            DeviceEvents.Handle("key X");
            WaitUntil(() => answer != null, 5);
            // A free key is reported together with the action being rebound.
            Assert.Equal("True X EndPhase", answer);

            // ChangeShortcut replaces Space with X, so Space stops triggering EndPhase.
            input.ChangeShortcut(InputRef.EndPhase, KeyCode.X);
            DeviceEvents.Handle("key X");
            EngineLoop.RunFrame();
            Assert.True(input.IsInputUsed(InputRef.EndPhase));
            DeviceEvents.Handle("key Space");
            EngineLoop.RunFrame();
            Assert.False(input.IsInputUsed(InputRef.EndPhase));
        }

        [Fact]
        public void LeftAltAndCOpenTheCheatPanel_ItsCheatsApply_ItsNextCategoryResetsTheAchievements()
        {
            StartToTheMainMenu();
            // Sets the state the cheats below reset: the rate-game flag and one unlocked
            // achievement.
            GameEngine.Module<ISaveModule>().GameSave.RateGameDone = true;
            SteamUserStats.SetAchievement("ACH_NATURAL_20");
            DeviceEvents.Handle("key C");
            EngineLoop.RunFrames(2);
            // C without LeftAlt does not open the panel, even two frames on.
            Assert.Null(GameObject.Find("CheatPanel(Clone)"));

            DeviceEvents.Handle("key LeftAlt+C");
            WaitFor(CheatRow);
            Assert.Contains("Category \"General\"", DeviceEvents.Screen());
            Assert.Contains("CheatRow(Clone)#2 \"SpeedMode\" [button]", DeviceEvents.Screen());
            DeviceEvents.Handle("click " + CheatRow + "#2");
            // Row 2, SpeedMode, toggles Time.timeScale between 5 and 1 on each click.
            Assert.Equal(5f, Time.timeScale);
            DeviceEvents.Handle("click " + CheatRow + "#2");
            Assert.Equal(1f, Time.timeScale);
            DeviceEvents.Handle("click " + CheatRow + "#3");
            // Row 3 clears the rate-game flag set above.
            Assert.False(GameEngine.Module<ISaveModule>().GameSave.RateGameDone);

            Click("CheatPanel(Clone)/Next");
            EngineLoop.RunFrame();
            Assert.Contains("Category \"Achievements\"", DeviceEvents.Screen());
            Assert.Contains("CheatRow(Clone)#1 \"Reset All Achievements\"", DeviceEvents.Screen());
            DeviceEvents.Handle("click " + CheatRow + "#1");
            bool achieved;
            SteamUserStats.GetAchievement("ACH_NATURAL_20", out achieved);
            // Next shows the Achievements category, whose row 1 resets the achievement set above,
            // read back through the same Steam stats call.
            Assert.False(achieved);

            DeviceEvents.Handle("key LeftAlt+C");
            // The same chord closes the panel again.
            WaitUntil(() => GameObject.Find("CheatPanel(Clone)") == null);
            AssertNoError();
        }
    }
}
