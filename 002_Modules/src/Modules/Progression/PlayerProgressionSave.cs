/*
 * Stores the player's experience, level, pending hero-slot count and boss kill counts in a slot
 * save. PlayerProgression writes them with SaveProgression and reads them back when a slot loads.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Modules.Progression
{
    [Serializable]
    public class PlayerProgressionSave : SaveData
    {
        [SerializeField] private int experience = default;
        /// <summary>
        /// Starts at 1, matching a new PlayerProgression, so an unsaved slot loads as level 1.
        /// </summary>
        [SerializeField] private int level = 1;
        [SerializeField] private int heroSlotToUnlock = default;
        [SerializeField] private List<EntityKillCount> bossKilledCounts = new List<EntityKillCount>();

        public int Experience => experience;
        public int Level => level;
        public int HeroSlotToUnlock => heroSlotToUnlock;
        public List<EntityKillCount> BossKilledCounts => bossKilledCounts;

        public void SaveProgression(int experience, int level, int heroSlotToUnlock, List<EntityKillCount> bossKilledCounts)
        {
            this.heroSlotToUnlock = heroSlotToUnlock;
            this.experience = experience;
            this.level = level;
            // Keeps the reference passed in. PlayerProgression passes its own list and adopts this
            // one on load, so both share the same entries.
            this.bossKilledCounts = bossKilledCounts;
        }

        [Serializable]
        public class EntityKillCount
        {
            [SerializeField] private int killCount = default;
            [SerializeField] private string entityId = string.Empty;

            public EntityKillCount(string name)
            {
                entityId = name;
            }

            public string EntityId => entityId;
            public int KillCount => killCount;

            /// <summary>
            /// Called once per kill; PlayerProgression creates an entry on a name's first kill and
            /// then increments it, so a new entry starts at 1.
            /// </summary>
            public void IncrementKillCount() => killCount++;


        }
    }

}
