/*
 * Flags set of difficulties with None = 0, so several can combine, for example Normal | Hard = 3.
 */
using System;

namespace Core.Enum
{
    [Flags]
    public enum EDifficulty
    {
        None = 0,
        Normal = 1,
        Hard = 1 << 1,
        Horrific = 1 << 2
    }
}
