/*
 * Holds designer-authored encounter tables as a Unity asset: a list of per-difficulty tables, each
 * pairing a difficulty value with encounter entries that carry an id, a draw probability and an
 * occurrence count. All data sits in private serialized fields exposed through read-only
 * properties.
 */
using System.Collections.Generic;
using UnityEngine;
using Core.Enum;
using Core.DataTypes;
using System.Collections.ObjectModel;

public class EncounterProbabilityTable : ScriptableObject
{
    [System.Serializable]
    public class EncounterTablePerDifficulty
    {
        /// <summary>
        /// A new wrapper is built on every access; it wraps the serialized list without copying it.
        /// </summary>
        public ReadOnlyCollection<EncounterProbability> EncountersProbability => new ReadOnlyCollection<EncounterProbability>(encountersProbability);

        public EDifficulty Difficulty => difficulty;

        /// <summary>
        /// Edited as a bitmask over EDifficulty, so one table may combine several difficulty flags.
        /// </summary>
        [SerializeField] [BitMask(typeof(EDifficulty))] private EDifficulty difficulty;

        [SerializeField] private List<EncounterProbability> encountersProbability;
    }

    [System.Serializable]
    public class EncounterProbability
    {
        public EncounterId Id => encounterId;
        public int DrawProbability => drawProbability;
        public int OccurenceCount => occurenceCount;
        [SerializeField] [IdFromDatabase(typeof(EncounterId))] private EncounterId encounterId;

        [SerializeField] private int drawProbability;
        [SerializeField] private int occurenceCount;
    }

    /// <summary>
    /// Returns the serialized list itself, so callers can change its contents.
    /// </summary>
    public List<EncounterTablePerDifficulty> EncountersTables => encountersTables;
    [SerializeField] private List<EncounterTablePerDifficulty> encountersTables;
}
