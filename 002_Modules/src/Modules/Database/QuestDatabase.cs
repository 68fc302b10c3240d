/*
 * Maps quest ids to quest asset paths. The serialized array is the source of truth, and a
 * dictionary built from it lazily on first use serves both lookups and Contains.
 */
using System.Collections.Generic;
using System.Linq;
using Core.DataTypes;
using UnityEngine;

namespace Modules.Database
{
    public class QuestDatabase : ScriptableObject
    {
        [SerializeField] private QuestEntry[] database;
        public QuestEntry[] Database => database;

        private Dictionary<QuestId, QuestEntry> quickAcces;

        /// <summary>
        /// The dictionary is built on first access and never rebuilt, so changes made to the array
        /// afterwards are not seen by lookups.
        /// </summary>
        private Dictionary<QuestId, QuestEntry> QuickAcces => quickAcces ?? (quickAcces = GenerateQuickAcces());

        [System.Serializable]
        public class QuestEntry
        {
            [SerializeField, HideInInspector] private string debugId;

            [SerializeField] private QuestId id;
            [SerializeField] private Torrotor.Framework.AssetBundle.AssetPath assetPath;

            public QuestEntry(QuestId id, Torrotor.Framework.AssetBundle.AssetPath asset)
            {
                this.id = id;
                // Stores the id's string form once, at construction, in a field hidden from the
                // inspector.
                this.debugId = id.ToString();
                this.assetPath = asset;
            }

            public Torrotor.Framework.AssetBundle.AssetPath Path => assetPath;
            public QuestId Id => id;
        }

        /// <summary>
        /// The dictionary indexer throws KeyNotFoundException for an unknown id; call Contains
        /// first when a miss is possible.
        /// </summary>
        public QuestEntry GetQuestEntryWithId(QuestId id) => QuickAcces[id];

        /// <summary>
        /// ToDictionary throws ArgumentException on duplicate ids, so a duplicate entry surfaces at
        /// the first lookup or Contains call.
        /// </summary>
        private Dictionary<QuestId, QuestEntry> GenerateQuickAcces() => database.ToDictionary(e => e.Id, e => e);

        public bool Contains(QuestId id)
        {
            return QuickAcces.ContainsKey(id);
        }
    }
}
