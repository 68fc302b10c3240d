/*
 * An effect that hides the target by disabling its visual's renderers, finishing in the same
 * frame.
 */
using UnityEngine;
using System.Collections;
using Core.Interface;
using Modules.Effect;

public class VisualDisappearEffect : BaseEffect
{

    public override IEnumerator PerformEffect(BaseEffectArgs args = null)
    {
        IEntity entity = args.Target;

        // By default GetComponentsInChildren skips inactive children, so their renderers stay
        // enabled.
        Renderer[] renderers = entity.Visual.GetComponentsInChildren<Renderer>();

        foreach (Renderer renderer in renderers)
        {
            renderer.enabled = false;
        }

        yield break;
    }
}
