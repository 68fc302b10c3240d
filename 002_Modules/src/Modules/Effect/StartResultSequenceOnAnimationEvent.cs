/*
 * Fires the OnStartResult callback, if one is set, as soon as the effect runs, then yields one
 * frame.
 */
using System.Collections;

namespace Modules.Effect
{
    public class StartResultSequenceOnAnimationEvent : WaitForAnimationEvent
    {
        public override IEnumerator PerformEffect(BaseEffectArgs args = null)
        {
            if (OnStartResult != null)
            {
                OnStartResult();
            }

            yield return null;
        }
    }
}
