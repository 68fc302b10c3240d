/*
 * Pairs a level divisor with a chest rarity; PlayerProgression awards that rarity on levels that
 * divide evenly by LevelMultiple.
 */
using UnityEngine;

namespace Modules.Progression
{
    [System.Serializable]
    public class PlayerProgressionChestEntry
    {
        [SerializeField]
        private int levelMultiple;
        [SerializeField]
        private Core.Enum.ERarity chestRarity;

        public Core.Enum.ERarity ChestRarity => chestRarity;
        public int LevelMultiple => levelMultiple;

    }

}
