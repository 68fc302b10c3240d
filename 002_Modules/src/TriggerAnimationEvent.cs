/*
 * A component that forwards an animation trigger string to AnimationStepReached subscribers,
 * passing itself as the sender.
 */
using UnityEngine;

public class TriggerAnimationEvent : GenericSfxVfxEventListener 
{
    public delegate void AnimationStepReachedEvent(System.Object sender, string trigger);

    public AnimationStepReachedEvent AnimationStepReached = (a, b) => { };

    public void TriggerEvent(string animTrigger)
    {
        AnimationStepReached.Invoke(this, animTrigger);
    }
}
