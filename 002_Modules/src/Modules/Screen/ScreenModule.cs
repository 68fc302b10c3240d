#region Usings
using System;
using System.Collections;
using System.Collections.Generic;
using Torrotor.Framework.AssetBundle;
using Core.Enum;
using Core.Interface;
using UnityEngine;
using Object = UnityEngine.Object;
#endregion

namespace Modules.Screen
{
    /// <summary>
    /// Loads each screen's prefab from the bundles on first use, instantiates it under one root
    /// object and shows or hides it through its IScreen methods. States are kept as a history: a
    /// state shows its screens and hides those of the state it replaces.
    /// </summary>
    public class ScreenModule : BaseModule, IScreenModule
    {
        #region Events
        public delegate void OnLanguageChangedEvent();

        public event Action<EScreen> OnScreenShowed;
        public event OnLanguageChangedEvent OnLanguageChanged;
        #endregion

        #region Variables
        private ScreenModuleConfig config;
        private IAssetRequest<ScreenModuleConfig> configRequest;

        private ToolTipSystem toolTipSystem;
        private FontSwitchingSystem fontSwitchingSystem;
        private CursorSwitchSystem cursorSwitchSystem;

        private GameObject root;
        private UnityEngine.Camera uiCamera;

        private EScreenState baseState;
        private EScreenState defaultBaseState;

        private readonly Dictionary<EScreen, ScreenHandle> screens = new Dictionary<EScreen, ScreenHandle>();
        private readonly List<EScreenState> states = new List<EScreenState>();
        private readonly Dictionary<EScreen, int> permanentScreens = new Dictionary<EScreen, int>();
        private readonly HashSet<EScreen> preloadedScreens = new HashSet<EScreen>();
        #endregion

        /// <summary>
        /// One loaded screen: its prefab request, its instance once created, and a show waiting for
        /// the load to end.
        /// </summary>
        private sealed class ScreenHandle
        {
            public IAssetRequest<GameObject> request;
            public IScreen screen;
            public bool isShown;
            public bool isShowPending;
        }

        #region Accessors
        public EScreenState CurrentState => states.Count > 0 ? states[states.Count - 1] : EScreenState.None;
        public IToolTipSystem ToolTipSystem => toolTipSystem;
        public IFontSwitchingSystem FontSwitchingSystem => fontSwitchingSystem;
        #endregion

        #region Constructor
        public ScreenModule(AssetPath moduleConfigPath)
            : base(moduleConfigPath) { }
        #endregion

        #region Methods
        protected override IEnumerator Initialize_Internal()
        {
            configRequest = AssetBundleModule.GetAsset<ScreenModuleConfig>(moduleConfigPath);

            yield return configRequest;

            AddManagedRequest(configRequest);
            config = configRequest.Asset;
            baseState = config.BaseState;
            defaultBaseState = config.BaseState;

            // The screens and the camera they are seen through survive scene loads.
            root = new GameObject("Screens");
            Object.DontDestroyOnLoad(root);
            uiCamera = root.AddComponent<UnityEngine.Camera>();
            uiCamera.orthographic = true;

            toolTipSystem = new ToolTipSystem(root.transform);
            toolTipSystem.Init(config.ToolTipConfig);
            fontSwitchingSystem = new FontSwitchingSystem(config.FontSwitchingConfig, AssetBundleModule);
            cursorSwitchSystem = new CursorSwitchSystem(config.CursorSwitchSystemConfig);

            // Permanent screens stay shown whatever state is entered later. They are ready before
            // the modules initialized after this one, whose first saves show the save spinner.
            foreach (EScreen screen in config.PermanentScreens)
                yield return MakePermanentActive(screen);
        }

        public override void Dispose()
        {
            foreach (ScreenHandle handle in screens.Values)
            {
                DestroyScreen(handle);
                handle.request.Unload();
            }

            screens.Clear();
            states.Clear();

            if (toolTipSystem != null)
                toolTipSystem.RemoveAllTooltips();

            if (fontSwitchingSystem != null)
                fontSwitchingSystem.Dispose();

            if (root != null)
                Object.Destroy(root);

            base.Dispose();
        }

        #region Camera
        public void SetCameraOrtho(bool ortho)
        {
            uiCamera.orthographic = ortho;
        }

        public Vector2 WorldToScreenPoint(Vector3 point)
        {
            return uiCamera.WorldToScreenPoint(point);
        }

