/*
 * Base for screens that play intro and outro animations on an Animator and learn when they finish
 * from a TriggerAnimationEvent. AnimateIn and AnimateOut fire the "Intro" and "Outro" triggers and
 * raise busy flags. AnimationStepReached clears the matching flag on "IntroDone" or "OutroDone"
 * and then calls the overridable hooks. Subclasses that override Awake or OnDestroy must call the
 * base method, or the event subscription is never added or never removed.
 */
using System;
using UnityEngine;

public class AnimateScreenBehaviour : MonoBehaviour
{
    [SerializeField] protected Animator animator;
    [SerializeField] protected TriggerAnimationEvent animationTrigger;

    /// <summary>
    /// Holds the callback of the latest AnimateOut until an "OutroDone" event arrives. A second
    /// AnimateOut before then replaces it, so the earlier callback never runs.
    /// </summary>
    protected Action onOutroDoneCallback;
    protected bool isAnimatingIn;
    protected bool isAnimatingOut;

    protected bool IsAnimatingIn => isAnimatingIn;

    protected bool IsAnimatingOut => isAnimatingOut;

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

    protected void AnimateIn()
    {
        if (animator != null)
        {
            animator.SetTrigger("Intro");
            isAnimatingIn = true;
        }
    }

    /// <summary>
    /// The callback is stored even when no Animator is assigned. It then runs only if some
    /// "OutroDone" event is still raised.
    /// </summary>
    protected void AnimateOut(Action callback)
    {
        if (animator != null)
        {
            animator.SetTrigger("Outro");
            isAnimatingOut = true;
        }

        onOutroDoneCallback = callback;
    }

    /// <summary>
    /// Any other trigger string is ignored. A null trigger throws on Equals.
    /// </summary>
    protected void AnimationStepReached(object sender, string trigger)
    {
        if (trigger.Equals("IntroDone"))
        {
            isAnimatingIn = false;
            OnIntroDone();
        }
        else if (trigger.Equals("OutroDone"))
        {
            isAnimatingOut = false;
            OnOutroDone();
        }
    }

    /// <summary>
    /// Hook for subclasses. It runs after isAnimatingIn has already been cleared.
    /// </summary>
    protected virtual void OnIntroDone()
    {
    }

    protected virtual void OnOutroDone()
    {
        if (onOutroDoneCallback != null)
        {
            onOutroDoneCallback();
        }

        // Cleared after the call so each AnimateOut callback runs at most once. Overrides should
        // call base, or the callback is neither run nor released.
        onOutroDoneCallback = null;
    }
}
