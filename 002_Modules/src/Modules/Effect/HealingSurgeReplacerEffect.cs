/*
 * Effect whose perform step does nothing and ends at once, without yielding a frame.
 */
namespace Modules.Effect
{
    using System.Collections;

    public class HealingSurgeReplacerEffect : BaseEffect
    {
        public override IEnumerator PerformEffect(BaseEffectArgs args)
        {
            yield break;
        }
    }
}
