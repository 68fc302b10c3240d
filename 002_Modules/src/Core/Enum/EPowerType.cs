/*
 * Power types numbered 0 to 4, with None as the default zero.
 */
namespace Core.Enum
{
    public enum EPowerType
    {
        None,
        AtWill,
        Utility,
        Daily,
        Item
    }
}
