using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Core.Config;
using Core.Enum;
using Core.Interface;
using Modules.Save;
using Modules.Screen;
using TMPro;
using Torrotor.Framework.AssetBundle;
using UnityEngine;

namespace Tests.Screen
{
    // Inside the namespace, so that Xunit.Assert wins over the game's own internal Assert.
    using Xunit;

    public class ScreenModuleTests : IDisposable
    {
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

        private readonly string folder = Path.Combine(Path.GetTempPath(), "screen-tests-" + Guid.NewGuid());
        private GameEngine engine;

        public ScreenModuleTests()
        {
            EngineLoop.Reset();
            Application.SetPersistentDataPath(folder);
            // The save folder is found beside the data folder once signed in to Steam.
            Application.SetDataPath(Path.Combine(folder, "Assets"));
            SteamManager.SignIn(76561198000000000, "Tester");
            string bundleFolder = Path.Combine(folder, "AssetBundles", "StandaloneLinux64");
            Directory.CreateDirectory(bundleFolder);
            File.WriteAllText(Path.Combine(bundleFolder, "screens"), Bundle);

            // The engine gets its bundles and modules as its Initialize gives them after the Steam
            // check; the bundle is already in the local copy.
            engine = new GameEngine();
            typeof(GameEngine).GetProperty("AssetBundleModule").SetValue(null, new AssetBundleModule(a => GameEngine.CoroutineRunner(a), new ServerUrl("file://" + folder), new AssetBundleVersion(new Core.GameVersion("1.0"))));
        }

        public void Dispose()
        {
            engine.Dispose();
            SteamManager.SignOut();
            EngineLoop.Reset();
            Directory.Delete(folder, true);
        }

        private T AddModule<TInterface, T>(T module) where T : IBaseModule
        {
            var modules = (Dictionary<Type, IBaseModule>)typeof(GameEngine).GetField("modules", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            modules.Add(typeof(TInterface), module);
            Wait(module.Initialize());
            return module;
        }

        private void Wait(Coroutine routine)
        {
            bool done = false;
            GameEngine.CoroutineRunner(WaitFor(routine, () => done = true));
            Assert.True(EngineLoop.RunUntil(() => done, 100));
        }

        private static System.Collections.IEnumerator WaitFor(Coroutine routine, Action onDone)
        {
            yield return routine;
            onDone();
        }

        private static AssetPath AssetAt(string asset)
        {
            return JsonUtility.FromJson<AssetPath>("{\"assetBundle\": \"screens\", \"assetName\": \"" + asset + "\"}");
        }

        [Fact]
        public void StatesAndPopupsShowTheirScreensAndLanguageChangesReachTheListeners()
        {
            var saveModule = AddModule<ISaveModule, SaveModule>(new SaveModule(AssetAt("SaveModuleConfig")));
            saveModule.LoadGameSaveOrInit();
            var screenModule = AddModule<IScreenModule, ScreenModule>(new ScreenModule(AssetAt("ScreenModuleConfig")));

            Wait(screenModule.InitBaseState());
            Assert.Equal(EScreenState.MainMenu, screenModule.CurrentState);
            Assert.True(screenModule.IsShown(EScreen.MainMenu));
            Assert.True(screenModule.GetScreen<MainMenuScreen>(EScreen.MainMenu).GameObject.activeSelf);

            Wait(screenModule.ShowScreen(EScreen.TwoButtonPopup, new TwoButtonsPopupInfo(i => { }, "Popup", "Yes", "No")));
            Assert.True(screenModule.IsShown(EScreen.TwoButtonPopup));
            var popup = screenModule.GetScreen<TwoButtonsPopup>(EScreen.TwoButtonPopup);
            var text = popup.GetComponentInChildren<TextMeshProUGUI>();
            Assert.Equal("Default", text.font.name);

            // As the options screen does: fonts first, then the language, then the listeners.
            Wait(GameEngine.CoroutineRunner(screenModule.FontSwitchingSystem.SwitchLanguageFonts("French")));
            screenModule.NotifyLanguageChanged();
            Assert.Equal("French", text.font.name);

            Wait(screenModule.HideScreen(EScreen.TwoButtonPopup));
            Assert.False(screenModule.IsShown(EScreen.TwoButtonPopup));
            Assert.False(popup.gameObject.activeSelf);

            Wait(screenModule.EnterState(EScreenState.GameLoading));
            Assert.True(screenModule.IsShown(EScreen.GameLoading));
            Assert.False(screenModule.IsShown(EScreen.MainMenu));

            Wait(screenModule.ReturnToPreviousState());
            Assert.Equal(EScreenState.MainMenu, screenModule.CurrentState);
            Assert.True(screenModule.IsShown(EScreen.MainMenu));
            Assert.False(screenModule.IsShown(EScreen.GameLoading));
        }

        [Fact]
        public void AHideRequestedWhileTheScreenLoadsCancelsItsShow()
        {
            var screenModule = AddModule<IScreenModule, ScreenModule>(new ScreenModule(AssetAt("ScreenModuleConfig")));

            screenModule.ShowScreen(EScreen.GameLoading);
            Assert.False(screenModule.IsScreenLoaded(EScreen.GameLoading));
            screenModule.HideScreen(EScreen.GameLoading);

            Assert.True(EngineLoop.RunUntil(() => screenModule.IsScreenLoaded(EScreen.GameLoading), 100));
            EngineLoop.RunFrames(2);
            Assert.False(screenModule.IsShown(EScreen.GameLoading));
        }
    }
}
