/*
 * Maps spell card ids to spell card asset paths. Lookups go through a dictionary built once from
 * the serialized entries the first time it is needed.
 */
using System.Collections.Generic;
using System.Linq;
using Core.DataTypes;
using UnityEngine;

namespace Modules.Database
{
    public class SpellCardDatabase : ScriptableObject
    {
        [SerializeField] private SpellCardEntry[] database;
        public SpellCardEntry[] Database => database;

        private Dictionary<SpellCardId, SpellCardEntry> quickAcces;

        /// <summary>
        /// Built lazily, on the first access from either GetSpellCardEntryWithId or Contains, and
        /// cached for the lifetime of the asset.
        /// </summary>
        private Dictionary<SpellCardId, SpellCardEntry> QuickAcces => quickAcces ?? (quickAcces = GenerateQuickAcces());

        [System.Serializable]
        public class SpellCardEntry
        {
            [SerializeField, HideInInspector] private string debugId;

            [SerializeField] private SpellCardId id;
            [SerializeField] private Torrotor.Framework.AssetBundle.AssetPath assetPath;

            public SpellCardEntry(SpellCardId id, Torrotor.Framework.AssetBundle.AssetPath asset)
            {
                this.id = id;
                // The debug string is captured when the entry is constructed and is not refreshed
                // if the id changes later.
                this.debugId = id.ToString();
                this.assetPath = asset;
            }

            public Torrotor.Framework.AssetBundle.AssetPath Path => assetPath;
            public SpellCardId Id => id;
        }

        /// <summary>
        /// Throws KeyNotFoundException when the id has no entry; DatabasesHolder calls this without
        /// checking first.
        /// </summary>
        public SpellCardEntry GetSpellCardEntryWithId(SpellCardId id) => QuickAcces[id];

        /// <summary>
        /// Two entries sharing an id make ToDictionary throw ArgumentException on the first access.
        /// </summary>
        private Dictionary<SpellCardId, SpellCardEntry> GenerateQuickAcces() => database.ToDictionary(e => e.Id, e => e);

        public bool Contains(SpellCardId id)
        {
            return QuickAcces.ContainsKey(id);
        }
    }
}
