/*
 * Flags set of monster subtypes using bits 1 to 64, with no zero member; Undead | Boss = 4 + 32 =
 * 36.
 */
using System;

namespace Core.Enum
{
    [Flags]
    public enum EMonsterSubType
    {
        Goblin = 1,
        Plant = 1 << 1,
        Undead = 1 << 2,
        Reptile = 1 << 3,
        Animal = 1 << 4,
        Boss = 1 << 5,
        Elemental = 1 << 6
    }
}
