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
using UnityEngine.EventSystems;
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
        private const string Option = "Option(Clone)/";
        private const string Audio = "Panels/AudioPanel/";
        private const string Video = "Panels/VideoPanel/";
        private const string Controls = "Panels/ControlsPanel/";

        public override void Dispose()
        {
            LocalizationManager.CurrentLanguage = "English";
            base.Dispose();
        }

        private void OpenOptions()
        {
            StartToTheMainMenu();
            Click("MainMenu(Clone)/Menu/MainMenuPanel/OptionsButton");
            WaitUntil(() => GameEngine.Module<IScreenModule>().IsShown(EScreen.Option));
        }

        /// <summary>Clicks one of the options screen's buttons, then waits for the screen to close.</summary>
        private void CloseWith(string button)
        {
            Click(Option + button);
            WaitUntil(() => !GameEngine.Module<IScreenModule>().IsScreenLoaded(EScreen.Option));
        }

        /// <summary>The settings as the save file holds them.</summary>
        private static SettingsSave SavedSettings()
        {
            SaveModule save = (SaveModule)GameEngine.Module<ISaveModule>();
            save.LoadGameSaveOrInit();
            return save.GameSave.SettingsSave;
        }

        private static T Find<T>(string path) where T : Component
        {
            return GameObject.Find(Option + path).GetComponent<T>();
        }

        private static bool KeyMovesTheCamera(KeyCode key)
        {
            DeviceEvents.Handle("key " + key);
            EngineLoop.RunFrame();
            return GameEngine.Module<IInputModule>().IsInputUsed(InputRef.MoveCameraUp);
        }

        /// <summary>Clicks the cheat panel's row of that name (the rows share one name).</summary>
        private static void ClickCheat(string name)
        {
            foreach (TextMeshProUGUI row in GameObject.Find("CheatPanel(Clone)/Content").GetComponentsInChildren<TextMeshProUGUI>())
            {
                if (row.text == name)
                {
                    ExecuteEvents.Execute(row.gameObject, new PointerEventData(EventSystem.current), ExecuteEvents.pointerClickHandler);
                }
            }
        }

        [Fact]
        public void TheMusicSliderShowsItsVolume_ApplyKeepsItInTheSave()
        {
            OpenOptions();
            DeviceEvents.Handle("slide " + Option + Audio + "MusicSlider 40");
            DeviceEvents.Handle("show");
            Assert.Contains("MusicVolume \"40\"", Log.ToString());
            Assert.Equal(40, GameEngine.Module<ISoundModule>().GetVolumeModifier(ESoundType.Music));

            CloseWith("ConfirmButton");
            Assert.Equal(40, SavedSettings().MusicVolume);
            AssertNoError();
        }

        [Fact]
        public void BackKeepsTheNewVolumesAndRollsBackQualityAndLayout()
        {
            OpenOptions();
            DeviceEvents.Handle("slide " + Option + Audio + "SfxSlider 50");
            DeviceEvents.Handle("slide " + Option + Video + "GraphicPresetSlider 1");
            Click(Option + Controls + "RightArrow");
            Assert.Equal(1, QualitySettings.GetQualityLevel());
            Assert.Contains("GraphicPreset \"Low\"", DeviceEvents.Screen());
            Assert.True(KeyMovesTheCamera(KeyCode.Z));

            CloseWith("BackButton");
            SettingsSave saved = SavedSettings();
            Assert.Equal(50, saved.SfxVolume);
            Assert.Equal(100, saved.MusicVolume);
            Assert.Equal(3, QualitySettings.GetQualityLevel());
            Assert.True(saved.IsQwerty);
            Assert.True(KeyMovesTheCamera(KeyCode.W));
        }

        [Fact]
        public void TheRightArrowSwitchesToAzerty_ConfirmSavesIt()
        {
            OpenOptions();
            Assert.Contains("Move camera: W A S D", DeviceEvents.Screen());

            Click(Option + Controls + "RightArrow");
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
            Assert.Null(GameObject.Find(Option + Video + "ResolutionPopup/Popup"));

            DeviceEvents.Handle("slide " + resolution + " 0");
            Assert.Equal(1280, UnityEngine.Screen.width);
            Assert.Contains("Countdown \"Reverting in 15 seconds\"", DeviceEvents.Screen());
            EngineLoop.RunFrames(14 * 30);
            Assert.Equal(1280, UnityEngine.Screen.width);
            EngineLoop.RunFrames(2 * 30);
            Assert.Equal(1920, UnityEngine.Screen.width);
            Assert.Equal("1920x1080", Find<TextMeshProUGUI>(Video + "Resolution").text);
            Assert.Null(GameObject.Find(Option + Video + "ResolutionPopup/Popup"));

            DeviceEvents.Handle("slide " + resolution + " 0");
            Click(Option + Video + "ResolutionPopup/Popup/KeepButton");
            DeviceEvents.Handle("slide " + Option + Video + "DisplayModeSlider 0");
            Assert.False(UnityEngine.Screen.fullScreen);
            Assert.Contains("DisplayMode \"Windowed\"", DeviceEvents.Screen());
            EngineLoop.RunFrames(16 * 30);
            Assert.Equal(1280, UnityEngine.Screen.width);

            CloseWith("ConfirmButton");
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

            DeviceEvents.Handle("slide " + Option + Video + "Language/LanguageSlider " + LocalizationManager.GetAllLanguages().IndexOf("French"));
            Assert.False(language.interactable);
            WaitUntil(() => language.interactable);
            Assert.Equal("French", LocalizationManager.CurrentLanguage);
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
            GameEngine.CoroutineRunner(input.WaitForNewKey(InputRef.EndPhase, (free, key, action) => answer = free + " " + key + " " + action));
            DeviceEvents.Handle("key Escape");
            WaitUntil(() => answer != null, 5);
            Assert.Equal("False Escape Pause", answer);

            answer = null;
            GameEngine.CoroutineRunner(input.WaitForNewKey(InputRef.EndPhase, (free, key, action) => answer = free + " " + key + " " + action));
            DeviceEvents.Handle("key X");
            WaitUntil(() => answer != null, 5);
            Assert.Equal("True X EndPhase", answer);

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
            GameEngine.Module<ISaveModule>().GameSave.RateGameDone = true;
            SteamUserStats.SetAchievement("ACH_NATURAL_20");
            DeviceEvents.Handle("key C");
            EngineLoop.RunFrames(2);
            Assert.Null(GameObject.Find("CheatPanel(Clone)"));

            DeviceEvents.Handle("key LeftAlt+C");
            WaitFor("CheatPanel(Clone)/Content/CheatRow(Clone)");
            Assert.Contains("Category \"General\"", DeviceEvents.Screen());
            ClickCheat("SpeedMode");
            Assert.Equal(5f, Time.timeScale);
            ClickCheat("SpeedMode");
            Assert.Equal(1f, Time.timeScale);
            ClickCheat("Reset Rate game popup apparition");
            Assert.False(GameEngine.Module<ISaveModule>().GameSave.RateGameDone);

            Click("CheatPanel(Clone)/Next");
            EngineLoop.RunFrame();
            Assert.Contains("Category \"Achievements\"", DeviceEvents.Screen());
            ClickCheat("Reset All Achievements");
            bool achieved;
            SteamUserStats.GetAchievement("ACH_NATURAL_20", out achieved);
            Assert.False(achieved);

            DeviceEvents.Handle("key LeftAlt+C");
            WaitUntil(() => GameObject.Find("CheatPanel(Clone)") == null);
            AssertNoError();
        }
    }

    /// <summary>
    /// The options screen opened over the pause menu, over a bundle of its own holding the configs
    /// of the modules they read and their prefabs.
    /// </summary>
    public class PauseOptionsTests : TestGame
    {
        private const string Option = "Screens/Option(Clone)/";

        private const string Bundle = @"{""$bundle"": {
  ""SaveModuleConfig"": {""$type"": ""SaveModuleConfig"", ""gameSaveId"": {""id"": ""Game""}},
  ""SoundModuleConfig"": {""$type"": ""SoundModuleConfig"", ""sounds"": [
    {""id"": ""SFX_Button_Click"", ""type"": ""Sfx"", ""clip"": {""assetBundle"": ""screens"", ""assetName"": ""Click""}},
    {""id"": ""SFX_Button_Hover"", ""type"": ""Sfx"", ""clip"": {""assetBundle"": ""screens"", ""assetName"": ""Click""}}]},
  ""Click"": {""$type"": ""AudioClip"", ""length"": 1.0},
  ""ItemDatabase"": {""$type"": ""ItemDatabase"", ""items"": []},
  ""InventoryModuleConfig"": {""$type"": ""InventoryModuleConfig"", ""itemDatabase"": ""ItemDatabase"",
    ""playerInventoryId"": {""id"": ""Player""}, ""questInventoryId"": {""id"": ""Quest""}, ""defaultInventory"": [],
    ""heroPackSystemConfig"": {""packs"": [{""packId"": {""id"": ""ExplorerPack""}, ""steamAppId"": 9001}, {""packId"": {""id"": ""WarriorPack""}, ""steamAppId"": 9002}]}},
  ""InputModuleConfig"": {""$type"": ""InputModuleConfig"", ""inputLockImmunity"": [], ""groups"": [
    {""id"": ""EndPhase"", ""linkedInput"": [{""entryType"": ""keyboardMouse"", ""keyCode"": ""Space""}]},
    {""id"": ""Pause"", ""linkedInput"": [{""entryType"": ""keyboardMouse"", ""keyCode"": ""Escape""}]},
    {""id"": ""MoveCameraUp"", ""linkedInput"": [{""entryType"": ""keyboardMouse"", ""keyCode"": ""W""}]}]},
  ""InputTranslations"": {""$type"": ""InputTranslationsConfig"", ""translations"": [{""id"": ""MoveCameraUp"", ""qwertyKey"": ""W"", ""azertyKey"": ""Z""}]},
  ""EntityModuleConfig"": {""$type"": ""EntityModuleConfig"", ""monsterConfigs"": [], ""entityDatabase"": {""assetBundle"": ""screens"", ""assetName"": ""Entities""},
    ""heroConfigs"": [{""$type"": ""HeroConfigEntry"", ""heroId"": {""id"": ""ArtusCimber""}, ""hero"": ""ArtusCimber"", ""heroSpells"": ""NoSpells""},
      {""$type"": ""HeroConfigEntry"", ""heroId"": {""id"": ""Asharra""}, ""hero"": ""Asharra"", ""heroSpells"": ""NoSpells""},
      {""$type"": ""HeroConfigEntry"", ""heroId"": {""id"": ""Birdsong""}, ""hero"": ""Birdsong"", ""heroSpells"": ""NoSpells""},
      {""$type"": ""HeroConfigEntry"", ""heroId"": {""id"": ""Dragonbait""}, ""hero"": ""Dragonbait"", ""heroSpells"": ""NoSpells""}]},
  ""NoSpells"": {""$type"": ""HeroAttackSpellDatabase"", ""spellSlots"": [], ""spells"": []},
  ""Entities"": {""$type"": ""EntityDatabase"", ""database"": []},
  ""ProgressionModuleConfig"": {""$type"": ""ProgressionModuleConfig"", ""playerConfig"": {""$type"": ""PlayerProgressionConfig"", ""baseXpPerLevel"": 100, ""slotUnlockLevel"": [1, 2], ""chestUnlockLevel"": []},
    ""difficulties"": [], ""leaderboards"": [], ""questGraphConfig"": {""$type"": ""QuestGraphConfig"", ""questGraph"": []}},
  ""GamePhasesModuleConfig"": {""$type"": ""GamePhasesModuleConfig""},
  ""ScreenModuleConfig"": {""$type"": ""ScreenModuleConfig"", ""baseState"": ""MainMenu"", ""permanentScreens"": [], ""fontSwitchingConfig"": ""Fonts"",
    ""screens"": [{""screen"": ""MainMenu"", ""prefab"": {""assetBundle"": ""screens"", ""assetName"": ""MainMenu""}},
      {""screen"": ""PauseMenu"", ""prefab"": {""assetBundle"": ""screens"", ""assetName"": ""PauseMenu""}},
      {""screen"": ""Option"", ""prefab"": {""assetBundle"": ""screens"", ""assetName"": ""Option""}}],
    ""states"": [{""state"": ""MainMenu"", ""screens"": [""MainMenu""]}]},
  ""Fonts"": {""$type"": ""FontSwitchingConfig"", ""fontConfigs"": []},
  ""GraphicSettingsConfig"": {""$type"": ""GraphicSettingsConfig"", ""qualityLevels"": [
    {""id"": ""VeryLow"", ""indexInQualitySettings"": 0, ""levelLocId"": ""OptionsScreen/Video/Quality/VeryLow_ID""},
    {""id"": ""Low"", ""indexInQualitySettings"": 1, ""levelLocId"": ""OptionsScreen/Video/Quality/Low_ID""},
    {""id"": ""Medium"", ""indexInQualitySettings"": 2, ""levelLocId"": ""OptionsScreen/Video/Quality/Medium_ID""},
    {""id"": ""High"", ""indexInQualitySettings"": 3, ""levelLocId"": ""OptionsScreen/Video/Quality/High_ID""}]},
  ""ScreenAnimator"": {""$type"": ""RuntimeAnimatorController"", ""defaultState"": ""Hidden"", ""states"": [{""name"": ""Hidden"", ""loop"": true},
    {""name"": ""Intro"", ""length"": 0.3, ""next"": ""Idle"", ""events"": [{""time"": 0.3, ""functionName"": ""TriggerEvent"", ""stringParameter"": ""IntroDone""}]},
    {""name"": ""Idle"", ""loop"": true},
    {""name"": ""Outro"", ""length"": 0.3, ""next"": ""Hidden"", ""events"": [{""time"": 0.3, ""functionName"": ""TriggerEvent"", ""stringParameter"": ""OutroDone""}]},
    {""name"": ""In"", ""length"": 0.3, ""next"": ""Idle""}, {""name"": ""Out"", ""length"": 0.3, ""next"": ""Hidden""}],
    ""transitions"": [{""trigger"": ""Intro"", ""to"": ""Intro""}, {""trigger"": ""Outro"", ""to"": ""Outro""}, {""trigger"": ""In"", ""to"": ""In""}, {""trigger"": ""Out"", ""to"": ""Out""}]},
  ""MenuAnimator"": {""$type"": ""RuntimeAnimatorController"", ""defaultState"": ""In"", ""states"": [
    {""name"": ""In"", ""length"": 0.3, ""next"": ""Idle"", ""events"": [{""time"": 0.3, ""functionName"": ""TriggerEvent"", ""stringParameter"": ""IntroEnd""}]},
    {""name"": ""Idle"", ""loop"": true},
    {""name"": ""Out"", ""length"": 0.3, ""next"": ""Hidden"", ""events"": [{""time"": 0.3, ""functionName"": ""TriggerEvent"", ""stringParameter"": ""OutroEnd""}]},
    {""name"": ""Hidden"", ""loop"": true}],
    ""transitions"": [{""trigger"": ""out"", ""to"": ""Out""}]},
  ""PauseMenu"": {""$type"": ""GameObject"", ""name"": ""PauseMenu"",
    ""components"": [{""$type"": ""Canvas""}, {""$type"": ""Animator"", ""runtimeAnimatorController"": ""ScreenAnimator"", ""updateMode"": ""UnscaledTime""}, {""$type"": ""TriggerAnimationEvent""},
      {""$type"": ""PauseMenuScreen"", ""mainAnimator"": {""$ref"": """"}, ""menuAnimator"": {""$ref"": ""Menu""}}],
    ""children"": [{""name"": ""Menu"", ""components"": [{""$type"": ""Animator"", ""runtimeAnimatorController"": ""MenuAnimator"", ""updateMode"": ""UnscaledTime""}, {""$type"": ""TriggerAnimationEvent""}],
      ""children"": [{""name"": ""Options"", ""components"": [{""$type"": ""Button"", ""onClick"": {""m_PersistentCalls"": [{""m_Target"": {""$ref"": """", ""$component"": ""PauseMenuScreen""}, ""m_MethodName"": ""OnOptionsButtonClick""}]}}]}]}]},
  ""MainMenu"": {""$type"": ""GameObject"", ""name"": ""MainMenu"",
    ""components"": [{""$type"": ""Canvas""}, {""$type"": ""Animator"", ""runtimeAnimatorController"": ""ScreenAnimator""}, {""$type"": ""TriggerAnimationEvent""},
      {""$type"": ""MainMenuScreen"", ""animator"": {""$ref"": """"}, ""animationTrigger"": {""$ref"": """"}, ""mainMenuPanel"": {""$ref"": ""Panel""}}],
    ""children"": [{""name"": ""Panel"", ""components"": [{""$type"": ""Button""}, {""$type"": ""MainMenuPanel"",
      ""resumeButton"": {""$ref"": ""Panel""}, ""newGameButton"": {""$ref"": ""Panel""}, ""loadGameButton"": {""$ref"": ""Panel""}, ""optionsButton"": {""$ref"": ""Panel""}}],
      ""children"": [{""name"": ""Options"", ""components"": [{""$type"": ""Button"", ""onClick"": {""m_PersistentCalls"": [{""m_Target"": {""$ref"": """", ""$component"": ""MainMenuScreen""}, ""m_MethodName"": ""OnOptionsButtonClick""}]}}]}]}]},
  ""Option"": {""$type"": ""GameObject"", ""name"": ""Option"",
    ""components"": [{""$type"": ""Canvas""}, {""$type"": ""Animator"", ""runtimeAnimatorController"": ""ScreenAnimator"", ""updateMode"": ""UnscaledTime""}, {""$type"": ""TriggerAnimationEvent""},
      {""$type"": ""OptionScreen"", ""animator"": {""$ref"": """"}, ""animationTrigger"": {""$ref"": """"}, ""audioPanel"": {""$ref"": ""Audio""}, ""videoPanel"": {""$ref"": ""Video""},
        ""controlsPanel"": {""$ref"": ""Controls""}, ""termOfUsesPanel"": {""$ref"": ""Terms""}, ""versionTxt"": {""$ref"": ""Version""}}],
    ""children"": [
      {""name"": ""Audio"", ""components"": [{""$type"": ""AudioPanel"", ""musicSlider"": {""$ref"": ""Audio/Music""}, ""ambianceSlider"": {""$ref"": ""Audio/Ambiance""}, ""sfxSlider"": {""$ref"": ""Audio/Sfx""},
        ""musicVolumeLabel"": {""$ref"": ""Audio/Music""}, ""ambianceVolumeLabel"": {""$ref"": ""Audio/Ambiance""}, ""sfxVolumeLabel"": {""$ref"": ""Audio/Sfx""}}],
       ""children"": [
        {""name"": ""Music"", ""components"": [{""$type"": ""TextMeshProUGUI""}, {""$type"": ""Slider"", ""m_MaxValue"": 100, ""m_WholeNumbers"": true,
          ""m_OnValueChanged"": {""m_PersistentCalls"": [{""m_Target"": {""$ref"": ""Audio"", ""$component"": ""AudioPanel""}, ""m_MethodName"": ""SetVolumeForGroup"", ""m_Mode"": ""Int"", ""m_IntArgument"": 1}]}}]},
        {""name"": ""Ambiance"", ""components"": [{""$type"": ""TextMeshProUGUI""}, {""$type"": ""Slider"", ""m_MaxValue"": 100, ""m_WholeNumbers"": true,
          ""m_OnValueChanged"": {""m_PersistentCalls"": [{""m_Target"": {""$ref"": ""Audio"", ""$component"": ""AudioPanel""}, ""m_MethodName"": ""SetVolumeForGroup"", ""m_Mode"": ""Int"", ""m_IntArgument"": 2}]}}]},
        {""name"": ""Sfx"", ""components"": [{""$type"": ""TextMeshProUGUI""}, {""$type"": ""Slider"", ""m_MaxValue"": 100, ""m_WholeNumbers"": true,
          ""m_OnValueChanged"": {""m_PersistentCalls"": [{""m_Target"": {""$ref"": ""Audio"", ""$component"": ""AudioPanel""}, ""m_MethodName"": ""SetVolumeForGroup"", ""m_Mode"": ""Int"", ""m_IntArgument"": 3}]}}]}]},
      {""name"": ""Video"", ""components"": [{""$type"": ""VideoPanel"", ""graphicSettingsConfig"": ""GraphicSettingsConfig"",
        ""graphicPresetSlider"": {""$ref"": ""Video/Preset""}, ""currentGraphicPresetLabel"": {""$ref"": ""Video/Preset""}, ""minGraphicPresetLabel"": {""$ref"": ""Video/Preset/Min""}, ""maxGraphicPresetLabel"": {""$ref"": ""Video/Preset/Max""},
        ""displayModeSlider"": {""$ref"": ""Video/DisplayMode""}, ""currentDisplayModeLabel"": {""$ref"": ""Video/DisplayMode""},
        ""resolutionSlider"": {""$ref"": ""Video/Resolution""}, ""resolutionSliderEvents"": {""$ref"": ""Video/Resolution""}, ""currentResolutionLabel"": {""$ref"": ""Video/Resolution""},
        ""minResolutionLabel"": {""$ref"": ""Video/Resolution/Min""}, ""maxResolutionLabel"": {""$ref"": ""Video/Resolution/Max""}, ""resolutionPopup"": {""$ref"": ""Video/ResolutionPopup""},
        ""languageGroup"": {""$ref"": ""Video/Language""}, ""languageSlider"": {""$ref"": ""Video/Language""}}],
       ""children"": [
        {""name"": ""Preset"", ""components"": [{""$type"": ""Text""}, {""$type"": ""Localize""}, {""$type"": ""Slider"", ""m_WholeNumbers"": true}],
         ""children"": [{""name"": ""Min"", ""components"": [{""$type"": ""Text""}, {""$type"": ""Localize""}]}, {""name"": ""Max"", ""components"": [{""$type"": ""Text""}, {""$type"": ""Localize""}]}]},
        {""name"": ""DisplayMode"", ""components"": [{""$type"": ""Text""}, {""$type"": ""Localize""}, {""$type"": ""Slider"", ""m_WholeNumbers"": true}]},
        {""name"": ""Resolution"", ""components"": [{""$type"": ""TextMeshProUGUI""}, {""$type"": ""Slider"", ""m_WholeNumbers"": true}, {""$type"": ""SliderDragEvents""}],
         ""children"": [{""name"": ""Min"", ""components"": [{""$type"": ""TextMeshProUGUI""}]}, {""name"": ""Max"", ""components"": [{""$type"": ""TextMeshProUGUI""}]}]},
        {""name"": ""ResolutionPopup"", ""components"": [{""$type"": ""ResolutionConfirmationPopup"", ""popup"": {""$ref"": ""Video/ResolutionPopup/Popup""}, ""countdownText"": {""$ref"": ""Video/ResolutionPopup/Popup""}}],
         ""children"": [{""name"": ""Popup"", ""active"": false, ""components"": [{""$type"": ""TextMeshProUGUI""}], ""children"": [
          {""name"": ""Keep"", ""components"": [{""$type"": ""Button"", ""onClick"": {""m_PersistentCalls"": [{""m_Target"": {""$ref"": ""Video/ResolutionPopup"", ""$component"": ""ResolutionConfirmationPopup""}, ""m_MethodName"": ""OnKeepButtonClick""}]}}]},
          {""name"": ""Revert"", ""components"": [{""$type"": ""Button"", ""onClick"": {""m_PersistentCalls"": [{""m_Target"": {""$ref"": ""Video/ResolutionPopup"", ""$component"": ""ResolutionConfirmationPopup""}, ""m_MethodName"": ""OnRevertButtonClick""}]}}]}]}]},
        {""name"": ""Language"", ""components"": [{""$type"": ""Slider"", ""m_WholeNumbers"": true}]}]},
      {""name"": ""Controls"", ""components"": [{""$type"": ""ControlsPanel"", ""qwerty"": {""$ref"": ""Controls/Qwerty""}, ""azerty"": {""$ref"": ""Controls/Azerty""},
        ""leftArrow"": {""$ref"": ""Controls/Left""}, ""rightArrow"": {""$ref"": ""Controls/Right""}, ""cameraViewShortcut"": {""$ref"": ""Controls/View""}, ""cameraMoveShortcut"": {""$ref"": ""Controls/Move""}}],
       ""children"": [
        {""name"": ""Left"", ""components"": [{""$type"": ""Button"", ""onClick"": {""m_PersistentCalls"": [{""m_Target"": {""$ref"": ""Controls"", ""$component"": ""ControlsPanel""}, ""m_MethodName"": ""OnLeftArrowClick""}]}}]},
        {""name"": ""Right"", ""components"": [{""$type"": ""Button"", ""onClick"": {""m_PersistentCalls"": [{""m_Target"": {""$ref"": ""Controls"", ""$component"": ""ControlsPanel""}, ""m_MethodName"": ""OnRightArrowClick""}]}}]},
        {""name"": ""Qwerty"", ""components"": [{""$type"": ""Text"", ""text"": ""QWERTY""}]},
        {""name"": ""Azerty"", ""components"": [{""$type"": ""Text"", ""text"": ""AZERTY""}]},
        {""name"": ""View"", ""components"": [{""$type"": ""Text""}, {""$type"": ""Localize""}]},
        {""name"": ""Move"", ""components"": [{""$type"": ""Text""}, {""$type"": ""Localize""}]}]},
      {""name"": ""Version"", ""components"": [{""$type"": ""TextMeshProUGUI""}]},
      {""name"": ""TermsOfUse"", ""components"": [{""$type"": ""Button"", ""onClick"": {""m_PersistentCalls"": [{""m_Target"": {""$ref"": """", ""$component"": ""OptionScreen""}, ""m_MethodName"": ""TermOfUseClick""}]}}]},
      {""name"": ""Back"", ""components"": [{""$type"": ""ButtonSfx""}, {""$type"": ""Button"", ""onClick"": {""m_PersistentCalls"": [{""m_Target"": {""$ref"": """", ""$component"": ""OptionScreen""}, ""m_MethodName"": ""OnBackClick""}]}}]},
      {""name"": ""Terms"", ""components"": [{""$type"": ""Animator"", ""runtimeAnimatorController"": ""ScreenAnimator""}, {""$type"": ""TriggerAnimationEvent""},
        {""$type"": ""TermOfUsesPanel"", ""animator"": {""$ref"": ""Terms""}, ""animationEvent"": {""$ref"": ""Terms""}}]}]}
}}";


        private ScreenModule screens;
        private IGamePhasesModule phases;

        public PauseOptionsTests() : base("screens")
        {
            SignIn();
            Directory.CreateSymbolicLink(Path.Combine(Root, "Assets", "Resources"), ShippedResources());
        }

        public override void Dispose()
        {
            // The screens go first, while the modules their OnDestroy reads are registered.
            EngineLoop.Reset();
            base.Dispose();
        }

        private static string ShippedResources([CallerFilePath] string testFile = "")
        {
            return Path.GetFullPath(Path.Combine(Path.GetDirectoryName(testFile), "..", "..", "Assets", "Resources"));
        }

        /// <summary>
        /// Starts as the launcher and GameEngine do, with the modules the options panels and the
        /// pause menu read, and shows the main menu.
        /// </summary>
        private void StartGame()
        {
            WriteSource(Bundle);
            ResolutionUtil.SetSavedResolution();
            StartEngine();
            Run(GameEngine.AssetBundleModule.Initialize());

            var save = new SaveModule(Asset("SaveModuleConfig"));
            screens = new ScreenModule(Asset("ScreenModuleConfig"));
            var soundModule = new SoundModule(Asset("SoundModuleConfig"));
            var inventoryModule = new InventoryModule(Asset("InventoryModuleConfig"));
            var inputModule = new InputModule(Asset("InputModuleConfig"), Asset("InputTranslations"));
            var entityModule = new EntityModule(Asset("EntityModuleConfig"));
            var progressionModule = new ProgressionModule(Asset("ProgressionModuleConfig"));
            var gamePhasesModule = new GamePhasesModule(Asset("GamePhasesModuleConfig"));
            Register<ISaveModule>(save);
            Register<IEntityModule>(entityModule);
            Register<IProgressionModule>(progressionModule);
            Register<IScreenModule>(screens);
            Register<ISoundModule>(soundModule);
            Register<IBoardModule>(new BoardModule(new AssetPath()));
            Register<IInventoryModule>(inventoryModule);
            Register<IGameSessionModule>(new GameSessionModule(new AssetPath()));
            Register<IGamePhasesModule>(gamePhasesModule);
            Register<IInputModule>(inputModule);
            Run(save.Initialize());
            Run(entityModule.Initialize());
            Run(progressionModule.Initialize());
            Run(screens.Initialize());
            Run(soundModule.Initialize());
            Run(inventoryModule.Initialize());
            Run(gamePhasesModule.Initialize());
            Run(inputModule.Initialize());
            phases = gamePhasesModule;

            save.LoadGameSaveOrInit();
            save.SaveGameSave();
            soundModule.InitializeFromSaveGame(save.GameSave.SettingsSave);
            Run(screens.InitBaseState());
        }

        /// <summary>Clicks one of the options screen's buttons, then waits for the screen to close.</summary>
        private void CloseWith(string button)
        {
            DeviceEvents.Handle("click " + Option + button);
            Assert.True(EngineLoop.RunUntil(() => !screens.IsScreenLoaded(EScreen.Option), 100));
        }

        [Fact]
        public void PauseStopsTimeUnderTheMenu_ItsOptionsOpenOverIt_PauseAgainResumes()
        {
            StartGame();
            phases.TogglePauseMenu();
            Assert.True(EngineLoop.RunUntil(() => screens.IsShown(EScreen.PauseMenu), 100));
            Assert.Equal(0f, Time.timeScale);
            Assert.True(phases.IsPaused);

            DeviceEvents.Handle("click Screens/PauseMenu(Clone)/Menu/Options");
            Assert.True(EngineLoop.RunUntil(() => screens.IsShown(EScreen.Option), 100));
            CloseWith("Back");
            Assert.True(screens.IsShown(EScreen.PauseMenu));

            DeviceEvents.Handle("key Escape");
            Assert.True(EngineLoop.RunUntil(() => !screens.IsScreenLoaded(EScreen.PauseMenu), 100));
            Assert.Equal(1f, Time.timeScale);
            Assert.False(phases.IsPaused);
        }
    }
}
