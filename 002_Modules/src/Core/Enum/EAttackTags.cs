/*
 * Flags set of attack tags using bits 1, 2, 4 and 8, so tags combine, for example Melee | Magical
 * = 9; no member names zero.
 */
using System;

namespace Core.Enum
{
    [Flags]
    public enum EAttackTags
    {
        Melee       = 1,
        Ranged      = 2,
        Physical    = 1 << 2,
        Magical     = 1 << 3
    }
}
