/*
 * Shows and hides the panel by firing its animator's "In" and "Out" triggers. It subscribes to the
 * animation event component in Awake and unsubscribes in OnDestroy.
 */
using UnityEngine;

public class TermOfUsesPanel : MonoBehaviour
{
    [SerializeField]
    private Animator animator;
    [SerializeField]
    private TriggerAnimationEvent animationEvent;

    public void Awake()
    {
        animationEvent.AnimationStepReached += AnimationStepReached;
    }

	private void AnimationStepReached(object sender, string trigger)
    {
    }

    public void Show()
    {
        animator.SetTrigger("In");
    }

    public void Hide()
    {
        animator.SetTrigger("Out");
    }

    public void OnDestroy()
    {
        animationEvent.AnimationStepReached -= AnimationStepReached;
    }
}
