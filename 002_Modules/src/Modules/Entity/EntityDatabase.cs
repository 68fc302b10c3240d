/*
 * A ScriptableObject asset that maps entity ids to asset paths and entity types to lists of ids.
 * Each serializable entry copies its key's string form into a hidden debugId. Both lookups scan
 * linearly.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Torrotor.Framework.AssetBundle;
using Core.DataTypes;
using Core.Enum;
using UnityEngine;

namespace Modules.Entity
{
    [System.Serializable]
    public class EntityEntryWithType
    {
        [SerializeField, HideInInspector]
        string debugId;
        [SerializeField]
        private EEntityType entityType;
        [SerializeField]
        private List<EntityId> id = new List<EntityId>();

        public EntityEntryWithType(EEntityType entityType)
        {
            this.entityType = entityType;
            this.debugId = entityType.ToString();
        }

        public EEntityType EntityType { get { return entityType; } }
        /// <summary>
        /// A new wrapper on every call, over the live serialized list.
        /// </summary>
        public ReadOnlyCollection<EntityId> EntitiesId { get { return new ReadOnlyCollection<EntityId>(id); } }
    }

    [System.Serializable]
    public class EntityEntry
    {
        [SerializeField, HideInInspector]
        string debugId;
        [SerializeField]
        private EntityId id;
        [SerializeField]
        private AssetPath assetPath;

        public EntityEntry(EntityId id, AssetPath asset)
        {
            this.id = id;
            this.debugId = id.ToString();
            this.assetPath = asset;
        }

        public AssetPath Path { get { return assetPath; } }
        public EntityId Id { get { return id; } }
    }

	public class EntityDatabase : ScriptableObject
	{
        [SerializeField]
        private EntityEntry[] database;

        [SerializeField]
        private List<EntityEntryWithType> entityByType = new List<EntityEntryWithType>();

		public EntityEntry[] Database { get { return database; } }
		
		public EntityEntry GetEntityEntryWithId(EntityId id)
		{
            // Returns the first entry whose id Equals the argument, or null when none matches; the
            // database array must be assigned.
            return database.FirstOrDefault(ee => ee.Id.Equals(id));
		}

        public ReadOnlyCollection<EntityId> GetEntityIdByEntityType(Core.Enum.EEntityType entityType)
        {
            // Only the first entry for a type is used, so any later duplicates are ignored.
            EntityEntryWithType typeEntities = entityByType.Find(x => x.EntityType == entityType);
            if (typeEntities != null)
            {
                return typeEntities.EntitiesId;
            }

            // An unknown type yields an empty collection instead of null, so callers can iterate
            // without checking.
            return new ReadOnlyCollection<EntityId>(new List<EntityId>());
        }
	}	
}