        public Vector2 ScreenToViewportPoint(Vector2 point)
        {
            return uiCamera.ScreenToViewportPoint(point);
        }

        public void UpdateCursor(ECursorType cursorType)
        {
            cursorSwitchSystem.UpdateCursor(cursorType);
        }
        #endregion

        #region Language
        public void NotifyLanguageChanged()
        {
            if (OnLanguageChanged != null)
                OnLanguageChanged();
        }
        #endregion

        #region States
        public Coroutine InitBaseState()
        {
            return StartCoroutine(InitBaseState_Internal());
        }

        public void SetDefaultBaseState(EScreenState state)
        {
            defaultBaseState = state;
        }

        /// <summary>
        /// The stored default becomes the state that InitBaseState enters.
        /// </summary>
        public void UseDefaultBaseState()
        {
            baseState = defaultBaseState;
        }

        public Coroutine EnterState(EScreenState state)
        {
            EScreenState previous = CurrentState;
            states.Add(state);

            return StartCoroutine(SwitchState(previous, state));
        }

        public Coroutine ExitState()
        {
            return StartCoroutine(ExitState_Internal());
        }

        public Coroutine ReturnToPreviousState()
        {
            return ExitState();
        }

        private IEnumerator InitBaseState_Internal()
        {
            states.Clear();
            states.Add(baseState);

            yield return SwitchState(EScreenState.None, baseState);
        }

        /// <summary>
        /// The state on top of the history is left, and the one below it is shown again. With no
        /// state below, nothing changes.
        /// </summary>
        private IEnumerator ExitState_Internal()
        {
            if (states.Count < 2)
                yield break;

            EScreenState exited = CurrentState;
            states.RemoveAt(states.Count - 1);

            yield return SwitchState(exited, CurrentState);
        }

        /// <summary>
        /// The new state's screens are shown before the old state's are hidden, so there is no
        /// frame without a screen; the old ones go as soon as the new ones are shown, not when
        /// their Show routines end (the map's waits for the skip-tutorial answer). Screens of both
        /// states, and permanent ones, stay as they are. Ends when every Show routine has ended.
        /// </summary>
        private IEnumerator SwitchState(EScreenState from, EScreenState to)
        {
            List<EScreen> toScreens = config.GetStateScreens(to);
            List<Coroutine> showRoutines = new List<Coroutine>();

            foreach (EScreen screen in toScreens)
            {
                if (IsShown(screen))
                    continue;

                showRoutines.Add(ShowScreen(screen));
                ScreenHandle handle = screens[screen];
                while (handle.isShowPending)
                    yield return null;
            }

            if (from != EScreenState.None)
            {
                foreach (EScreen screen in config.GetStateScreens(from))
                {
                    if (!toScreens.Contains(screen) && !permanentScreens.ContainsKey(screen))
                        yield return HideScreen(screen);
                }
            }

            foreach (Coroutine showRoutine in showRoutines)
                yield return showRoutine;
        }
        #endregion

        #region Screens
        public T GetScreen<T>(EScreen screenType) where T : IScreen
        {
            ScreenHandle handle;
            if (!screens.TryGetValue(screenType, out handle) || !handle.request.Complete)
                return default(T);

            InstantiateScreen(handle);

            return (T)handle.screen;
        }

        public bool IsShown(EScreen screenType)
        {
            ScreenHandle handle;
            return screens.TryGetValue(screenType, out handle) && handle.isShown;
        }

        public bool IsScreenLoaded(EScreen screenType)
        {
            ScreenHandle handle;
            return screens.TryGetValue(screenType, out handle) && handle.request.Complete;
        }

        public Coroutine LoadScreen(EScreen screenType)
        {
            return StartCoroutine(WaitForLoad(GetOrLoadHandle(screenType)));
        }

        public Coroutine PreloadScreen(EScreen screen)
        {
            preloadedScreens.Add(screen);

            return LoadScreen(screen);
        }

        /// <summary>
        /// A released screen that is not instantiated leaves memory at once; otherwise it leaves on
        /// its next UnloadScreen.
        /// </summary>
        public void ReleasePreloadedScreen(EScreen screen)
        {
            preloadedScreens.Remove(screen);

            ScreenHandle handle;
            if (screens.TryGetValue(screen, out handle) && handle.screen == null)
            {
                screens.Remove(screen);
                handle.request.Unload();
            }
        }

