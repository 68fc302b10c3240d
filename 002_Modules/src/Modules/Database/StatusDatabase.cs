/*
 * Maps status data ids to status asset paths. The serialized array is indexed into a dictionary on
 * first use, and that dictionary answers both lookups and Contains.
 */
using System.Collections.Generic;
using System.Linq;
using Torrotor.Framework.AssetBundle;
using Core.DataTypes;
using UnityEngine;

namespace Modules.Database
{
    public class StatusDatabase : ScriptableObject
    {
        [SerializeField] private StatusEntry[] database;
        public StatusEntry[] Database => database;

        private Dictionary<StatusDataId, StatusEntry> quickAcces;

        /// <summary>
        /// The null-coalescing assignment builds the dictionary once; later edits to the array are
        /// not reflected in it.
        /// </summary>
        private Dictionary<StatusDataId, StatusEntry> QuickAcces => quickAcces ?? (quickAcces = GenerateQuickAcces());

        [System.Serializable]
        public class StatusEntry
        {
            [SerializeField, HideInInspector] private string debugId;

            [SerializeField] private StatusDataId statusDataId;
            [SerializeField] private Torrotor.Framework.AssetBundle.AssetPath assetPath;

            public StatusEntry(StatusDataId statusDataId, Torrotor.Framework.AssetBundle.AssetPath asset)
            {
                this.statusDataId = statusDataId;
                // Keeps a string copy of the id, taken at construction and hidden in the
                // inspector.
                this.debugId = statusDataId.ToString();
                this.assetPath = asset;
            }

            public Torrotor.Framework.AssetBundle.AssetPath Path => assetPath;
            /// <summary>
            /// The backing field is named statusDataId, but it is exposed as Id so that
            /// GenerateQuickAcces can key on it in the same way as the other databases.
            /// </summary>
            public StatusDataId Id => statusDataId;
        }

        /// <summary>
        /// An id that is not present makes the indexer throw KeyNotFoundException rather than
        /// return null.
        /// </summary>
        public StatusEntry GetStatusEntryWithId(StatusDataId id) => QuickAcces[id];

        /// <summary>
        /// ToDictionary throws ArgumentException if two entries share an id, at the first access.
        /// </summary>
        private Dictionary<StatusDataId, StatusEntry> GenerateQuickAcces() => database.ToDictionary(e => e.Id, e => e);

        public bool Contains(StatusDataId id)
        {
            return QuickAcces.ContainsKey(id);
        }
    }
}
