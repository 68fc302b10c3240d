namespace Modules.Effect
{
    /// <summary>
    /// Declares nothing beyond BaseEffect.
    /// </summary>
    public class ModifyItemQuantity : BaseEffect
    {
    }
}