        public Coroutine ShowScreen(EScreen screenType, params object[] param)
        {
            ScreenHandle handle = GetOrLoadHandle(screenType);
            handle.isShowPending = true;

            return StartCoroutine(ShowScreen_Internal(screenType, handle, param));
        }

        public Coroutine HideScreen(EScreen screenType)
        {
            return StartCoroutine(HideScreen_Internal(screenType));
        }

        /// <summary>
        /// A shown screen gets its Hide call, then the instance is destroyed and the prefab
        /// released, unless the screen is preloaded.
        /// </summary>
        public void UnloadScreen(EScreen screenType)
        {
            ScreenHandle handle;
            if (!screens.TryGetValue(screenType, out handle))
                return;

            handle.isShowPending = false;
            if (handle.isShown)
            {
                handle.isShown = false;
                handle.screen.Hide();
            }

            DestroyScreen(handle);

            if (!preloadedScreens.Contains(screenType))
            {
                screens.Remove(screenType);
                handle.request.Unload();
            }
        }

        /// <summary>
        /// The first call shows the screen; it is hidden again when every call has been released.
        /// State changes never hide it meanwhile.
        /// </summary>
        public void MakeScreenPermanentActive(EScreen screenType)
        {
            MakePermanentActive(screenType);
        }

        public void ReleasePemanentScreenActive(EScreen screenType)
        {
            int count;
            if (!permanentScreens.TryGetValue(screenType, out count))
                return;

            if (count > 1)
            {
                permanentScreens[screenType] = count - 1;
                return;
            }

            permanentScreens.Remove(screenType);
            HideScreen(screenType);
        }

        /// <summary>
        /// Returns the show of the first call, null for the others.
        /// </summary>
        private Coroutine MakePermanentActive(EScreen screenType)
        {
            int count;
            permanentScreens.TryGetValue(screenType, out count);
            permanentScreens[screenType] = count + 1;

            return count == 0 ? ShowScreen(screenType) : null;
        }

        private ScreenHandle GetOrLoadHandle(EScreen screenType)
        {
            ScreenHandle handle;
            if (!screens.TryGetValue(screenType, out handle))
            {
                handle = new ScreenHandle();
                handle.request = AssetBundleModule.GetAsset<GameObject>(config.GetScreenPath(screenType));
                screens.Add(screenType, handle);
            }

            return handle;
        }

        private IEnumerator WaitForLoad(ScreenHandle handle)
        {
            while (!handle.request.Complete)
                yield return null;
        }

        /// <summary>
        /// Waits for the prefab, then shows the screen unless it was hidden or unloaded meanwhile.
        /// </summary>
        private IEnumerator ShowScreen_Internal(EScreen screenType, ScreenHandle handle, object[] param)
        {
            yield return WaitForLoad(handle);

            ScreenHandle current;
            if (!handle.isShowPending || !screens.TryGetValue(screenType, out current) || current != handle)
                yield break;

            handle.isShowPending = false;
            InstantiateScreen(handle);
            handle.screen.GameObject.SetActive(true);
            handle.isShown = true;

            Coroutine showRoutine = handle.screen.Show(param);

            if (OnScreenShowed != null)
                OnScreenShowed(screenType);

            yield return showRoutine;
        }

        private IEnumerator HideScreen_Internal(EScreen screenType)
        {
            ScreenHandle handle;
            if (!screens.TryGetValue(screenType, out handle))
                yield break;

            // A show still waiting for the load will not happen.
            handle.isShowPending = false;
            if (!handle.isShown)
                yield break;

            handle.isShown = false;
            yield return handle.screen.Hide();

            // The screen may have been shown again or unloaded while its hide was playing. The
            // instance is disposed; the prefab stays loaded for the next show.
            if (!handle.isShown && handle.screen != null)
            {
                handle.screen.GameObject.SetActive(false);
                DestroyScreen(handle);
            }
        }

        /// <summary>
        /// The instance starts hidden; only ShowScreen activates it.
        /// </summary>
        private void InstantiateScreen(ScreenHandle handle)
        {
            if (handle.screen != null)
                return;

            GameObject screenObject = Object.Instantiate(handle.request.Asset);
            screenObject.transform.SetParent(root.transform, false);
            screenObject.SetActive(false);
            handle.screen = screenObject.GetComponent<IScreen>();
        }

        private void DestroyScreen(ScreenHandle handle)
        {
            if (handle.screen == null)
                return;

            Object.Destroy(handle.screen.GameObject);
            handle.screen = null;
        }
        #endregion
        #endregion
    }
}
