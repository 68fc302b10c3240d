/*
 * Difficulty asset that holds, per entity type, fixed stat modifiers and scaling entries. It turns
 * the scaling entries into multiplier modifiers for a given multiplier value. Both lookups pick
 * the first entry whose entity type matches and return null when none does. The three serializable
 * classes below are the inspector-edited rows of those two lists.
 */
using Core;
using Core.DataTypes;
using Core.Interface;
using UnityEngine;
using System.Collections.ObjectModel;
using Core.Enum;
using Modules.AlbeTiaStats;
using System.Collections.Generic;
using System.Linq;

namespace Modules.Progression
{
    public class DifficultyConfig : ScriptableObject
    {
        [SerializeField] private EDifficulty difficulty = default;
        [SerializeField] [LocId] private string locId = default;

        [SerializeField] [IdFromDatabase(typeof(IconId))]
        private IconId icon = default;

        [SerializeField] private List<DifficultyModifiers> difficultyModifiers = default;
        [SerializeField] private List<DifficultyScaling> difficultyScaling = default;

        public EDifficulty Difficulty => difficulty;
        public string LocId => locId;

        public List<DifficultyScaling> Scaling => difficultyScaling;
        public IconId Icon => icon;

        /// <summary>
        /// If two entries share an entity type, only the first in the list is ever used.
        /// </summary>
        public ReadOnlyCollection<StatModifierInfo> GetModifiers(EEntityType entityType)
        {
            var temp = difficultyModifiers.FirstOrDefault(d => d.EntityType == entityType);

            return temp?.Modifiers;
        }

        public ReadOnlyCollection<StatModifierInfo> GetScalingModifiers(EEntityType entityType, int scalingMultiplier)
        {
            var temp = Scaling.FirstOrDefault(s => s.EntityType == entityType);

            if (temp == null)
            {
                return null;
            }
       
            // Capacity is set to the entry count, since exactly one modifier is built per entry.
            List<StatModifierInfo> modifiers = new List<StatModifierInfo>(temp.Scaling.Count);

            foreach (var modifier in temp.Scaling)
            {
                // Each modifier is a multiplier of base plus multiple times scalingMultiplier.
                // With base 1, multiple 0.1 and a multiplier of 3, the value is 1.3. Its id is the
                // difficulty enum's name followed by "Difficulty".
                var mod = new StatModifier(new GenericId(difficulty + "Difficulty"),
                    modifier.BaseModifier + modifier.MultipleModifier * scalingMultiplier, true, false,
                    StatModifier.EModifierType.Multiplier, modifier.ModifierTarget);

                modifiers.Add(new StatModifierInfo(modifier.StatType, mod));
            }

            return new ReadOnlyCollection<StatModifierInfo>(modifiers);
        }
    }

    [System.Serializable]
    public class DifficultyModifiers
    {
        [SerializeField] private EEntityType entityType = default;
        [SerializeField] private List<StatModifierInfo> modifiers = default;

        /// <summary>
        /// Each read wraps the serialized list in a new read-only view without copying the list
        /// itself.
        /// </summary>
        public ReadOnlyCollection<StatModifierInfo> Modifiers => new ReadOnlyCollection<StatModifierInfo>(modifiers);

        public EEntityType EntityType => entityType;
    }

    [System.Serializable]
    public class DifficultyScaling
    {
        [SerializeField] private EEntityType entityType = default;
        [SerializeField] private List<DifficultyScalingEntry> scaling = default;

        /// <summary>
        /// Wrapped the same way as DifficultyModifiers.Modifiers.
        /// </summary>
        public ReadOnlyCollection<DifficultyScalingEntry> Scaling => new ReadOnlyCollection<DifficultyScalingEntry>(scaling);

        public EEntityType EntityType => entityType;
    }

    /// <summary>
    /// One scaling row: the stat and modifier target it affects, and the base and per-step amounts
    /// that GetScalingModifiers combines.
    /// </summary>
    [System.Serializable]
    public class DifficultyScalingEntry
    {
        [SerializeField] private EStat stat = default;
        [SerializeField] private StatModifier.EModifierTarget modifierTarget = default;

        [SerializeField] private float baseModifier = default;
        [SerializeField] private float multipleModifier = default;

        public float BaseModifier => baseModifier;
        public float MultipleModifier => multipleModifier;
        public EStat StatType => stat;
        public StatModifier.EModifierTarget ModifierTarget => modifierTarget;
    }
}
