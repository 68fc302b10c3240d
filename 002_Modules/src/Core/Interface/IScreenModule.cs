using Torrotor.Framework.AssetBundle;
using Modules.Screen;
using UnityEngine;

namespace Core.Interface
{
    /// \defgroup ScreenModule Screen Module
    ///	@ingroup GameModules
    ///	@brief Module containing most the game UI, using MVC implementation
    ///
    /// @{

    using Core.Enum;

    /// <summary>
    /// Screen contract; shows and hides return the animation coroutine.
    /// </summary>
    public interface IScreen
    {
        /// <summary>
        /// Get the screen's game object
        /// </summary>
        GameObject GameObject { get; }

        /// <summary>
        /// Hide the screen's game object. Return the coroutine handling the hide animation
        /// </summary>
        Coroutine Hide();

        /// <summary>
        /// Immediately hide the screen's game objet. Usefull for non animated object
        /// </summary>
        void HideImmediate();

        /// <summary>
        /// Show the screen's gameobject. Return the coroutine handling the show animation
        /// </summary>
        /// <param name="param">OPtional arguments</param>
        Coroutine Show( params object[] param );

        /// <summary>
        /// Immediately show the screen's game objet. Usefull for non animated objc
        /// </summary>
        /// <param name="param">OPtional arguments</param>
        Coroutine ShowImmediate( params object[] param );
    }

    /// <summary>
    /// This module handles the whole UI of the game including Screen, State, Tooltip and Text localization
    /// </summary>
    public interface IScreenModule : IBaseModule, System.IDisposable
    {
        /// <summary>
        /// State, tooltip and font systems are exposed alongside the screens.
        /// </summary>
        EScreenState CurrentState { get; }
        IToolTipSystem ToolTipSystem { get; }
        IFontSwitchingSystem FontSwitchingSystem { get; }

        /// <summary>
        /// Set the camera to ortho/~~ortho~~. Testing purpose only
        /// </summary>
        /// <param name="ortho">whenever to use ortho or not</param>
        void SetCameraOrtho( bool ortho );

        /// <summary>
        /// EnterState as a coroutine. To be used if the state entering is a whole scene entering, with a new controller
        /// Use returnToPrevious if going back to a previous scene, otherwise, use become
        /// </summary>
        Coroutine EnterState(EScreenState state );

        /// <summary>
        /// Exit, and return to previous ScreenState as a coroutine
        /// </summary>
        Coroutine ExitState();

        /// <summary>
        /// Get the show screen from the screen system, instantiate and show the screen if it is not yet the case
        /// </summary>
        /// <typeparam name="T">The type of IScreen that must be returned</typeparam>
        /// <param name="screenType">The screen type to get</param>
        /// <returns>The show screen</returns>
        T GetScreen<T>( EScreen screenType ) where T : IScreen;

        /// <summary>
        /// Hide the screen as a coroutine. Also disposes the screen. If the screen is hidden while loading, the show will never happen.
        /// </summary>
        /// <param name="screenType">The screen type to hide</param>
        Coroutine HideScreen( EScreen screenType);

        /// <summary>
        /// Inits the current state, and show it's associated screen, as a coroutine
        /// </summary>
        Coroutine InitBaseState();

        /// <summary>
        /// Check if a screen is shown
        /// </summary>
        /// <returns><c>true</c>, if the screen is shown, <c>false</c> otherwise.</returns>
        /// <param name="screenType">The screen to check</param>
        bool IsShown( EScreen screenType );
        
        /// <summary>
        /// Check if a screen is loaded
        /// </summary>
        /// <param name="screenType">Screen type.</param>
        bool IsScreenLoaded(EScreen screenType);

        /// <summary>
        /// Load the screen in the memory, so it's shown (or goes in queue to be shown) instantly later. Doesn't instantiate nor shows the screen
        /// </summary>
        /// <param name="screenType">The screen to load</param>
        Coroutine LoadScreen( EScreen screenType );

        /// <summary>
        /// Coroutine that returns to the previous state.
        /// </summary>
        Coroutine ReturnToPreviousState();

        /// <summary>
        /// Show the screen both in memory and the game, as a coroutine
        /// </summary>
        /// <param name="screenType">The screen type</param>
        /// <param name="param">Optional arguments</param>
        Coroutine ShowScreen( EScreen screenType, params object[] param );

        /// <summary>
        /// Hide and remove the screen's data from memory. Usefull for transient/one time use screens
        /// </summary>
        /// <param name="screenType">The screen type to hide</param>
        void UnloadScreen( EScreen screenType );
        
        
        /// <summary>
        /// Preloaded screens stay held until ReleasePreloadedScreen is called.
        /// </summary>
        Coroutine PreloadScreen(EScreen screen);

        void ReleasePreloadedScreen(EScreen screen);

        Vector2 WorldToScreenPoint( Vector3 point );

        Vector2 ScreenToViewportPoint( Vector2 point );

        /// <summary>
        /// Pairs with ReleasePemanentScreenActive; keep the calls matched.
        /// </summary>
        void MakeScreenPermanentActive( EScreen screenType );

        void ReleasePemanentScreenActive(EScreen screenType);

        /// <summary>
        /// Stores the base state used by UseDefaultBaseState.
        /// </summary>
        void SetDefaultBaseState(EScreenState state);

        void UseDefaultBaseState();

        void UpdateCursor(ECursorType cursorType);
        
        /// <summary>
        /// Notifies that the language has changed; OnLanguageChanged is the matching event.
        /// </summary>
        void NotifyLanguageChanged();

        event System.Action<EScreen> OnScreenShowed;
        event ScreenModule.OnLanguageChangedEvent OnLanguageChanged;
    }

    /** @} */
}
