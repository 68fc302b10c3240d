/*
 * Holds one hero's settings as Unity serialized fields: its ids, whether it starts unlocked, its
 * spell database, icons for the locked and unlocked states, strings tagged LocId and a log color.
 * Each value is exposed read-only. HeroesProgression reads HeroId, UnlockedByDefault and
 * HeroSpells from this entry to build the hero's runtime progression.
 */
using UnityEngine;
using Core.DataTypes;
using Core.Enum;
using Modules.Database;

namespace Modules.Entity
{
    public class HeroConfigEntry : CharacterConfigEntry
    {
        /// <summary>
        /// HeroesProgression uses this id as its dictionary key, so no two hero entries may share
        /// it; a duplicate makes Dictionary.Add throw there.
        /// </summary>
        [SerializeField, IdFromDatabase(typeof(EntityId))] private EntityId heroId = default;
        [SerializeField] private EHero hero = default;
        [SerializeField] private bool unlockedByDefault = default;
        [SerializeField] private HeroAttackSpellDatabase heroSpells = default;

        [SerializeField, IdFromDatabase(typeof(IconId))] private IconId lockedIcon = default;
        [SerializeField, IdFromDatabase(typeof(IconId))] private IconId unlockedIcon = default;

        [SerializeField, LocId] protected string heroName;
        [SerializeField, LocId] protected string heroClass;
        [SerializeField, LocId] protected string heroLore;
        [SerializeField, LocId] protected string heroArmory;
        [SerializeField, LocId] protected string abilityName;
        [SerializeField, LocId] protected string abilityDescription;
        [SerializeField] protected Color logColor = default;

        public EHero Hero => hero;
        public IconId LockedIcon => lockedIcon;
        public IconId UnlockedIcon => unlockedIcon;

        /// <summary>
        /// Converts logColor to a six-digit RGB hex string with no leading '#' and no alpha; for
        /// example, pure red gives "FF0000".
        /// </summary>
        public string LogColorHex => ColorUtility.ToHtmlStringRGB(logColor);
        public string HeroClass => heroClass;
        public string AbilityName => abilityName;
        public string AbilityDescription => abilityDescription;
        public EntityId HeroId => heroId;
        public HeroAttackSpellDatabase HeroSpells => heroSpells;
        public bool UnlockedByDefault => unlockedByDefault;
        public string HeroName => heroName;
        public string HeroArmory => heroArmory;
        public string HeroLore => heroLore;
    }
}
