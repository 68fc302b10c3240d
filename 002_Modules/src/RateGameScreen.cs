/*
 * Shows a rating popup whose buttons report a choice index to a callback passed in through Show.
 * Show keeps the callback only when the sole parameter is a RateGamePopupInfo; otherwise any
 * earlier one stays. AnimateOut fires the outro triggers on whichever animators are assigned and
 * stores a callback. That callback runs when the animation event "Phase1AnimOutDone" arrives.
 * ShowImmediate stores nothing and plays nothing.
 */
using System;
using Core.Interface;
using UnityEngine;

public class RateGameScreen : MonoBehaviour, IScreen
{
    [SerializeField]
    private Animator mainAnimator;
    [SerializeField]
    private Animator scrollAlphaAnimator;
    [SerializeField]
    private Animator scrollAnimator;
    [SerializeField]
    private TriggerAnimationEvent animationTrigger;

    private RateGamePopupInfo popupInfo;
    private Action onOutroDoneCallback;

    public GameObject GameObject
    {
        get
        {
            return gameObject;
        }
    }

    public Coroutine Hide()
    {
        return null;
    }

    public void HideImmediate()
    {
    }

    /// <summary>
    /// Virtual so subclasses can extend setup; animationTrigger is optional.
    /// </summary>
    public virtual void Awake()
    {
        if (animationTrigger != null)
        {
            animationTrigger.AnimationStepReached += AnimationStepReached;
        }
    }

    public virtual void OnDestroy()
    {
        if (animationTrigger != null)
        {
            animationTrigger.AnimationStepReached -= AnimationStepReached;
        }
    }

    public void AnimateOut(Action callback)
    {
        if (mainAnimator != null)
        {
            mainAnimator.SetTrigger("Hide");
        }

        if (scrollAnimator != null)
        {
            scrollAnimator.SetTrigger("Outro");
        }

        if (scrollAlphaAnimator != null)
        {
            scrollAlphaAnimator.SetTrigger("Outro");
        }

        // Stored after the triggers are set; it is invoked only by the animation event, not by
        // this method.
        onOutroDoneCallback = callback;
    }

    protected void AnimationStepReached(object sender, string trigger)
    {
        if (trigger.Equals("Phase1AnimOutDone"))
        {
            onOutroDoneCallback();
        }
    }

    public Coroutine Show(params object[] param)
    {
        if (param != null && param.Length == 1 && param[0] is RateGamePopupInfo)
        {
            popupInfo = param[0] as RateGamePopupInfo;
        }
        return null;
    }

    public Coroutine ShowImmediate(params object[] param)
    {
        return null;
    }

    public void OnChoiceClick(int choiceIndex)
    {
        if (popupInfo != null)
        {
            // Passes the clicked button's index unchanged; with no popup info, clicks do nothing.
            popupInfo.Callback(choiceIndex);
        }
    }
}

/// <summary>
/// Carries the callback that OnChoiceClick invokes with the chosen index.
/// </summary>
public class RateGamePopupInfo
{
    private Action<int> callback;
    public RateGamePopupInfo(Action<int> callback)
    {
        this.callback = callback;
    }

    public Action<int> Callback
    {
        get { return callback; }
    }
}
