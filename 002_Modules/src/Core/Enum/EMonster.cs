/*
 * Flags set of monsters, each with its own bit from 1 up to 1 << 22, so one value can hold
 * several. For example, BatiriWarrior | Acererak = 1 + 256 = 257, and None (0) is the empty set. A
 * new member needs the next free bit, 1 << 23, which still fits in an int.
 */
using System;

namespace Core.Enum
{
    [Flags]
    public enum EMonster
    {
        None = 0,
        BatiriWarrior = 1,
        ChultanSkeleton = 1 << 1,
        SkeletonKey = 1 << 2,
        WardedSkeleton = 1 << 3,
        VegepygmyWarrior = 1 << 4,
        VegepygmyWarriorSpawnable = 1 << 5,
        BatiriZombie = 1 << 6,
        ChultanZombie = 1 << 7,
        Acererak = 1 << 8,
        GreatApe = 1 << 9,
        Nrakka = 1 << 10,
        Kothar = 1 << 11,
        RasNsi = 1 << 12,
        StoneJuggernaut = 1 << 13,
        ValindraShadowmantle = 1 << 14,
        VegepygmyChieftain = 1 << 15,
        Velociraptor = 1 << 16,
        VegepygmyChief = 1 << 17,
        Girallon = 1 << 18,
        GirallonZombie = 1 << 19,
        Pterafolk = 1 << 20,
        Strawman = 1 << 21,
        GirallonZombieUndeadHunt = 1 << 22
    }
}
