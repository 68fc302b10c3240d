/*
 * Owns a persistent "GameEngine" GameObject, whose CoroutineComponent runs engine coroutines, and
 * a static registry of game modules keyed by interface type. Initialize starts a coroutine that
 * prepares asset bundles, checks Steam, builds the modules from the GameConfig resource and
 * initializes them one after another. It then applies saved settings and enters the main menu once
 * the loading screen has hidden. Other code reaches modules through the static Module<T>, which
 * only works after registration has run. Dispose disposes every registered module and then the
 * asset bundle module.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using Torrotor.Framework.AssetBundle;
using Torrotor.Framework.Diagnostics;
using Core.Config;
using Core.Interface;
using I2.Loc;
using Modules.Base;
using Modules.Board;
using Modules.Cheat;
using Modules.Database;
using Modules.Encounter;
using Modules.Entity;
using Modules.GameSession;
using Modules.GamePhases;
using Modules.Inventory;
using Modules.Progression;
using Modules.Reward;
using Modules.Save;
using Modules.Screen;
using Modules.Sound;
using Modules.Tutorial;
using Modules.Vfx;
using RedShellUnity;
using Steamworks;
using UnityEngine;
using Debug = UnityEngine.Debug;
using Modules.Ambience;
using Modules.AlbeTiaInput;
using Core;
using Modules.Achievement;
using Modules.Camera;
using Modules.Icons;
using Modules.Armory;

internal sealed class GameEngine : IDisposable
{
    /// <summary>
    /// Static, so AddComponent and the coroutine helpers target this single persistent object from
    /// anywhere.
    /// </summary>
    private static GameObject gameEngineGO;
    /// <summary>
    /// Keyed by the interface type, not the concrete class. Module&lt;ISaveModule&gt;() finds the
    /// save module, but Module&lt;SaveModule&gt;() throws KeyNotFoundException.
    /// </summary>
    private static Dictionary<Type, IBaseModule> modules;

    /// <summary>
    /// Writes only static state. Constructing a second engine replaces the GameObject reference and
    /// starts an empty registry.
    /// </summary>
    public GameEngine()
    {
        gameEngineGO = new GameObject("GameEngine");
        UnityEngine.Object.DontDestroyOnLoad(gameEngineGO);

        var coroutineComponent = gameEngineGO.AddComponent<CoroutineComponent>();
        // These wrap the component's StartCoroutine and StopCoroutine so plain classes can run
        // coroutines on the persistent object.
        CoroutineRunner = new CoroutineRunner(coroutineComponent.StartCoroutine);
        CoroutineStopper = new CoroutineStopper(coroutineComponent.StopCoroutine);
        modules = new Dictionary<Type, IBaseModule>();
    }

    /// <summary>
    /// Stays default, converting to a null string, until Initialize_Internal runs. GameVersionText
    /// polls for that.
    /// </summary>
    public static GameVersion Version { get; private set; }
    private ILoadingScreen LoadingScreenHandle { get; set; }

    public static IAssetBundleModule AssetBundleModule { get; private set; }
    public static AssetBundleVersion AssetbundleVersion { get; private set; }
    public static CoroutineRunner CoroutineRunner { get; private set; }

    public static CoroutineStopper CoroutineStopper { get; private set; }

    public void Dispose()
    {
        // The runner is cleared before modules are disposed, so it is already null while their
        // Dispose runs.
        CoroutineRunner = null;

        foreach (var module in modules.Values)
        {
            module.Dispose();
        }

        if (AssetBundleModule != null)
        {
            AssetBundleModule.Dispose();
            AssetBundleModule = null;
        }
    }

    public static T AddComponent<T>() where T : Component => gameEngineGO.AddComponent<T>();

    /// <summary>
    /// Throws KeyNotFoundException for any type not registered, including every lookup made before
    /// Initialize_Internal reaches registration.
    /// </summary>
    public static T Module<T>() where T : IBaseModule
    {
        return (T)modules[typeof(T)];
    }

    /// <summary>
    /// Returns the Coroutine so the caller can yield on the whole initialization, as GameLauncher
    /// does.
    /// </summary>
    public Coroutine Initialize(IConfig engineConfig, ILoadingScreen loadingScreenHandle)
    {
        LoadingScreenHandle = loadingScreenHandle;
        return CoroutineRunner.Invoke(Initialize_Internal(engineConfig));
    }

    private IEnumerator Initialize_Internal(IConfig engineConfig)
    {
        Version = engineConfig.Version;
        AssetbundleVersion = engineConfig.AssetBundleVersion;

        var gameConfig = Resources.Load<GameConfig>("GameConfig");

        // Asset bundle coroutines are started through CoroutineRunner, on the engine's persistent
        // GameObject.
        AssetBundleModule = new AssetBundleModule((a) => CoroutineRunner.Invoke(a), engineConfig.AssetBundleSource, AssetbundleVersion);

        // Asset bundles must finish initializing before the spinner shows and before any module is
        // built.
        yield return AssetBundleModule.Initialize();

        LoadingScreenHandle.ShowSpinner();

        DeleteSteamAppID();

        // Outside the editor, a missing Steam connection ends the coroutine here: no module is
        // registered and the loading screen is never hidden. In the editor, startup continues
        // without RedShell.
        if (SteamManager.Initialized)
        {
            Debug.Log("SteamManager is initialized");
            InitRedShellPlugin(gameConfig.RedShellApiKey);
        }
        else
        {
            Debug.LogError("SteamManager is not initialized, Open Steam");
            if (!Application.isEditor)
            {
                yield break;
            }
        }

        // Each module is added under its interface type. Adding the same key twice would throw
        // ArgumentException.
        var saveModule = new SaveModule(gameConfig.SaveModuleConfig);
        modules.Add(typeof(ISaveModule), saveModule);

        var entityModule = new EntityModule(gameConfig.EntityModuleConfig);
        modules.Add(typeof(IEntityModule), entityModule);

        var progressionModule = new ProgressionModule(gameConfig.ProgressionModuleConfig);
        modules.Add(typeof(IProgressionModule), progressionModule);

        var databasesHolder = new DatabasesHolder(gameConfig.DatabasesHolderConfig);
        modules.Add(typeof(IDatabasesHolder), databasesHolder);

        var screenModule = new ScreenModule(gameConfig.ScreenModuleConfig);
        modules.Add(typeof(IScreenModule), screenModule);

        var cheatModule = new CheatModule(gameConfig.CheatModuleConfig);
        modules.Add(typeof(ICheatModule), cheatModule);

        var poolModule = new Modules.Pool.PoolModule();
        modules.Add(typeof(IPoolModule), poolModule);

        var soundModule = new SoundModule(gameConfig.SoundModuleConfig);
        modules.Add(typeof(ISoundModule), soundModule);

        var vfxModule = new VfxModule(gameConfig.VfxModuleConfig);
        modules.Add(typeof(IVfxModule), vfxModule);

        var boardModule = new BoardModule(gameConfig.BoardModuleConfig);
        modules.Add(typeof(IBoardModule), boardModule);

        var inventoryModule = new InventoryModule(gameConfig.InventoryModuleConfig);
        modules.Add(typeof(IInventoryModule), inventoryModule);

        var armoryModule = new ArmoryModule(gameConfig.ArmoryModuleConfig);
        modules.Add(typeof(IArmoryModule), armoryModule);

        var iconModule = new IconModule(gameConfig.IconModuleConfig);
        modules.Add(typeof(IIconModule), iconModule);

        var gameSessionModule = new GameSessionModule(gameConfig.GameSessionModuleConfig);
        modules.Add(typeof(IGameSessionModule), gameSessionModule);

        var gamePhasesModule = new GamePhasesModule(gameConfig.GamePhasesModuleConfig);
        modules.Add(typeof(IGamePhasesModule), gamePhasesModule);

        var cameraModule = new CameraModule(gameConfig.CameraModuleConfig);
        modules.Add(typeof(ICameraModule), cameraModule);

        var encounterModule = new EncounterModule(gameConfig.EncounterModuleConfig);
        modules.Add(typeof(IEncounterModule), encounterModule);

        var inputModule = new Modules.AlbeTiaInput.InputModule(gameConfig.InputModuleConfig, gameConfig.InputTranslationsModuleConfig);
        modules.Add(typeof(IInputModule), inputModule);

        var rewardModule = new RewardModule(gameConfig.RewardModuleConfig);
        modules.Add(typeof(IRewardModule), rewardModule);

        var achievementModule = new AchievementModule(gameConfig.AchievementModuleConfig);
        modules.Add(typeof(IAchievementModule), achievementModule);

        var ambienceModule = new AmbienceModule(gameConfig.AmbienceModuleConfig);
        modules.Add(typeof(IAmbienceModule), ambienceModule);

        var tutorialModule = new TutorialModule(gameConfig.TutorialModuleConfig);
        modules.Add(typeof(ITutorialModule), tutorialModule);

        // Each Initialize is yielded in turn, so one module finishes before the next starts.
        // Nothing after the loop runs until all are done.
        foreach (var module in modules)
        {
            yield return module.Value.Initialize();
        }

        // Loads the save or creates a fresh one, then writes it immediately.
        saveModule.LoadGameSaveOrInit();
        saveModule.SaveGameSave();

        var save = saveModule.GameSave.SettingsSave;

        soundModule.InitializeFromSaveGame(save);
        // The language is set before fonts are switched and listeners are notified, so both see
        // the new language.
        LocalizationManager.CurrentLanguage = save.Language;
        yield return screenModule.FontSwitchingSystem.SwitchLanguageFonts(LocalizationManager.CurrentLanguage);
        screenModule.NotifyLanguageChanged();
        GraphicsUtil.SetQualityLevel(save.GraphicPreset);
        inputModule.SwitchKeyboardQwertyAzerty(save.IsQwerty);
        // The base screen state is awaited before the loading screen starts hiding.
        yield return screenModule.InitBaseState();

        // The handle is released and the main menu entered only when the hide has finished.
        LoadingScreenHandle.Hide(() =>
        {
            LoadingScreenHandle = null;
            gameSessionModule.EnterMainMenu();
        });
    }

    /// <summary>
    /// Does nothing in the editor. Elsewhere it deletes steam_appid.txt from the working directory.
    /// A failed delete is swallowed, and if the file still exists afterwards the process is killed,
    /// so startup never continues with that file present.
    /// </summary>
    private void DeleteSteamAppID()
    {
        if (Application.isEditor)
        {
            return;
        }

        // Let's just make sure it is destroyed 
        const string FilePath = "steam_appid.txt";

        if (File.Exists(FilePath))
        {
            try
            {
                File.Delete(FilePath);
            }
            catch (Exception)
            {
                // Do nothing
            }

            // It still exists! AAAAAAAAH We destroy it.
            if (File.Exists(FilePath))
            {
                Process.GetCurrentProcess().Kill();
            }
        }
    }

    /// <summary>
    /// Turns on verbose logs, sets the key from GameConfig and, when Steam is up, uses the Steam ID
    /// as a decimal string for the user id before calling MarkConversion. It is only called after
    /// the caller has already confirmed SteamManager.Initialized.
    /// </summary>
    private void InitRedShellPlugin(string apikey)
    {
        RedShell.SetVerboseLogs(true);
        RedShell.SetApiKey(apikey);

        if (SteamManager.Initialized)
        {
            var steamID = SteamUser.GetSteamID().m_SteamID;
            RedShell.SetUserId(steamID.ToString());
        }

        RedShell.MarkConversion();
        Debug.Log("GameEngine: InitRedShellPlugin done.");
    }

    private void SetFrench()
    {
        LocalizationManager.CurrentLanguage = "French";
    }

    private void SetEnglish()
    {
        LocalizationManager.CurrentLanguage = "English";
    }
}
