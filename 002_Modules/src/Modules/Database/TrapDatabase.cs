/*
 * Holds trap entries, each pairing a trap id with an asset path, and finds entries by linearly
 * scanning the serialized array instead of using a cached dictionary.
 */
using System.Linq;
using Torrotor.Framework.AssetBundle;
using Core.DataTypes;
using UnityEngine;

namespace Modules.Database
{
    public class TrapDatabase : ScriptableObject
    {
        [SerializeField] private TrapEntry[] database;
        public TrapEntry[] Database => database;

        [System.Serializable]
        public class TrapEntry
        {
            [SerializeField] private TrapId trapId;
            [SerializeField] private Torrotor.Framework.AssetBundle.AssetPath assetPath;

            public TrapEntry(TrapId trapId, AssetPath asset)
            {
                this.trapId = trapId;
                this.assetPath = asset;
            }

            public AssetPath Path => assetPath;
            public TrapId Id => trapId;
        }

        /// <summary>
        /// Compares ids with Equals; returns the first match when ids repeat, and null when none
        /// matches, since TrapEntry is a class.
        /// </summary>
        public TrapEntry GetTrapEntryWithId(TrapId trapId) => database.FirstOrDefault(ee => ee.Id.Equals(trapId));
    }
}
