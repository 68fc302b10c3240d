/*
 * Rarity levels numbered 0 to 4, from Common to Legendary, so numeric comparison follows
 * declaration order.
 */
namespace Core.Enum
{
    public enum ERarity
    {
        Common,
        Uncommon,
        Rare,
        VeryRare,
        Legendary
    }
}
