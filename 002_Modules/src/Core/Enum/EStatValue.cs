/*
 * Stat value selectors numbered 0 to 4, with None as the default zero.
 */
namespace Core.Enum
{
    public enum EStatValue
    {
        None,
        Lowest,
        Highest,
        LowerThan,
        HigherThan
    }
}
