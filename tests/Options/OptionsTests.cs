using System.IO;
using System.Runtime.CompilerServices;
using Core.DataTypes;
using Core.Enum;
using Core.Interface;
using I2.Loc;
using Modules.Achievement;
using Modules.AlbeTiaInput;
using Modules.Armory;
using Modules.Board;
using Modules.Cheat;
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
    /// The options screen opened from the main menu or the pause menu as the game opens them, and
    /// the cheat panel, over one bundle holding the configs of the modules they read and their
    /// prefabs; a Steam user is signed in and the term table is the shipped one.
    /// </summary>
    public class OptionsTests : TestGame
    {
        private const string Option = "Screens/Option(Clone)/";
        private static readonly GenericId Explorer = new GenericId("ExplorerPack");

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
  ""CheatModuleConfig"": {""$type"": ""CheatModuleConfig"", ""cheatPanelPrefab"": ""CheatPanel""},
  ""CheatPanel"": {""$type"": ""GameObject"", ""name"": ""CheatPanel"",
    ""components"": [{""$type"": ""Canvas""}, {""$type"": ""CheatViewPanel"", ""category"": {""$ref"": ""Category""}, ""cheatContentCallMethodPrefab"": ""CheatRow"", ""cheatContent"": {""$ref"": ""Content""}}],
    ""children"": [{""name"": ""Category"", ""components"": [{""$type"": ""TextMeshProUGUI""}]}, {""name"": ""Content"", ""components"": [{""$type"": ""RectTransform""}]},
      {""name"": ""Next"", ""components"": [{""$type"": ""Button"", ""onClick"": {""m_PersistentCalls"": [{""m_Target"": {""$ref"": """", ""$component"": ""CheatViewPanel""}, ""m_MethodName"": ""SwitchCategory"", ""m_Mode"": ""Int"", ""m_IntArgument"": 1}]}}]}]},
  ""AchievementModuleConfig"": {""$type"": ""AchievementModuleConfig""},
  ""CheatRow"": {""$type"": ""GameObject"", ""name"": ""CheatRow"", ""components"": [{""$type"": ""RectTransform""}, {""$type"": ""TextMeshProUGUI""},
    {""$type"": ""CheatCallMethodContent"", ""cheatNameText"": {""$ref"": """"}},
    {""$type"": ""Button"", ""onClick"": {""m_PersistentCalls"": [{""m_Target"": {""$ref"": """", ""$component"": ""CheatCallMethodContent""}, ""m_MethodName"": ""ActivateCheat""}]}}]},
  ""ScreenModuleConfig"": {""$type"": ""ScreenModuleConfig"", ""baseState"": ""MainMenu"", ""permanentScreens"": [], ""fontSwitchingConfig"": ""Fonts"",
    ""screens"": [{""screen"": ""MainMenu"", ""prefab"": {""assetBundle"": ""screens"", ""assetName"": ""MainMenu""}},
      {""screen"": ""PauseMenu"", ""prefab"": {""assetBundle"": ""screens"", ""assetName"": ""PauseMenu""}},
      {""screen"": ""Option"", ""prefab"": {""assetBundle"": ""screens"", ""assetName"": ""Option""}}],
    ""states"": [{""state"": ""MainMenu"", ""screens"": [""MainMenu""]}]},
  ""Fonts"": {""$type"": ""FontSwitchingConfig"", ""fontConfigs"": [{""defaultFontName"": ""Default"",
    ""overrides"": [{""language"": ""French"", ""fontAssetPath"": {""assetBundle"": ""screens"", ""assetName"": ""FrenchFont""}, ""fontMaterials"": []}]}]},
  ""DefaultFont"": {""$type"": ""TMP_FontAsset"", ""name"": ""Default""},
  ""FrenchFont"": {""$type"": ""TMP_FontAsset"", ""name"": ""French""},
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
        ""heroPackPanel"": {""$ref"": ""Packs""}, ""controlsPanel"": {""$ref"": ""Controls""}, ""termOfUsesPanel"": {""$ref"": ""Terms""}, ""versionTxt"": {""$ref"": ""Version""}}],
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
      {""name"": ""Packs"", ""components"": [{""$type"": ""HeroPackPanel"", ""deactivatedColor"": [0.5, 0.5, 0.5, 1], ""heroPackBonus"": [
        {""layout"": {""$ref"": ""Packs/Explorer""}, ""label"": {""$ref"": ""Packs/Explorer""}, ""checkmark"": {""$ref"": ""Packs/Explorer""}, ""toggle"": {""$ref"": ""Packs/Explorer""}, ""packId"": {""id"": ""ExplorerPack""}},
        {""layout"": {""$ref"": ""Packs/Warrior""}, ""label"": {""$ref"": ""Packs/Warrior""}, ""checkmark"": {""$ref"": ""Packs/Warrior""}, ""toggle"": {""$ref"": ""Packs/Warrior""}, ""packId"": {""id"": ""WarriorPack""}}]}],
       ""children"": [
        {""name"": ""Explorer"", ""components"": [{""$type"": ""TextMeshProUGUI"", ""text"": ""Explorer""}, {""$type"": ""Image""}, {""$type"": ""Toggle"",
          ""m_OnValueChanged"": {""m_PersistentCalls"": [{""m_Target"": {""$ref"": ""Packs"", ""$component"": ""HeroPackPanel""}, ""m_MethodName"": ""TogglePackActivation"", ""m_Mode"": ""Int"", ""m_IntArgument"": 0}]}}]},
        {""name"": ""Warrior"", ""components"": [{""$type"": ""TextMeshProUGUI"", ""text"": ""Warrior""}, {""$type"": ""Image""}, {""$type"": ""Toggle"",
          ""m_OnValueChanged"": {""m_PersistentCalls"": [{""m_Target"": {""$ref"": ""Packs"", ""$component"": ""HeroPackPanel""}, ""m_MethodName"": ""TogglePackActivation"", ""m_Mode"": ""Int"", ""m_IntArgument"": 1}]}}]}]},
      {""name"": ""Controls"", ""components"": [{""$type"": ""ControlsPanel"", ""qwerty"": {""$ref"": ""Controls/Qwerty""}, ""azerty"": {""$ref"": ""Controls/Azerty""},
        ""leftArrow"": {""$ref"": ""Controls/Left""}, ""rightArrow"": {""$ref"": ""Controls/Right""}, ""cameraViewShortcut"": {""$ref"": ""Controls/View""}, ""cameraMoveShortcut"": {""$ref"": ""Controls/Move""}}],
       ""children"": [
        {""name"": ""Left"", ""components"": [{""$type"": ""Button"", ""onClick"": {""m_PersistentCalls"": [{""m_Target"": {""$ref"": ""Controls"", ""$component"": ""ControlsPanel""}, ""m_MethodName"": ""OnLeftArrowClick""}]}}]},
        {""name"": ""Right"", ""components"": [{""$type"": ""Button"", ""onClick"": {""m_PersistentCalls"": [{""m_Target"": {""$ref"": ""Controls"", ""$component"": ""ControlsPanel""}, ""m_MethodName"": ""OnRightArrowClick""}]}}]},
        {""name"": ""Qwerty"", ""components"": [{""$type"": ""Text"", ""text"": ""QWERTY""}]},
        {""name"": ""Azerty"", ""components"": [{""$type"": ""Text"", ""text"": ""AZERTY""}]},
        {""name"": ""View"", ""components"": [{""$type"": ""Text""}, {""$type"": ""Localize""}]},
        {""name"": ""Move"", ""components"": [{""$type"": ""Text""}, {""$type"": ""Localize""}]}]},
      {""name"": ""Version"", ""components"": [{""$type"": ""TextMeshProUGUI"", ""font"": ""DefaultFont"", ""fontMaterial"": {""$type"": ""Material"", ""name"": ""DefaultMaterial""}}, {""$type"": ""FontSwitcher""}]},
      {""name"": ""Apply"", ""components"": [{""$type"": ""Text""}, {""$type"": ""Localize"", ""mTerm"": ""OptionsScreen/Apply_ID""}]},
      {""name"": ""TermsOfUse"", ""components"": [{""$type"": ""Button"", ""onClick"": {""m_PersistentCalls"": [{""m_Target"": {""$ref"": """", ""$component"": ""OptionScreen""}, ""m_MethodName"": ""TermOfUseClick""}]}}]},
      {""name"": ""Back"", ""components"": [{""$type"": ""ButtonSfx""}, {""$type"": ""Button"", ""onClick"": {""m_PersistentCalls"": [{""m_Target"": {""$ref"": """", ""$component"": ""OptionScreen""}, ""m_MethodName"": ""OnBackClick""}]}}]},
      {""name"": ""Confirm"", ""components"": [{""$type"": ""Button"", ""onClick"": {""m_PersistentCalls"": [{""m_Target"": {""$ref"": """", ""$component"": ""OptionScreen""}, ""m_MethodName"": ""OnConfirmClick""}]}}]},
      {""name"": ""Terms"", ""components"": [{""$type"": ""Animator"", ""runtimeAnimatorController"": ""ScreenAnimator""}, {""$type"": ""TriggerAnimationEvent""},
        {""$type"": ""TermOfUsesPanel"", ""animator"": {""$ref"": ""Terms""}, ""animationEvent"": {""$ref"": ""Terms""}}]}]}
}}";

        private SaveModule save;
        private ScreenModule screens;
        private ISoundModule sound;
        private IInputModule input;
        private IInventoryModule inventory;
        private IGamePhasesModule phases;

        public OptionsTests() : base("screens")
        {
            SignIn();
            Directory.CreateSymbolicLink(Path.Combine(Root, "Assets", "Resources"), ShippedResources());
        }

        public override void Dispose()
        {
            LocalizationManager.CurrentLanguage = "English";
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

            save = new SaveModule(Asset("SaveModuleConfig"));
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
            sound = soundModule;
            inventory = inventoryModule;
            input = inputModule;
            phases = gamePhasesModule;

            save.LoadGameSaveOrInit();
            save.SaveGameSave();
            sound.InitializeFromSaveGame(save.GameSave.SettingsSave);
            Run(screens.InitBaseState());
        }

        /// <summary>Starts the game and clicks the main menu's options button.</summary>
        private void OpenOptions()
        {
            StartGame();
            DeviceEvents.Handle("click Screens/MainMenu(Clone)/Panel/Options");
            Assert.True(EngineLoop.RunUntil(() => screens.IsShown(EScreen.Option), 100));
        }

        /// <summary>Clicks one of the options screen's buttons, then waits for the screen to close.</summary>
        private void CloseWith(string button)
        {
            DeviceEvents.Handle("click " + Option + button);
            Assert.True(EngineLoop.RunUntil(() => !screens.IsScreenLoaded(EScreen.Option), 100));
        }

        private static T Find<T>(string path) where T : Component
        {
            return GameObject.Find(Option + path).GetComponent<T>();
        }

        private static void Drag(string slider, float value)
        {
            Find<Slider>(slider).value = value;
            ExecuteEvents.Execute<IEndDragHandler>(GameObject.Find(Option + slider), new PointerEventData(EventSystem.current), (handler, data) => handler.OnEndDrag((PointerEventData)data));
        }

        private bool KeyMovesTheCamera(KeyCode key)
        {
            DeviceEvents.Handle("key " + key);
            EngineLoop.RunFrame();
            return input.IsInputUsed(InputRef.MoveCameraUp);
        }

        /// <summary>Clicks the cheat panel's row of that name.</summary>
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
        public void BackKeepsTheNewVolumesAndRollsBackQualityAndLayout()
        {
            OpenOptions();
            Assert.Equal("100", Find<TextMeshProUGUI>("Audio/Music").text);
            Assert.EndsWith("[r.0]", Find<TextMeshProUGUI>("Version").text);
            DeviceEvents.Handle("click " + Option + "TermsOfUse");
            EngineLoop.RunFrames(15);
            Assert.True(Find<Animator>("Terms").GetCurrentAnimatorStateInfo(0).IsName("Idle"));

            Find<Slider>("Audio/Music").value = 40;
            Find<Slider>("Audio/Sfx").value = 50;
            Find<Slider>("Video/Preset").value = 1;
            DeviceEvents.Handle("click " + Option + "Controls/Right");
            Assert.Equal(40, sound.GetVolumeModifier(ESoundType.Music));
            Assert.Contains("Music \"40\"", DeviceEvents.Screen());
            Assert.Equal(1, QualitySettings.GetQualityLevel());
            Assert.Equal("Low", Find<Text>("Video/Preset").text);
            Assert.True(KeyMovesTheCamera(KeyCode.Z));

            CloseWith("Back");
            Assert.Equal(0.5f, GameObject.Find("SFX_Button_Click").GetComponent<AudioSource>().volume);
            save.LoadGameSaveOrInit();
            Assert.Equal(40, save.GameSave.SettingsSave.MusicVolume);
            Assert.Equal(50, save.GameSave.SettingsSave.SfxVolume);
            Assert.Equal(100, save.GameSave.SettingsSave.AmbianceVolume);
            Assert.Equal(3, QualitySettings.GetQualityLevel());
            Assert.True(KeyMovesTheCamera(KeyCode.W));
            Assert.True(save.GameSave.SettingsSave.IsQwerty);
        }

        [Fact]
        public void ConfirmSavesTheAzertyLayoutAndTheBonusOfAnOwnedPack()
        {
            SteamManager.SetDlcOwned(new AppId_t(9001), true);
            OpenOptions();
            Assert.Null(GameObject.Find(Option + "Packs/Warrior"));
            Assert.Contains("Move camera: W A S D", DeviceEvents.Screen());

            DeviceEvents.Handle("click " + Option + "Packs/Explorer");
            DeviceEvents.Handle("click " + Option + "Controls/Right");
            Assert.Contains("Move camera: Z Q S D", DeviceEvents.Screen());
            Assert.False(inventory.PackSystem.IsPackBonusActive(Explorer));

            CloseWith("Confirm");
            save.LoadGameSaveOrInit();
            Assert.True(inventory.PackSystem.IsPackBonusActive(Explorer));
            Assert.False(save.GameSave.SettingsSave.IsQwerty);
        }

        [Fact]
        public void ANewResolutionRevertsAfterFifteenSecondsUnlessKept_ConfirmHandsItToTheLauncher()
        {
            OpenOptions();
            Assert.Equal("1920x1080", Find<TextMeshProUGUI>("Video/Resolution").text);

            Drag("Video/Resolution", 0);
            Assert.Equal(1280, UnityEngine.Screen.width);
            Assert.Equal("Reverting in 15 seconds", Find<TextMeshProUGUI>("Video/ResolutionPopup/Popup").text);
            EngineLoop.RunFrames(14 * 30);
            Assert.Equal(1280, UnityEngine.Screen.width);
            EngineLoop.RunFrames(2 * 30);
            Assert.Equal(1920, UnityEngine.Screen.width);
            Assert.Equal("1920x1080", Find<TextMeshProUGUI>("Video/Resolution").text);
            Assert.Null(GameObject.Find(Option + "Video/ResolutionPopup/Popup"));

            Drag("Video/Resolution", 0);
            DeviceEvents.Handle("click " + Option + "Video/ResolutionPopup/Popup/Keep");
            Find<Slider>("Video/DisplayMode").value = 0;
            Assert.False(UnityEngine.Screen.fullScreen);
            Assert.Equal("Windowed", Find<Text>("Video/DisplayMode").text);
            EngineLoop.RunFrames(16 * 30);
            Assert.Equal(1280, UnityEngine.Screen.width);

            CloseWith("Confirm");
            Assert.Equal(1280, PlayerPrefs.GetInt(ResolutionUtil.SAVE_RESOLUTION_WIDTH));
            Assert.Equal(720, PlayerPrefs.GetInt(ResolutionUtil.SAVE_RESOLUTION_HEIGHT));
            Assert.Equal(0, PlayerPrefs.GetInt(ResolutionUtil.SAVE_RESOLUTION_FULLSCREEN));
        }

        [Fact]
        public void TheLanguageSliderSwitchesTheFontsThenTheLanguage_ConfirmSavesIt()
        {
            OpenOptions();
            Slider language = Find<Slider>("Video/Language");
            Assert.Equal(0, language.value);

            language.value = LocalizationManager.GetAllLanguages().IndexOf("French");
            Assert.False(language.interactable);
            Assert.True(EngineLoop.RunUntil(() => language.interactable, 100));
            Assert.Equal("French", LocalizationManager.CurrentLanguage);
            Assert.Equal("French", Find<TextMeshProUGUI>("Version").font.name);
            Assert.Equal("Appliquer", Find<Text>("Apply").text);

            CloseWith("Confirm");
            save.LoadGameSaveOrInit();
            Assert.Equal("French", save.GameSave.SettingsSave.Language);
        }

        [Fact]
        public void ANewKeyHeldByAnotherActionIsRefused_AFreeOneReplacesTheShortcut()
        {
            StartGame();
            string answer = null;
            GameEngine.CoroutineRunner(input.WaitForNewKey(InputRef.EndPhase, (free, key, action) => answer = free + " " + key + " " + action));
            DeviceEvents.Handle("key Escape");
            Assert.True(EngineLoop.RunUntil(() => answer != null, 5));
            Assert.Equal("False Escape Pause", answer);

            answer = null;
            GameEngine.CoroutineRunner(input.WaitForNewKey(InputRef.EndPhase, (free, key, action) => answer = free + " " + key + " " + action));
            DeviceEvents.Handle("key X");
            Assert.True(EngineLoop.RunUntil(() => answer != null, 5));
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

        [Fact]
        public void TheCheatPanelsCheatsApply_ItsNextCategoryResetsTheAchievements_CloseRemovesIt()
        {
            StartGame();
            var cheats = new CheatModule(Asset("CheatModuleConfig"));
            var achievements = new AchievementModule(Asset("AchievementModuleConfig"));
            Register<ICheatModule>(cheats);
            Register<IArmoryModule>(new ArmoryModule(new AssetPath()));
            Register<IAchievementModule>(achievements);
            Run(cheats.Initialize());
            Run(achievements.Initialize());
            save.GameSave.RateGameDone = true;
            SteamUserStats.SetAchievement("ACH_NATURAL_20");

            cheats.ToggleCheatPanel();
            EngineLoop.RunFrame();
            Assert.Contains("Category \"General\"", DeviceEvents.Screen());
            ClickCheat("SpeedMode");
            Assert.Equal(5f, Time.timeScale);
            ClickCheat("SpeedMode");
            Assert.Equal(1f, Time.timeScale);
            ClickCheat("Reset Rate game popup apparition");
            Assert.False(save.GameSave.RateGameDone);

            DeviceEvents.Handle("click CheatPanel(Clone)/Next");
            EngineLoop.RunFrame();
            Assert.Contains("Category \"Achievements\"", DeviceEvents.Screen());
            ClickCheat("Reset All Achievements");
            bool achieved;
            SteamUserStats.GetAchievement("ACH_NATURAL_20", out achieved);
            Assert.False(achieved);
            DeviceEvents.Handle("click CheatPanel(Clone)/Next");
            EngineLoop.RunFrame();

            ClickCheat("Close Cheat Panel");
            EngineLoop.RunFrame();
            Assert.Null(GameObject.Find("CheatPanel(Clone)"));
        }
    }
}
