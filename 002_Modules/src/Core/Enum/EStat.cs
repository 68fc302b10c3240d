/*
 * Stat kinds implicitly numbered 0 to 20, from HitPoints to GoldMultiplier. Attack and damage
 * bonuses exist both as general stats and per power type (AtWill, Utility, Daily).
 */
namespace Core.Enum
{
    public enum EStat
    {
        HitPoints,
        Speed,
        ArmorClass,
        SurgeValue,
        SurgeBonus,
        AttackBonus,
        DamageBonus,
        DisarmBonus,
        AttackBonusAtWill,
        AttackBonusUtility,
        AttackBonusDaily,
        DamageBonusAtWill,
        DamageBonusUtility,
        DamageBonusDaily,
        TrapDodgeBonus,
        LootToDraw,
        LootToKeep,
        AttackMultiplier,
        DamageMultiplier,
        SurgeMultiplier,
        GoldMultiplier,
    }
}
