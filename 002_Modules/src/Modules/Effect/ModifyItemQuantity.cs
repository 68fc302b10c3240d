using System.Collections;

namespace Modules.Effect
{
    /// <summary>
    /// Declares nothing beyond BaseEffect; performing it does nothing and ends at once.
    /// </summary>
    public class ModifyItemQuantity : BaseEffect
    {
        public override IEnumerator PerformEffect(BaseEffectArgs args)
        {
            yield break;
        }
    }
}
