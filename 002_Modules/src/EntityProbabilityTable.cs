/*
 * Holds, as a Unity asset, a serialized list of entity ids, each paired with an integer draw
 * weight, and hands that list out only as read-only.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

using UnityEngine;

using Core.DataTypes;

public class EntityProbabilityTable : ScriptableObject
{
    #region Fields
    [Serializable]
    public class EntityProbability
    {
        #region Fields
        [SerializeField, IdFromDatabase(typeof(EntityId))]
        private EntityId entityId;
        [SerializeField]
        private int drawProbability;
        #endregion Fields

        #region Properties
        public EntityId Id { get { return entityId; } }
        public int DrawProbability { get { return drawProbability; } }
        #endregion Properties
    }

    [SerializeField]
    private List<EntityProbability> entitiesProbability;
    #endregion Fields

    #region Properties
    public ReadOnlyCollection<EntityProbability> EntitiesProbability
    {
        get
        {
            // Each get builds a new wrapper over the same list rather than a copy, so callers
            // cannot add or remove entries but do see later changes.
            return new ReadOnlyCollection<EntityProbability>(entitiesProbability);
        }
    }
    #endregion Properties
}
