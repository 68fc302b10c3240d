/*
 * Runs the in-game pause menu. Show plays the main animator's intro, and the menu animator's
 * animation events mark when the menu is open or closed. Every action button starts the outro and
 * stores an optional follow-up action. When "OutroEnd" arrives, that action is handed to
 * OnCloseRequest subscribers and the menu counts as closed. While the menu is open, the pause
 * input acts like Resume. Options loads the option screen on top and unloads it when that screen
 * asks to close.
 */
using System;
using System.Collections;
using Core.Enum;
using Core.Interface;
using Modules.AlbeTiaInput;
using UnityEngine;

public class PauseMenuScreen : MonoBehaviour, IScreen
{
    /// <summary>
    /// Subscribers receive the action to run after the menu has closed, which is null for Resume.
    /// </summary>
    public delegate void OnCloseRequestHandler(System.Action action);
    public event OnCloseRequestHandler OnCloseRequest;

    [SerializeField]
    private Animator mainAnimator;
    [SerializeField]
    private Animator menuAnimator;

    /// <summary>
    /// Follow-up action kept from a button click until the outro animation event arrives.
    /// </summary>
    private Action lastCallback;
    /// <summary>
    /// True from the "IntroEnd" event until the "OutroEnd" event.
    /// </summary>
    private bool isMenuOpen;

    public void Awake()
    {
        // Subscribed here and removed in OnDestroy, so the destroyed screen is not called back.
        menuAnimator.GetComponent<TriggerAnimationEvent>().AnimationStepReached += AnimationStepReached;
    }

    public void OnDestroy()
    {
        menuAnimator.GetComponent<TriggerAnimationEvent>().AnimationStepReached -= AnimationStepReached;
    }

    public GameObject GameObject
    {
        get { return gameObject; }
    }

    public Coroutine Hide()
    {
        return null;
    }

    public void HideImmediate()
    {
    }

    public Coroutine Show(params object[] param)
    {
        mainAnimator.SetTrigger("Intro");
       
        return null;
    }

    public Coroutine ShowImmediate(params object[] param)
    {
        return Show(param);
    }

    public void Update()
    {
        // Reads the pause input only while the menu is open, so presses during the intro do not
        // resume.
        if (isMenuOpen && GameEngine.Module<IInputModule>().IsInputUsed(InputRef.Pause, 0))
        {
            OnResumeButtonClick();
        }
    }

    private void AnimationStepReached(object sender, string trigger)
    {
        if (trigger.Equals("OutroEnd"))
        {
            OnCloseRequest(lastCallback);
            // Cleared after hand-off so a later close does not reuse an old action.
            lastCallback = null;
            isMenuOpen = false;
        }

        if (trigger.Equals("IntroEnd"))
        {
            isMenuOpen = true;
        }
    }

    private void HideAndCloseWithAction(System.Action callback)
    {
        lastCallback = callback;
        // Both animators get their outro, but only the menu animator's events finish the close.
        menuAnimator.SetTrigger("out");
        mainAnimator.SetTrigger("Outro");
    }

    public void OnResumeButtonClick()
    {
        HideAndCloseWithAction(null);
    }

    public void OnRestartButtonClick()
    {
        // The restart runs only after the pause menu has fully animated out.
        HideAndCloseWithAction(delegate { GameEngine.Module<IGameSessionModule>().RestartQuest(); });
    }

    public void OnBackToMainMenuButtonClick()
    {
        HideAndCloseWithAction(delegate
            {
                // Tooltips are removed and the HUD is hidden before entering the main menu, which
                // happens in the HUD's hide callback.
                GameEngine.Module<IScreenModule>().ToolTipSystem.RemoveAllTooltips();
                var hudScreen = GameEngine.Module<IScreenModule>().GetScreen<HudScreen>(EScreen.Hud);
                hudScreen.HideHud(delegate { GameEngine.Module<IGameSessionModule>().EnterMainMenu(); });
            });
    }

    public void OnBackToMapButtonClick()
    {
        HideAndCloseWithAction(delegate
            {
                var hudScreen = GameEngine.Module<IScreenModule>().GetScreen<HudScreen>(EScreen.Hud);
                // Same sequence as going back to the main menu, but it returns to the map and
                // leaves the tooltips in place.
                hudScreen.HideHud(delegate { GameEngine.Module<IGameSessionModule>().ReturnToMap(); });
            });
    }

    public void OnOptionsButtonClick()
    {
        StartCoroutine(ShowOptions());
    }

    private IEnumerator ShowOptions()
    {
        AnalyticsManager.OpenOptions();
        // The option screen must be loaded before GetScreen can return it.
        yield return GameEngine.Module<IScreenModule>().LoadScreen(EScreen.Option);

        OptionScreen optionScreen = GameEngine.Module<IScreenModule>().GetScreen<OptionScreen>(EScreen.Option);
        // Subscribed before showing so the close request is not missed; the close request is
        // raised after the option screen's outro.
        optionScreen.OnCloseRequest += OnCloseOptionsRequest;

        GameEngine.Module<IScreenModule>().ShowScreen(EScreen.Option);
    }

    private void OnCloseOptionsRequest()
    {
        OptionScreen optionScreen = GameEngine.Module<IScreenModule>().GetScreen<OptionScreen>(EScreen.Option);
        // Unsubscribed before unloading, so the handler does not stay attached to the option
        // screen.
        optionScreen.OnCloseRequest -= OnCloseOptionsRequest;
        GameEngine.Module<IScreenModule>().UnloadScreen(EScreen.Option);
    }
}
