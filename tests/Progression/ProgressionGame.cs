using System;
using System.Collections.Generic;
using Core.Interface;
using Modules.Entity;
using Modules.Save;
using Modules.Screen;
using Modules.Tutorial;
using UnityEngine;

namespace Tests.Progression
{
    /// <summary>
    /// A game with a selected slot, over one local bundle: the save, screen, entity and tutorial
    /// modules (with the save spinner loaded, as every save shows it), then the test's modules,
    /// added in AddModules. Restart quits and starts the game again over the same save folder, as
    /// a new session does.
    /// </summary>
    public abstract class ProgressionGame : TestGame
    {
        /// <summary>
        /// The assets every game here needs; a test's bundle adds its own after these.
        /// </summary>
        private const string BaseAssets = @"
  ""SaveModuleConfig"": {""$type"": ""SaveModuleConfig"", ""rateGameConfig"": ""RateGameConfig""},
  ""RateGameConfig"": {""$type"": ""RateGameConfig"", ""rateAppUrl"": ""https://store.example/app/[STEAM_APP_ID]/review"", ""steamAppID"": ""4242""},
  " + SaveSpinnerAsset + @"
  ""TutorialModuleConfig"": {""$type"": ""TutorialModuleConfig""},
  ""EntityModuleConfig"": {""$type"": ""EntityModuleConfig"", ""monsterConfigs"": [], ""entityDatabase"": {""assetBundle"": ""game"", ""assetName"": ""Entities""},
    ""heroConfigs"": [{""$type"": ""HeroConfigEntry"", ""heroId"": {""id"": ""ArtusCimber""}, ""hero"": ""ArtusCimber"", ""unlockedByDefault"": true, ""heroSpells"": ""NoSpells""},
      {""$type"": ""HeroConfigEntry"", ""heroId"": {""id"": ""Asharra""}, ""hero"": ""Asharra"", ""heroSpells"": ""NoSpells""},
      {""$type"": ""HeroConfigEntry"", ""heroId"": {""id"": ""Birdsong""}, ""hero"": ""Birdsong"", ""heroSpells"": ""NoSpells""},
      {""$type"": ""HeroConfigEntry"", ""heroId"": {""id"": ""Dragonbait""}, ""hero"": ""Dragonbait"", ""unlockedByDefault"": true, ""heroSpells"": ""NoSpells""}]},
  " + NoSpellsAsset + @"
";

        private readonly List<Type> registeredOnly = new List<Type>();

        /// <param name="assets">The test's own assets, as entries of the bundle's object.</param>
        /// <param name="entities">The entity database's entries.</param>
        protected ProgressionGame(string assets, string entities = "[]") : base("game")
        {
            SignIn();
            LinkShippedResources();
            WriteLocalCopy("{\"$bundle\": {" + BaseAssets + "\"Entities\": {\"$type\": \"EntityDatabase\", \"database\": " + entities + "}," + assets + "}}");
        }

        /// <summary>
        /// Adds (or only registers) the test's modules, after the base ones; called each session.
        /// </summary>
        protected abstract void AddModules();

        protected ISaveModule Save => GameEngine.Module<ISaveModule>();

        protected IScreenModule Screens => GameEngine.Module<IScreenModule>();

        /// <summary>
        /// Builds the engine and its modules, loads the game save and selects slot 0, made on the
        /// first session.
        /// </summary>
        protected void Start()
        {
            StartEngine();
            SaveModule save = Add<ISaveModule>(new SaveModule(Asset("SaveModuleConfig"))) as SaveModule;
            Add<IScreenModule>(new ScreenModule(Asset("ScreenModuleConfig")));
            Run(Screens.LoadScreen(Core.Enum.EScreen.SaveSpinner));
            Add<IEntityModule>(new EntityModule(Asset("EntityModuleConfig")));
            Add<ITutorialModule>(new TutorialModule(Asset("TutorialModuleConfig")));
            AddModules();

            SelectNewSlot(save);
        }

        /// <summary>Registers a module that is only looked up, never started.</summary>
        protected void RegisterOnly<TInterface>(IBaseModule module)
        {
            Register<TInterface>(module);
            registeredOnly.Add(typeof(TInterface));
        }

        /// <summary>
        /// Destroys the game's objects, whose OnDestroy still finds the modules, then disposes the
        /// started modules while those they unhook from are still registered.
        /// </summary>
        private void DisposeModules()
        {
            EngineLoop.Reset();
            foreach (var pair in Modules)
            {
                if (!registeredOnly.Contains(pair.Key))
                    pair.Value.Dispose();
            }
            Modules.Clear();
        }

        public override void Dispose()
        {
            DisposeModules();
            base.Dispose();
        }

        /// <summary>
        /// Quits the game (its started modules disposed, its bundles unloaded) and starts it again.
        /// </summary>
        protected void Restart()
        {
            DisposeModules();
            GameEngine.AssetBundleModule.Dispose();
            ForgetEntityModule();
            Start();
        }
    }
}
