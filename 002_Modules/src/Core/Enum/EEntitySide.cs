/*
 * Flags set of entity sides with None = 0, one bit per side; for example, Enemy | Neutral = 6.
 */
using System;

namespace Core.Enum
{
    [Flags]
    public enum EEntitySide
    {
        None = 0,
        Ally = 1,
        Enemy = 1 << 1,
        Neutral = 1 << 2
    }
}
