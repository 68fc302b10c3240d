/*
 * Drives a screen module built from an inline bundle through its states, a popup, a language font
 * switch, and a hide that arrives during a load. The constructor signs in, stores the bundle and
 * starts the engine. Each test then registers its modules and wraps the module's calls in Run
 * before checking their effect.
 */
using Core.Enum;
using Core.Interface;
using Modules.Save;
using Modules.Screen;
using TMPro;
using UnityEngine;
using Xunit;

namespace Tests.Screen
{
    public class ScreenModuleTests : TestGame
    {
        /// <summary>
        /// Each of the two states shows one screen, and MainMenu is the base state. TwoButtonPopup
        /// belongs to no state. The popup's text starts on the asset named Default and carries a
        /// FontSwitcher, and Fonts maps French to the asset named French.
        /// </summary>
        private const string Bundle = @"{""$bundle"": {
  ""ScreenModuleConfig"": {""$type"": ""ScreenModuleConfig"", ""baseState"": ""MainMenu"", ""permanentScreens"": [],
    ""fontSwitchingConfig"": ""Fonts"",
    ""screens"": [
      {""screen"": ""MainMenu"", ""prefab"": {""assetBundle"": ""screens"", ""assetName"": ""MainMenu""}},
      {""screen"": ""GameLoading"", ""prefab"": {""assetBundle"": ""screens"", ""assetName"": ""GameLoading""}},
      {""screen"": ""TwoButtonPopup"", ""prefab"": {""assetBundle"": ""screens"", ""assetName"": ""TwoButtonPopup""}}],
    ""states"": [
      {""state"": ""MainMenu"", ""screens"": [""MainMenu""]},
      {""state"": ""GameLoading"", ""screens"": [""GameLoading""]}]},
  ""SaveModuleConfig"": {""$type"": ""SaveModuleConfig""},
  ""Fonts"": {""$type"": ""FontSwitchingConfig"", ""fontConfigs"": [{""defaultFontName"": ""Default"",
    ""overrides"": [{""language"": ""French"", ""fontAssetPath"": {""assetBundle"": ""screens"", ""assetName"": ""FrenchFont""}, ""fontMaterials"": []}]}]},
  ""DefaultFont"": {""$type"": ""TMP_FontAsset"", ""name"": ""Default""},
  ""FrenchFont"": {""$type"": ""TMP_FontAsset"", ""name"": ""French""},
  ""MainMenu"": {""$type"": ""GameObject"", ""name"": ""MainMenu"",
    ""components"": [{""$type"": ""MainMenuScreen"", ""mainMenuPanel"": {""$ref"": ""Panel""}}],
    ""children"": [{""name"": ""Panel"", ""components"": [{""$type"": ""MainMenuPanel"",
      ""resumeButton"": {""$ref"": ""Panel""}, ""newGameButton"": {""$ref"": ""Panel""}, ""loadGameButton"": {""$ref"": ""Panel""}, ""optionsButton"": {""$ref"": ""Panel""}},
      {""$type"": ""Button""}]}]},
  ""GameLoading"": {""$type"": ""GameObject"", ""name"": ""GameLoading"", ""components"": [{""$type"": ""GameLoadingScreen""}]},
  ""TwoButtonPopup"": {""$type"": ""GameObject"", ""name"": ""TwoButtonPopup"",
    ""components"": [{""$type"": ""TwoButtonsPopup"", ""description"": {""$ref"": ""Text""}, ""firstChoice"": {""$ref"": ""Text""}, ""secondChoice"": {""$ref"": ""Text""}}],
    ""children"": [{""name"": ""Text"", ""components"": [
      {""$type"": ""TextMeshProUGUI"", ""font"": ""DefaultFont"", ""fontMaterial"": {""$type"": ""Material"", ""name"": ""DefaultMaterial""}},
      {""$type"": ""FontSwitcher""}]}]}
}}";

        /// <summary>
        /// Every prefab in the bundle names the asset bundle screens, which is the same name passed
        /// to the base class.
        /// </summary>
        public ScreenModuleTests() : base("screens")
        {
            SignIn();
            WriteLocalCopy(Bundle);
            StartEngine();
        }

        [Fact]
        public void StatesAndPopupsShowTheirScreensAndLanguageChangesReachTheListeners()
        {
            // The save module is added and its save loaded or initialized before the screen module
            // is created; the second test adds no save module.
            var saveModule = new SaveModule(Asset("SaveModuleConfig"));
            Add<ISaveModule>(saveModule);
            saveModule.LoadGameSaveOrInit();
            IScreenModule screenModule = Add<IScreenModule>(new ScreenModule(Asset("ScreenModuleConfig")));

            // InitBaseState enters the config's baseState, MainMenu, which shows and activates its
            // single screen.
            Run(screenModule.InitBaseState());
            Assert.Equal(EScreenState.MainMenu, screenModule.CurrentState);
            Assert.True(screenModule.IsShown(EScreen.MainMenu));
            Assert.True(screenModule.GetScreen<MainMenuScreen>(EScreen.MainMenu).GameObject.activeSelf);

            // The popup belongs to no state, so it is shown by screen rather than by state; its
            // callback ignores the chosen button.
            Run(screenModule.ShowScreen(EScreen.TwoButtonPopup, new TwoButtonsPopupInfo(i => { }, "Popup", "Yes", "No")));
            Assert.True(screenModule.IsShown(EScreen.TwoButtonPopup));
            var popup = screenModule.GetScreen<TwoButtonsPopup>(EScreen.TwoButtonPopup);
            var text = popup.GetComponentInChildren<TextMeshProUGUI>();
            // The bundle's DefaultFont asset is named Default, so this checks the text before any
            // switch.
            Assert.Equal("Default", text.font.name);

            // As the options screen does: fonts first, then the language, then the listeners.
            Run(screenModule.FontSwitchingSystem.SwitchLanguageFonts("French"));
            screenModule.NotifyLanguageChanged();
            // After the switch, the text holds the French override's asset, which is named French.
            Assert.Equal("French", text.font.name);

            // Hiding deactivates the popup's object, while the instance taken from GetScreen stays
            // reachable.
            Run(screenModule.HideScreen(EScreen.TwoButtonPopup));
            Assert.False(screenModule.IsShown(EScreen.TwoButtonPopup));
            Assert.False(popup.gameObject.activeSelf);

            // Entering GameLoading replaces MainMenu, since each state lists only its own screen.
            Run(screenModule.EnterState(EScreenState.GameLoading));
            Assert.True(screenModule.IsShown(EScreen.GameLoading));
            Assert.False(screenModule.IsShown(EScreen.MainMenu));

            // This goes back to MainMenu, the state before GameLoading, showing it again and
            // hiding GameLoading.
            Run(screenModule.ReturnToPreviousState());
            Assert.Equal(EScreenState.MainMenu, screenModule.CurrentState);
            Assert.True(screenModule.IsShown(EScreen.MainMenu));
            Assert.False(screenModule.IsShown(EScreen.GameLoading));
        }

        [Fact]
        public void AHideRequestedWhileTheScreenLoadsCancelsItsShow()
        {
            IScreenModule screenModule = Add<IScreenModule>(new ScreenModule(Asset("ScreenModuleConfig")));

            // ShowScreen is called without Run, so its load has only begun and the hide below
            // arrives while it is pending.
            screenModule.ShowScreen(EScreen.GameLoading);
            Assert.False(screenModule.IsScreenLoaded(EScreen.GameLoading));
            screenModule.HideScreen(EScreen.GameLoading);

            // Up to 100 frames let the load finish, and two more frames pass before checking that
            // the screen is not shown.
            Assert.True(EngineLoop.RunUntil(() => screenModule.IsScreenLoaded(EScreen.GameLoading), 100));
            EngineLoop.RunFrames(2);
            Assert.False(screenModule.IsShown(EScreen.GameLoading));
        }
    }
}
