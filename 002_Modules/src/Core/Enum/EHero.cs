/*
 * Flags set of heroes, one bit each, with None = 0; for example, ArtusCimber | Asharra = 9.
 */
using System;

namespace Core.Enum
{
    [Flags]
    public enum EHero
    {
        None = 0,
        ArtusCimber = 1,
        Birdsong = 1 << 1,
        Dragonbait = 1 << 2,
        Asharra = 1 << 3
    }
}
