/*
 * Power subtypes numbered 0 to 2, with None as the default zero.
 */
namespace Core.Enum
{
    public enum EPowerSubType
    {
        None,
        Default,
        RingOfFrost
    }
}
