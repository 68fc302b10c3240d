/*
 * Base for phase panel sections: Show and Hide set the animator's In or Out trigger after
 * resetting the other one. When the animation event reports OutroEnd, the virtual Clear runs so
 * subclasses drop their content after hiding.
 */
using UnityEngine;

public class PhasePanelSection : MonoBehaviour
{
    #region Editor

    [SerializeField] private Animator animator;

    [SerializeField] protected TriggerAnimationEvent animationEvent;

    #endregion

    #region Callback

    /// <summary>
    /// Subclasses that override Awake must call base, or OutroEnd is never handled.
    /// </summary>
    protected virtual void Awake()
    {
        animationEvent.AnimationStepReached += AnimationStepReached;
    }

    protected virtual void OnDestroy()
    {
        animationEvent.AnimationStepReached -= AnimationStepReached;
    }

    private void AnimationStepReached(object sender, string trigger)
    {
        if(trigger.Equals("OutroEnd"))
        {
            Clear();
        }
    }

    #endregion

    public void Show()
    {
        animator.ResetTrigger("Out");
        animator.SetTrigger("In");
    }

    public void Hide()
    {
        animator.ResetTrigger("In");
        animator.SetTrigger("Out");
    }

    protected virtual void Clear()
    {
    }
}
