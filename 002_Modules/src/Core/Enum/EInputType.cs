/*
 * Input kinds numbered 0 to 3, with Axis as the default zero.
 */
namespace Core.Enum
{
    public enum EInputType
    {
        Axis,
        KeyDown,
        KeyHold,
        KeyUp
    }
}
